/*
 * Splits command-line arguments, once the base parser accepts them, into a scheme URL, arguments
 * passed on to the embedded browser, an editor feature list, a debugging port, a user data
 * directory and a bluetooth permissions flag.
 */
using System;
using System.Linq;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchArgumentParser : ArgumentParserBase
    {
        private const string AdditionalEditorFeatureListKey = "additionalEditorFeatureList=";

        public bool HasSchemeArgument => !string.IsNullOrEmpty(LorvinoSchemeUrl);
        public string LorvinoSchemeUrl { get; private set; }
        public string[] CefArguments { get; private set; }
        public string[] AdditionalEditorFeatureList { get; private set; }
        public int RemoteDebuggingPort { get; private set; }
        public string UserDataDir { get; private set; }
        public bool IsBluetoothPermissionsRegistrationNeeded { get; private set; }

        public override bool Parse(string[] args)
        {
            // When the base parser rejects the arguments, every property keeps its earlier value.
            if (!base.Parse(args))
            {
                return false;
            }

            // Only the first argument starting with "lorvino:" in any case is kept; later ones are
            // still left out of CefArguments.
            LorvinoSchemeUrl = args.FirstOrDefault(x => x.StartsWith("lorvino:", StringComparison.OrdinalIgnoreCase));
            // The remote-debugging-port and user-data-dir arguments stay in this list even though
            // they are also parsed below.
            CefArguments = args.Where(x => !x.StartsWith("lorvino:", StringComparison.OrdinalIgnoreCase) &&
                                           !x.StartsWith(AdditionalEditorFeatureListKey, StringComparison.OrdinalIgnoreCase) &&
                                           !IsBringToFrontAfterStartArgument(x)
                                     ).ToArray();
            // "additionalEditorFeatureList=a,b" gives ["a","b"]; when the key is missing, the list
            // is null.
            AdditionalEditorFeatureList = args.FirstOrDefault(x => x.StartsWith(AdditionalEditorFeatureListKey, StringComparison.OrdinalIgnoreCase))?.Substring(AdditionalEditorFeatureListKey.Length)?.Split(',');
            // A substring match, so "--register-bluetooth-permissions" sets the flag.
            IsBluetoothPermissionsRegistrationNeeded = args.Any(t => t.Contains("register-bluetooth-permissions"));

            var remoteDebuggingPort = args.Where(x => x.Contains("remote-debugging-port")).FirstOrDefault()?.Split('=');
            // The split must give exactly two parts: "--remote-debugging-port=9222" sets 9222,
            // while a bare flag or a value that is not numeric leaves the port unchanged.
            if (remoteDebuggingPort != null && remoteDebuggingPort.Length == 2)
            {
                int port;
                if (int.TryParse(remoteDebuggingPort[1], out port))
                {
                    RemoteDebuggingPort = port;
                }
            }

            var userDataPath = args.Where(x => x.Contains("user-data-dir")).FirstOrDefault()?.Split('=');
            // A path that itself contains '=' splits into more than two parts and is ignored.
            if (userDataPath != null && userDataPath.Length == 2)
            {
                UserDataDir = userDataPath[1];
            }

            return true;
        }
    }
}
