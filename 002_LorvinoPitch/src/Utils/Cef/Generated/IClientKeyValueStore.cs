/*
 * String key-value store on the shared editor provider base: GetValueFromStore reads by key, and
 * SetValueInStore writes a value for a key and also yields a string result.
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
    public interface IClientKeyValueStore : IEditorServiceProviderBase
    {
        Task<string> GetValueFromStore(string key);
        Task<string> SetValueInStore(string key, string value);
    }
}
