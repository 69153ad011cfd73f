/*
 * Shows a Lorvino's details on the dashboard when the editor asks. It opens the details in the
 * home view, takes the Lorvino window out of full screen, moves it to the main window's screen,
 * brings the main window to front and logs the click. LaunchDetailedView queues
 * NavigateToDetailsView on the UI thread and returns at once, so callers do not wait for
 * navigation.
 */
#region

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Tasks;
using JalleRio.Windows.Core.ViewModels.LorvinoCard;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.UI;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Common.Logging.Models.LogFields;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class DetailedViewLauncher : EditorServiceProviderBase, IDetailedViewLauncher
    {
        private readonly ILorvinoStatusViewModelGetter<JalleRio.Windows.Core.Interfaces.ILorvinoCardViewModel, Oid> lorvinoStatusViewModelGetter;
        private readonly IPitchHomeViewModel pitchHomeViewModel;
        private readonly ILorvinoWindowManager lorvinoWindowManager;
        private readonly IStructuredLogging structuredLogging;

        public DetailedViewLauncher(
            IPitchHomeViewModel pitchHomeViewModel,
            ILorvinoStatusViewModelGetter<JalleRio.Windows.Core.Interfaces.ILorvinoCardViewModel, Oid> lorvinoStatusViewModelGetter,
            ILorvinoWindowManager lorvinoWindowManager,
            IStructuredLogging structuredLogging)
        {
            this.lorvinoStatusViewModelGetter = lorvinoStatusViewModelGetter;
            this.lorvinoWindowManager = lorvinoWindowManager;
            this.structuredLogging = structuredLogging;
            this.pitchHomeViewModel = pitchHomeViewModel;
        }

        public Task LaunchDetailedView(string lorvinoOid)
        {
            // A null id returns immediately; any other string goes to Oid.Create.
            if (lorvinoOid == null)
                return DummyTask;

            ExecuteOnUIThreadAsync(() => NavigateToDetailsView(Oid.Create(lorvinoOid)));

            return DummyTask;
        }

        public virtual void NavigateToDetailsView(Oid lorvinoOid)
        {
            var lorvinoCard = lorvinoStatusViewModelGetter.GetViewModel(lorvinoOid);
            pitchHomeViewModel.ShowDetails(lorvinoCard);
            // The main window's screen is captured before any window is moved or leaves full
            // screen.
            var dashboardScreen = ScreenHelper.GetScreen(lorvinoWindowManager.MainWindow);
            var lorvinoWindow = lorvinoWindowManager.GetLorvinoWindow(lorvinoCard.LorvinoDescriptor.Lid);
            var lorvinoContainerWindow = lorvinoWindow.Window;

            // The main window stays on top while the Lorvino window leaves full screen, and the
            // queued block below resets this.
            lorvinoWindowManager.MainWindow.Topmost = true;
            lorvinoWindow.ExitFullScreen();

            // This is queued rather than run inline, so on the UI thread it runs only after this
            // method, including the logging below, has finished.
            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                // The Lorvino window is moved only when it sits on a different screen from the
                // main window.
                if (!Equals(dashboardScreen, ScreenHelper.GetScreen(lorvinoContainerWindow)))
                {
                    ScreenHelper.MoveTo(lorvinoContainerWindow, dashboardScreen);
                }

                lorvinoWindowManager.BringMainWindowToFront();
                lorvinoWindowManager.MainWindow.Topmost = false;
            });
            // Logs a Details click from the dashboard, tagged with the Lorvino's ids.
            structuredLogging
                .CreateLogEntry(ActionLogFieldValues.Click, ObjectLogFieldValues.Details, TriggerLogFieldValues.P110)
                .WithLorvinoIds(lorvinoCard.LorvinoDescriptor)
                .WithFeature(FeatureLogFieldValues.Dashboard)
                .Log();
        }
    }
}
