/*
 * Tells whether the share dialog was cancelled or permissions were changed.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class ShareDialogResult : DialogResult
    {
        public ShareDialogUserAction Action { get; set; }
    }
}
