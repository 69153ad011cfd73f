/*
 * Holds the bindable state of a two-button dialog and turns its three inputs into the
 * CommonUserAction the base dialog ends with. A derived dialog fills the image, title, text lines
 * and button properties, as LicenseExpirationDialogViewModel does in InitializeUI, and maps the
 * action to its own result in CreateNewResult. Each click or Enter sets DialogResult, which makes
 * the result once, closes the window and completes the wait; any later click is ignored by the
 * base.
 */
using System;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// The common two-button dialog: an image, a title, two lines of text, a default button
    /// (<see cref="CommonUserAction.Button1Click"/>) and a fallback button
    /// (<see cref="CommonUserAction.Close"/>). Enter accepts (<see cref="CommonUserAction.Accept"/>).
    /// </summary>
    public abstract class CommonDialogViewModel<TResult> : DialogViewModelBase<TResult, CommonUserAction>
    {
        /// <summary>
        /// Kept for derived dialogs to look up their texts; this class does not read it.
        /// </summary>
        protected readonly ITranslationManager translationManager;

        private Uri smallImage;
        private Uri largeImage;
        private string dialogTitle;
        private string firstTextLine;
        private string secondTextLine;
        /// <summary>
        /// Accept reads this flag, so Enter does nothing while there is no default button.
        /// </summary>
        private bool isDefaultButtonAvailable;
        private string defaultButtonText;
        private bool isFallbackButtonAvailable;
        private string fallbackButtonText;

        protected CommonDialogViewModel(ITranslationManager translationManager, ILocalizationManager localizationManager)
            : base(localizationManager)
        {
            this.translationManager = translationManager;
        }

        public Uri SmallImage
        {
            get => smallImage;
            set => Set(ref smallImage, value);
        }

        public Uri LargeImage
        {
            get => largeImage;
            set => Set(ref largeImage, value);
        }

        public string DialogTitle
        {
            get => dialogTitle;
            set => Set(ref dialogTitle, value);
        }

        public string FirstTextLine
        {
            get => firstTextLine;
            set => Set(ref firstTextLine, value);
        }

        public string SecondTextLine
        {
            get => secondTextLine;
            set => Set(ref secondTextLine, value);
        }

        public bool IsDefaultButtonAvailable
        {
            get => isDefaultButtonAvailable;
            set => Set(ref isDefaultButtonAvailable, value);
        }

        public string DefaultButtonText
        {
            get => defaultButtonText;
            set => Set(ref defaultButtonText, value);
        }

        public bool IsFallbackButtonAvailable
        {
            get => isFallbackButtonAvailable;
            set => Set(ref isFallbackButtonAvailable, value);
        }

        public string FallbackButtonText
        {
            get => fallbackButtonText;
            set => Set(ref fallbackButtonText, value);
        }

        /// <summary>
        /// Sets Button1Click without checking IsDefaultButtonAvailable; a derived CreateNewResult
        /// may check the flag itself, as the licence dialog does.
        /// </summary>
        public void DefaultButtonClick()
        {
            DialogResult = CommonUserAction.Button1Click;
        }

        /// <summary>
        /// Close is also the action the base picks as CloseAction for this enum, so this button,
        /// Escape and closing the window give the same result.
        /// </summary>
        public void FallbackButtonClick()
        {
            DialogResult = CommonUserAction.Close;
        }

        /// <summary>
        /// Enter: accepts the default button's choice when there is a default button.
        /// </summary>
        public void Accept()
        {
            if (!IsDefaultButtonAvailable)
            {
                return;
            }

            // Set before DialogResult, because setting DialogResult makes the result at once; set
            // afterwards, CreateNewResult would still read false.
            IsDialogClosedUsingTheKeyboard = true;
            DialogResult = CommonUserAction.Accept;
        }
    }
}
