/*
 * Creates link detail view models either from a RevocableLinkInfo or from the link's separate
 * fields; both overloads also take a flag for showing inside the editor window.
 */
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces.ViewModels;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchLinkDetailsViewModelFactory
    {
        IPitchLinkDetailsViewModel GetLinkDetail(LorvinoDescriptor lorvinoDescriptor, RevocableLinkInfo revocableLink, bool showInEditorWindow);

        IPitchLinkDetailsViewModel GetLinkDetail(LorvinoDescriptor lorvinoDescriptor, string name, bool visibleOnAnalytics, bool viewerIdentificationRequired, System.DateTime generatedAtUtc, string linkId, bool showInEditorWindow);
    }
}
