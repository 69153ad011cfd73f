using System;
using System.Reflection;
using System.Text.RegularExpressions;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using Microsoft.Win32;

namespace Lorvino.Pitch.Utils.App
{
    public class PitchAppScheme : IPitchAppScheme
    {
        public const string SchemeName = "lorvino";
        private const string SchemeProtocolName = "Lorvino Business Protocol";
        private const string VerbGroupName = "verb";
        private const string OidGroupName = "oid";
        private const string ObjectIdGroupName = "objectid"; // for deep linking to specific content

        private readonly IDiagnosticsLoggingHelper diagnosticsLoggingHelper;
        private readonly ILorvinoDescriptorFilter lorvinoDescriptorFilter;
        private readonly ILorvinoOpener lorvinoOpener;
        private readonly Regex regexLorvinoScheme;

        public PitchAppScheme(IDiagnosticsLoggingHelper diagnosticsLoggingHelper, ILorvinoDescriptorFilter lorvinoDescriptorFilter, ILorvinoOpener lorvinoOpener)
        {
            this.diagnosticsLoggingHelper = diagnosticsLoggingHelper;
            this.lorvinoDescriptorFilter = lorvinoDescriptorFilter;
            this.lorvinoOpener = lorvinoOpener;

            regexLorvinoScheme = new Regex(
                $"{SchemeName}:\\/\\/(?<{VerbGroupName}>[^\\/]+)\\/(?<{OidGroupName}>[^\\/]+)(?<{ObjectIdGroupName}>.*)?",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public void Evaluate(string lorvinoSchemeUrl)
        {
            if (string.IsNullOrEmpty(lorvinoSchemeUrl))
            {
                return;
            }

            var match = regexLorvinoScheme.Match(lorvinoSchemeUrl);
            // IgnoreCase covers only the pattern, so the verb comparison here is still
            // case-sensitive; "OPEN", other verbs and failed matches all do nothing.
            if (match.Success && match.Groups[VerbGroupName].Value == "open")
            {
                var oid = Oid.Create(match.Groups[OidGroupName].Value);
                var lorvinoDescriptor = lorvinoDescriptorFilter.GetLorvinoDescriptorByOid(oid);
                // An oid with no known descriptor is dropped without opening anything.
                if (lorvinoDescriptor != null)
                {
                    // based on: http://tools.ietf.org/html/rfc3986
                    // the force slash at the end is somewhat a constant for us, anatomy: my.site.com/object-id
                    var objectId = match.Groups[ObjectIdGroupName].Value ?? "";
                    lorvinoDescriptor.LorvinoState.DeepLinkingParameters = objectId == "/" ? "" : objectId;
                    lorvinoOpener.OpenLorvinoDescriptor(lorvinoDescriptor);
                }
            }
        }

        public void RegisterSchemeIfNotPresent()
        {
            try
            {
                // The same assembly path is used as the icon source at index 0 and as the launch
                // command, where the shell replaces "%1" with the clicked URL, and the argument
                // parser then picks it up by its "lorvino:" prefix.
                var executablePath = Assembly.GetExecutingAssembly().Location;
                using (var classesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes", true))
                using (var key = classesKey.CreateSubKey(SchemeName))
                {
                    key.SetValue("", $"URL:{SchemeProtocolName}");
                    // The empty "URL Protocol" value is what marks the key as a URL protocol
                    // handler for Windows.
                    key.SetValue("URL Protocol", "");
                    using (var iconKey = key.CreateSubKey("DefaultIcon"))
                    {
                        iconKey.SetValue("", $"\"{executablePath}\",0");
                    }
                    using (var shellKey = key.CreateSubKey("shell"))
                    using (var openKey = shellKey.CreateSubKey("open"))
                    using (var command = openKey.CreateSubKey("command"))
                    {
                        command.SetValue("", $"\"{executablePath}\" \"%1\"");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing the keys is logged and swallowed, so callers never see
                // it.
                diagnosticsLoggingHelper.LogException(ex);
            }
        }
    }
}
