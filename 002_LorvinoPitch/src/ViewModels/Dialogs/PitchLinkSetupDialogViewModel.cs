/*
 * Wraps the link list in a dialog for one descriptor and turns its buttons into a dialog result.
 * InitializeAsync stores the descriptor and editor-window flag, which drive Title and the parent
 * window, then awaits the list's own initialization with the same values. Done and Close each log
 * the closing and set DialogResult to Ok or Cancel; Dispose also disposes the list it was given.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using Lorvino.Pitch.Utils;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchLinkSetupDialogViewModel : DialogViewModelBase<ShareViaLinkDialogResult, ShareViaLinkUserAction>, IPitchLinkSetupDialogViewModel
    {
        private readonly IStructuredLogging structuredLogging;
        private bool showInEditorWindow;
        private LorvinoDescriptor lorvinoDescriptor;

        public PitchLinkSetupDialogViewModel(
            ILocalizationManager localizationManager,
            IPitchLinkListViewModel linkListViewModel,
            IStructuredLogging structuredLogging) : base(localizationManager)
        {
            LinkList = linkListViewModel;
            this.structuredLogging = structuredLogging;
        }

        public LorvinoDescriptor LorvinoDescriptor
        {
            get { return lorvinoDescriptor; }
            private set
            {
                if (lorvinoDescriptor == value)
                {
                    return;
                }

                lorvinoDescriptor = value;
                NotifyOfPropertyChange(nameof(LorvinoDescriptor));
                // Title and ParentWindowId are computed from the descriptor, so both are re-raised
                // with it.
                NotifyOfPropertyChange(nameof(Title));
                NotifyOfPropertyChange(nameof(ParentWindowId));
            }
        }

        /// <summary>
        /// Needs the descriptor set by InitializeAsync.
        /// </summary>
        public string Title => LorvinoDescriptor.Title;

        public IPitchLinkListViewModel LinkList { get; }

        public override WindowId ParentWindowId
        {
            get
            {
                // Outside the editor the dialog belongs to the main window; inside, its parent is
                // the window id built from the descriptor's Lid.
                if (!showInEditorWindow)
                {
                    return WindowId.MainWindow;
                }

                return WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid);
            }
        }

        /// <summary>
        /// No extra UI set-up is done here.
        /// </summary>
        protected override void InitializeUI()
        {
        }

        public override void Dispose()
        {
            // The base is disposed first, then the list handed in through the constructor.
            base.Dispose();
            LinkList.Dispose();
        }

        public async Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow)
        {
            LorvinoDescriptor = lorvinoDescriptor;
            this.showInEditorWindow = showInEditorWindow;

            // Awaited, so this completes only after the links are loaded and the list's minimum
            // loading time has passed.
            await LinkList.InitializeAsync(lorvinoDescriptor, showInEditorWindow);
        }

        #region Dialog closing

        public override ShareViaLinkDialogResult CreateNewResult(ShareViaLinkUserAction userAction)
        {
            return new ShareViaLinkDialogResult
            {
                Action = userAction
            };
        }

        public void Done()
        {
            LogClose(true);
            DialogResult = ShareViaLinkUserAction.Ok;
        }

        public override void Close()
        {
            LogClose(false);
            DialogResult = ShareViaLinkUserAction.Cancel;
        }

        #endregion

        #region Logging

        /// <summary>
        /// The flag picks the Done or Close action; both are logged as user actions on the current
        /// descriptor.
        /// </summary>
        private void LogClose(bool doneButtonPressed)
        {
            var action = doneButtonPressed ? ActionLogFieldValues.Done : ActionLogFieldValues.Close;
            structuredLogging.CreateLinkLog(lorvinoDescriptor, action, ObjectLogFieldValues.New, TriggerLogFieldValues.UserAction).Log();
        }

        #endregion
    }
}
