using System.IO;
using System.Reflection;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils.Platform
{
    /// <summary>
    /// Reads the resources embedded in the program's own (entry) assembly, named
    /// "&lt;assembly name&gt;.&lt;path&gt;", e.g. "ViewModels.initial-external-menus.json".
    /// </summary>
    public class EmbeddedResourceManager : IEmbeddedResourceManager
    {
        private readonly Assembly assembly = Assembly.GetEntryAssembly();

        /// <summary>
        /// Null when the program has no such resource.
        /// </summary>
        public string ReadResourceFile(string resourcePath)
        {
            using (var stream = assembly?.GetManifestResourceStream(assembly.GetName().Name + "." + resourcePath))
            {
                if (stream == null)
                {
                    return null;
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
