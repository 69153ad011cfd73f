/*
 * Supplies the symbol library: GetSymbolCategories and GetSymbolList each return one plain string,
 * and LoadSymbolSprite returns the raw bytes of the sprite for a name.
 */
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface ISymbolProvider : IEditorServiceProviderBase
    {
        Task<string> GetSymbolCategories();
        Task<string> GetSymbolList();
        Task<byte[]> LoadSymbolSprite(string name);
    }
}
