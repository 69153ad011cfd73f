using System;
using System.Linq;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Reads the command-line switches every program of the framework understands; a program's
    /// parser adds its own on top. A switch may start with "--", "-" or "/" and is matched
    /// case-insensitively.
    /// </summary>
    public class ArgumentParserBase
    {
        public const string BringToFrontAfterStartSwitch = "bring-to-front";
        public const string AcceptanceTestSwitch = "acceptance-test";

        /// <summary>
        /// The main window is brought in front of other programs' windows once it is shown.
        /// </summary>
        public bool BringToFrontAfterStart { get; private set; }

        /// <summary>
        /// Returns false, changing nothing, when there are no arguments to read (null).
        /// </summary>
        public virtual bool Parse(string[] args)
        {
            if (args == null)
            {
                return false;
            }

            BringToFrontAfterStart = args.Any(IsBringToFrontAfterStartArgument);
            return true;
        }

        public static bool IsBringToFrontAfterStartArgument(string argument)
        {
            return IsSwitch(argument, BringToFrontAfterStartSwitch);
        }

        public static bool IsAcceptanceTestArgument(string argument)
        {
            return IsSwitch(argument, AcceptanceTestSwitch);
        }

        private static bool IsSwitch(string argument, string name)
        {
            return argument != null &&
                   string.Equals(argument.TrimStart('-', '/'), name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
