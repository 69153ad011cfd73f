/*
 * Opens a color picker seeded with an initial RGB color string, and completes asynchronously with
 * a color string that the caller reads as the result.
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
    public interface IColorPickerProvider : IEditorServiceProviderBase
    {
        Task<string> LaunchColorPickerDialog(string rgbColorInital);
    }
}
