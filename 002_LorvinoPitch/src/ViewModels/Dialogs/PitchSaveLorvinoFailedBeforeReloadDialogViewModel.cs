/*
 * Builds the warning dialog shown when saving a lorvino fails before a reload, with a Retry and a
 * Close button. It turns the user's action into a result that tells the caller whether to retry
 * and whether the dialog was closed with the keyboard. The constructor attaches the dialog to the
 * lorvino's window and fills in all texts, so it is ready as soon as it is created.
 */
using System;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using Lorvino.Pitch.Models.Dialog;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchSaveLorvinoFailedBeforeReloadDialogViewModel : CommonDialogViewModel<PitchSaveLorvinoFailedBeforeReloadResult>
    {
        public PitchSaveLorvinoFailedBeforeReloadDialogViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager, IEditorViewModel editorViewModel)
            : base(translationManager, localizationManager)
        {
            // Fixed at construction from the editor's current lorvino id. The property is
            // get-only, so later editor changes do not move the dialog.
            ParentWindowId = WindowId.CreateLorvinoWindowId(editorViewModel.LorvinoDescriptor.Lid);
            InitializeUI();
        }

        public override WindowId ParentWindowId { get; }

        public override PitchSaveLorvinoFailedBeforeReloadResult CreateNewResult(CommonUserAction userAction)
        {
            // The retry button, clicked or by Enter, counts as a retry; closing counts as not
            // retrying.
            return new PitchSaveLorvinoFailedBeforeReloadResult
            {
                IsRetrying = userAction == CommonUserAction.Button1Click || userAction == CommonUserAction.Accept,
                IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard
            };
        }

        protected override void InitializeUI()
        {
            // The yellow warning icon comes from the shared desktop base assembly, not from this
            // one.
            SmallImage = new Uri("pack://application:,,,/JalleRio.Windows.Desktop.Base;component/Assets/Images/Dialog/warningYellow.png");
            DialogTitle = translationManager.GetTranslation("PitchSaveFailedBeforeReloadTitle");
            FirstTextLine = translationManager.GetTranslation("PitchSaveFailedBeforeReloadDescription");
            // Cleared explicitly so only the description line is shown.
            SecondTextLine = null;

            // Retry is the default button, which is why Accept counts as a retry in
            // CreateNewResult.
            IsDefaultButtonAvailable = true;
            DefaultButtonText = translationManager.GetTranslation("RetrySave");

            IsFallbackButtonAvailable = true;
            FallbackButtonText = translationManager.GetTranslation("CloseButton");
        }
    }
}
