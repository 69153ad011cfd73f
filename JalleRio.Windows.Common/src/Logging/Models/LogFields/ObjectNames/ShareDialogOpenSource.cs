namespace JalleRio.Windows.Common.Logging.Models.LogFields.ObjectNames
{
    /// <summary>
    /// Where the share dialog was opened from; the value of the "share_dialog_open_source" log
    /// field.
    /// </summary>
    public enum ShareDialogOpenSource
    {
        Editor,
        MyContent
    }
}
