/*
 * A drop-down command that focuses the editor and, when it has a non-blank shortcut, asks the
 * editor view model to send that key press to the browser.
 */
namespace Lorvino.Pitch.Utils
{
    using global::Lorvino.Pitch.Interfaces;

    public class SendKeyPressDropDownItemCommand : DropDownItemCommand
    {
        private readonly string shortcut;

        public SendKeyPressDropDownItemCommand(string id, IPitchEditorViewModel editorViewModel, string shortcut)
            : base(id, editorViewModel)
        {
            this.shortcut = shortcut;
        }

        public override void Execute(object parameter)
        {
            this.editorViewModel.Focus();

            // Focus happens first and in every case, so a command with a blank shortcut still
            // focuses the editor.
            if (!string.IsNullOrWhiteSpace(this.shortcut))
            {
                this.editorViewModel.HandleSendKeyPressToBrowser(this.shortcut);
            }
        }
    }
}
