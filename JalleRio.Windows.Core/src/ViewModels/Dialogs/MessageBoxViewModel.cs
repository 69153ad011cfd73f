/*
 * Shows a message with a title, an image and a bindable list of buttons, and maps the pressed
 * button to a CommonUserAction: Close for a cancel button, Default for a default one, Button1Click
 * for any other. The pressed button is kept so that CreateNewResult can report its text and
 * whether it was the default. When the box ends without a press, as when its window closes, the
 * first cancel button stands in.
 */
using System.Linq;
using Caliburn.Micro;
using JalleRio.Windows.Core.Extensions;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Dialogs
{
    /// <summary>
    /// A message with a title, an image and buttons; it ends with the button pressed. Closing it
    /// counts as pressing the cancel button (no button text when it has none).
    /// </summary>
    public class MessageBoxViewModel : DialogViewModelBase<MessageBoxResult, CommonUserAction>
    {
        private MessageBoxButton pressedButton;
        private MessageBoxImage image;

        public MessageBoxViewModel(ILocalizationManager localizationManager, I18nString message, I18nString title)
            : base(localizationManager)
        {
            Message = message;
            Title = title;
        }

        public I18nString Message { get; }

        public I18nString Title { get; }

        public MessageBoxImage Image
        {
            get => image;
            set => Set(ref image, value);
        }

        public BindableCollection<MessageBoxButton> Buttons { get; } = new BindableCollection<MessageBoxButton>();

        /// <summary>
        /// Settable so a caller can show the box over a window other than the main one.
        /// </summary>
        public WindowId ParentWindow { get; set; } = WindowId.MainWindow;

        public override WindowId ParentWindowId => ParentWindow;

        public void Press(MessageBoxButton button)
        {
            // Keeps pressedButton matching the result already made once the box has ended.
            if (IsClosed)
            {
                return;
            }

            pressedButton = button;
            // Cancel is tested first, so a button marked both cancel and default counts as Close.
            DialogResult = button.IsCancel ? CommonUserAction.Close : button.IsDefault ? CommonUserAction.Default : CommonUserAction.Button1Click;
        }

        /// <summary>
        /// Enter: presses the default button, if any.
        /// </summary>
        public void Accept()
        {
            var defaultButton = Buttons.FirstOrDefault(button => button.IsDefault);
            if (defaultButton != null)
            {
                // Set before Press, because the result is made as soon as DialogResult is set.
                IsDialogClosedUsingTheKeyboard = true;
                Press(defaultButton);
            }
        }

        public override MessageBoxResult CreateNewResult(CommonUserAction userAction)
        {
            // With buttons OK (default) and Cancel (cancel) and the window closed, pressedButton
            // is null, so Cancel is used: its text is reported and IsCancelSelected is true. With
            // no cancel button, the text is null and IsDefaultSelected false.
            var button = pressedButton ?? Buttons.FirstOrDefault(candidate => candidate.IsCancel);
            return new MessageBoxResult
            {
                SelectedButtonText = button?.Text?.Value,
                IsDefaultSelected = button?.IsDefault == true,
                IsCancelSelected = userAction == CommonUserAction.Close,
                IsDialogClosedUsingTheKeyboard = IsDialogClosedUsingTheKeyboard
            };
        }

        protected override void InitializeUI()
        {
        }
    }
}
