namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    /// <summary>
    /// A yes/no answer as a log field value.
    /// </summary>
    public enum YesOrNoLogFieldValues
    {
        No,
        Yes
    }
}
