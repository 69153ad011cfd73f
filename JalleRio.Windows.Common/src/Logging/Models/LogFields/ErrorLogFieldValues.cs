namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A value of a structured log entry's "error_code" field; the member name is what gets
    /// written.
    /// </summary>
    public enum ErrorLogFieldValues
    {
        LorvinoSaveSavingXmlFailed,
        LorvinoSaveUploadFailed,
        LorvinoSaveSaveDescriptorFailed,
        LorvinoSaveSaveCoeditSessionStateCacheError
    }
}
