/*
 * Reads all user settings as one UserSettings object and writes a single setting by string key;
 * through this contract only boolean values can be written, and SetUserSetting returns a bool.
 */
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils.Models;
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
    public interface IUserSettingsProvider : IEditorServiceProviderBase
    {
        Task<UserSettings> LoadUserSettings();
        Task<bool> SetUserSetting(string key, bool value);
    }
}
