/*
 * Serves the editor's symbol catalogue from files under editor\resources\symbols. Two JSON files
 * are read whole and returned as strings, and sprite images are returned as bytes looked up by
 * name. Reads run synchronously through IFileManager, and the results are wrapped in tasks through
 * ToTaskResult.
 */
using System.IO;
using System.Threading.Tasks;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class SymbolProvider : EditorServiceProviderBase, ISymbolProvider
    {
        /// <summary>
        /// A relative path that the other paths build on; for example, categories.json resolves to
        /// editor\resources\symbols\categories.json.
        /// </summary>
        public static readonly string PitchSymbolsPath = Path.Combine("editor\\resources\\", "symbols");

        private static readonly string SymbolCategoriesJsonPath = Path.Combine(PitchSymbolsPath, "categories.json");
        private static readonly string SymbolsListJsonPath = Path.Combine(PitchSymbolsPath, "list.json");
        private static readonly string SymbolSpritesRootPath = Path.Combine(PitchSymbolsPath, "symbol-sprites");

        readonly IFileManager fileManager;

        public SymbolProvider(IFileManager fileManager)
        {
            this.fileManager = fileManager;
        }

        public Task<string> GetSymbolCategories()
        {
            var data = this.fileManager.ReadTextFile(SymbolCategoriesJsonPath);
            return EditorServiceProviderExtensions.ToTaskResult(data);
        }

        public Task<string> GetSymbolList()
        {
            var data = this.fileManager.ReadTextFile(SymbolsListJsonPath);
            return EditorServiceProviderExtensions.ToTaskResult(data);
        }

        public Task<byte[]> LoadSymbolSprite(string name)
        {
            // A null or empty name returns a null result without touching the file system.
            if (string.IsNullOrEmpty(name))
            {
                return Task.FromResult<byte[]>(null);
            }

            // The name is combined as given: "star.png" becomes
            // editor\resources\symbols\symbol-sprites\star.png, and Path.Combine returns a rooted
            // name unchanged.
            var path = Path.Combine(SymbolSpritesRootPath, name);
            var symbolSprite = this.fileManager.ReadAllBytes(path);
            return EditorServiceProviderExtensions.ToTaskResult(symbolSprite);
        }
    }
}
