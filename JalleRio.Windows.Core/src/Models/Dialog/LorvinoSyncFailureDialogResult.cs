namespace JalleRio.Windows.Core.Models.Dialog
{
    public class LorvinoSyncFailureDialogResult : DialogResult
    {
        /// <summary>
        /// True when the user asked to try the sync again.
        /// </summary>
        public bool IsRetrying { get; set; }
    }
}
