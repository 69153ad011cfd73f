/*
 * Sets up a yellow-warning dialog over an editor window for when reloading the editor session
 * fails, offering a retry button and a close button. The constructor fixes the parent window from
 * the editor's descriptor and fills the texts from translation keys. CreateNewResult turns the
 * user's choice into a LorvinoSyncFailureDialogResult.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchSyncLorvinoFailedViewModel : CommonDialogViewModel<LorvinoSyncFailureDialogResult>
    {
        public PitchSyncLorvinoFailedViewModel(ITranslationManager translationManager,
                                             ILocalizationManager localizationManager,
                                             IEditorViewModel editorViewModel) :
            base(translationManager, localizationManager)
        {
            // ParentWindowId is getter-only, so this constructor assignment is its only value,
            // taken from the editor passed in.
            ParentWindowId = WindowId.CreateLorvinoWindowId(editorViewModel.LorvinoDescriptor.Lid);
            InitializeUI();
        }

        public override WindowId ParentWindowId
        {
            get;
        }


        /// <summary>
        /// IsRetrying is true only for Button1Click or Accept; any other action gives false. The
        /// keyboard-close flag is copied through unchanged.
        /// </summary>
        public override LorvinoSyncFailureDialogResult CreateNewResult(CommonUserAction userAction)
        {
            return new LorvinoSyncFailureDialogResult
            {
                IsRetrying = userAction == CommonUserAction.Button1Click || userAction == CommonUserAction.Accept,
                IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard
            };
        }

        protected override void InitializeUI()
        {
            SmallImage = new System.Uri("pack://application:,,,/JalleRio.Windows.Desktop.Base;component/Assets/Images/Dialog/warningYellow.png", System.UriKind.RelativeOrAbsolute);
            DialogTitle = translationManager.GetTranslation("PitchEditorSessionReloadFailedTitle");
            FirstTextLine = translationManager.GetTranslation("PitchEditorSessionReloadFailedDescription");
            SecondTextLine = null;

            IsDefaultButtonAvailable = true;
            DefaultButtonText = translationManager.GetTranslation("RetrySave");

            IsFallbackButtonAvailable = true;
            FallbackButtonText = translationManager.GetTranslation("CloseButton");
        }
    }
}
