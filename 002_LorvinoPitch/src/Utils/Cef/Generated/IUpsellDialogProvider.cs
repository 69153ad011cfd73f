/*
 * Shows an upsell dialog for an UpsellFeature, which is defined next to the interface.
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
    public interface IUpsellDialogProvider : IEditorServiceProviderBase
    {
        Task ShowUpsellDialog(UpsellFeature feature);
    }

    /// <summary>
    /// Numbering starts at 1, so LiveLorvino is 2 and PptImport is 3; default(UpsellFeature) is 0
    /// and matches no member.
    /// </summary>
    public enum UpsellFeature
    {
        Commenting = 1,
        LiveLorvino,
        PptImport,
    }
}
