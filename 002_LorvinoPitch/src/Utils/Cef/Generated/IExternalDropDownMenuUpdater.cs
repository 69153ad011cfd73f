/*
 * Passes an array of DropDownMenu descriptions to the host so that menus outside the editor can be
 * updated; the task carries no result.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Interfaces;
using Newtonsoft.Json;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public interface IExternalDropDownMenuUpdater : IEditorServiceProviderBase
    {
        Task UpdateExternalDropDownMenus(DropDownMenu[] menus);
    }
}
