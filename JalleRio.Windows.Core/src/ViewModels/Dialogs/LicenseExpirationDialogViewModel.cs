using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// Tells a signed-out user whose licence does not allow this application that it has expired.
    /// When the user is licensed only for the other application, the default button goes there.
    /// </summary>
    public abstract class LicenseExpirationDialogViewModel : CommonDialogViewModel<LicenseExpirationDialogResult>
    {
        private readonly bool hasOnlyOtherLicense;

        protected LicenseExpirationDialogViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager,
            bool hasOnlyOtherLicense)
            : base(translationManager, localizationManager)
        {
            this.hasOnlyOtherLicense = hasOnlyOtherLicense;
        }

        public override WindowId ParentWindowId => WindowId.MainWindow;

        /// <summary>
        /// The name of the application the user is still licensed for.
        /// </summary>
        protected abstract string OtherApplicationName { get; }

        public override LicenseExpirationDialogResult CreateNewResult(CommonUserAction userAction)
        {
            var goesToOtherApplication = IsDefaultButtonAvailable
                                         && (userAction == CommonUserAction.Button1Click || userAction == CommonUserAction.Accept);
            return new LicenseExpirationDialogResult
            {
                SelectedAction = goesToOtherApplication ? LicenseDialogUserAction.GotoLorvino : LicenseDialogUserAction.Close,
                IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard
            };
        }

        protected override void InitializeUI()
        {
            DialogTitle = translationManager.GetTranslation("LicenseExpirationTitle");
            FirstTextLine = translationManager.GetTranslation("LicenseExpirationFirstLine");
            SecondTextLine = null;

            IsDefaultButtonAvailable = hasOnlyOtherLicense;
            DefaultButtonText = string.Format(translationManager.GetTranslation("LicenseExpirationGoToOtherApplication"), OtherApplicationName);

            IsFallbackButtonAvailable = true;
            FallbackButtonText = translationManager.GetTranslation("CloseButton");
        }
    }
}
