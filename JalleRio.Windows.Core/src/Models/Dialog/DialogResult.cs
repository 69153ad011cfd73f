namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// What a dialog hands back when it closes; dialogs with choices derive from it.
    /// </summary>
    public class DialogResult
    {
        /// <summary>
        /// True when the dialog was closed with a key (Enter, Escape) rather than the mouse.
        /// </summary>
        public bool IsDialogClosedUsingTheKeyboard { get; set; }
    }
}
