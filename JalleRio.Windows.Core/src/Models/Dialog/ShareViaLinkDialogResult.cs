/*
 * Tells whether the share-via-link dialog closed with Ok or Cancel.
 */
namespace JalleRio.Windows.Core.Models.Dialog
{
    public class ShareViaLinkDialogResult : DialogResult
    {
        public ShareViaLinkUserAction Action { get; set; }
    }
}
