/*
 * Customises the shared license-expiration dialog. It names the other application, and unless the
 * user has only the core license, it replaces the title with a translated text built from the app
 * title and the account email, swaps the first text line and hides the default button.
 */
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using JalleRio.Windows.Desktop.Interfaces;
using System.Windows;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchLicenseExpirationDialogViewModel : LicenseExpirationDialogViewModel
    {
        private readonly string email;
        private readonly bool hasOnlyCoreLicense;

        public PitchLicenseExpirationDialogViewModel(
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            string email,
            bool hasOnlyCoreLicense) : base(translationManager, localizationManager, hasOnlyCoreLicense)
        {
            this.email = email;
            this.hasOnlyCoreLicense = hasOnlyCoreLicense;

            // Called here, after email and the license flag are stored, because InitializeUI reads
            // both fields.
            InitializeUI();
        }

        protected override string OtherApplicationName => "Lorvino Classic";

        protected override void InitializeUI()
        {
            base.InitializeUI();

            var appTitle = Application.Current.GetTitle();

            if (!hasOnlyCoreLicense)
            {
                // The translated format receives the application title as placeholder 0 and the
                // email as placeholder 1.
                DialogTitle = string.Format(translationManager.GetTranslation("PitchLicenseExpirationTitle"), appTitle,
                    email);
                FirstTextLine = translationManager.GetTranslation("LicenseExpirationSecondLine");
                IsDefaultButtonAvailable = false;
            }
        }

    }
}
