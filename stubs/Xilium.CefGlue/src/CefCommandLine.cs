// Stand-in for Xilium.CefGlue's CefCommandLine (CEF is not served here): the switches handed to CEF.
using System;
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public sealed class CefCommandLine
    {
        private readonly Dictionary<string, string> switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads the "--name" and "--name=value" arguments.</summary>
        internal static CefCommandLine Parse(string[] args)
        {
            var commandLine = new CefCommandLine();
            foreach (var arg in args)
            {
                if (!arg.StartsWith("--")) continue;
                var separator = arg.IndexOf('=');
                if (separator < 0) commandLine.AppendSwitch(arg.Substring(2));
                else commandLine.AppendSwitch(arg.Substring(2, separator - 2), arg.Substring(separator + 1));
            }
            return commandLine;
        }

        public void AppendSwitch(string name) => switches[name] = string.Empty;

        public void AppendSwitch(string name, string value) => switches[name] = value ?? string.Empty;

        public bool HasSwitch(string name) => switches.ContainsKey(name);
    }
}
