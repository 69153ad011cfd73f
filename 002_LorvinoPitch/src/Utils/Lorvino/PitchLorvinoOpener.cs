/*
 * Opens a card through the inherited OpenLorvino, with each public open method fixing one
 * LorvinoOpeningMode: New, Preview, Presenter or Live. Starting a live session checks the product
 * capabilities first. When the live feature is off, it shows an upsell dialog in the main window
 * instead, and only when the user picks upgrade does it try to navigate to contact sales. One
 * method writes a structured log entry for choosing the presenter view from a context menu and
 * opens nothing itself. Five of the nine constructor dependencies go to the base class.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.Utils.Lorvino;

namespace Lorvino.Pitch.Utils.Lorvino
{
    public class PitchLorvinoOpener : LorvinoOpener, IPitchLorvinoOpener
    {
        private readonly IPitchPreferencesDataStorage preferencesDataStorage;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchDialogDisplayer dialogDisplayer;
        private readonly IPitchProductCapabilities productCapabilities;
        private readonly IUriNavigator uriNavigator;

        public PitchLorvinoOpener(
            ILorvinoListViewModel lorvinoListViewModel,
            IEditorStateMachine editorOpeningStateMachine,
            IFollowLoggingHelper followLoggingHelper,
            IHomeScreenLoggingHelper homeScreenLoggingHelper,
            IPitchPreferencesDataStorage preferencesDataStorage,
            IStructuredLogging structuredLogging,
            IPitchDialogDisplayer dialogDisplayer,
            IPitchProductCapabilities productCapabilities,
            IUriNavigator uriNavigator)
            : base(lorvinoListViewModel,
                editorOpeningStateMachine,
                followLoggingHelper,
                homeScreenLoggingHelper,
                structuredLogging)
        {
            this.preferencesDataStorage = preferencesDataStorage;
            this.structuredLogging = structuredLogging;
            this.dialogDisplayer = dialogDisplayer;
            this.productCapabilities = productCapabilities;
            this.uriNavigator = uriNavigator;
        }

        public void OpenNewLorvino(ILorvinoCardViewModel lorvinoCard)
        {
            OpenLorvino(lorvinoCard, LorvinoOpeningMode.New);
        }

        public void OpenLorvinoInPreviewMode(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            OpenLorvino(lorvinoCardViewModel, LorvinoOpeningMode.Preview);
        }

        public void LogPresenterViewSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor)
        {
            // The entry is tagged Selected, LorvinoCard and ContextMenu, then WithLorvinoIds adds
            // the descriptor's ids before Log writes it; no card is opened by this method.
            structuredLogging
                .Create(ActionLogFieldValues.Selected, ObjectLogFieldValues.LorvinoCard, TriggerLogFieldValues.ContextMenu)
                .WithLorvinoIds(lorvinoDescriptor)
                .Log();
        }

        public void PresentLorvinoWithNotes(ILorvinoCardViewModel lorvinoCardViewModel)
        {
            OpenLorvino(lorvinoCardViewModel, LorvinoOpeningMode.Presenter);
        }

        public async Task StartLiveLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel,
            UpsellDialogSource dialogSource)
        {
            // The capability check comes before any dialog, so an enabled product opens the live
            // session without a prompt.
            if (productCapabilities.IsLiveLorvinoEnabled)
            {
                OpenLorvino(lorvinoCardViewModel, LorvinoOpeningMode.Live);
            }
            else
            {
                // The awaited dialog result decides the next step; any result whose
                // IsUpgradeChosen is false leaves the card unopened and the method simply returns.
                var upsellDialogResult =
                    await dialogDisplayer.ShowUpsellDialogInMainWindowAsync(UpsellDialogType.LiveLorvino, dialogSource);
                if (upsellDialogResult.IsUpgradeChosen)
                {
                    // Only the upgrade choice reaches this line, and even then the card is not
                    // opened in live mode.
                    uriNavigator.TryNavigateToContactSales();
                }
            }
        }
    }
}
