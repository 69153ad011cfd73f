/*
 * Shows an upsell dialog in the editor for a feature and, when the user chooses to upgrade,
 * navigates to contact sales.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Models.Enums;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Core.Interfaces;

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class UpsellDialogProvider : EditorServiceProviderBase, IUpsellDialogProvider
    {
        private readonly IPitchDialogDisplayer pitchDialogDisplayer;
        private readonly IUriNavigator uriNavigator;

        public UpsellDialogProvider(IPitchDialogDisplayer pitchDialogDisplayer, IUriNavigator uriNavigator)
        {
            this.pitchDialogDisplayer = pitchDialogDisplayer;
            this.uriNavigator = uriNavigator;
        }

        public Task ShowUpsellDialog(UpsellFeature feature)
        {
            // Queued on the UI thread, so the page's task completes before the dialog closes.
            ExecuteOnUIThreadAsync(() => OpenUpsellDialog(feature));
            return DummyTask;
        }

        public virtual void OpenUpsellDialog(UpsellFeature feature)
        {
            // Commenting gets its own dialog type, and every other feature maps to PremiumFeature.
            var upsellType = feature == UpsellFeature.Commenting ? UpsellDialogType.Commenting : UpsellDialogType.PremiumFeature;
            var upsellDialogResult = pitchDialogDisplayer.ShowUpsellDialogInEditor(upsellType, LorvinoDescriptor, UpsellDialogSource.Editor);

            // Navigation is tried only when the upgrade option was picked in the dialog.
            if (upsellDialogResult.IsUpgradeChosen)
            {
                uriNavigator.TryNavigateToContactSales();
            }
        }
    }
}
