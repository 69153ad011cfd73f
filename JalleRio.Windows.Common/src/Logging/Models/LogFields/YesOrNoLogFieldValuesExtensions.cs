/*
 * Turns a bool into the Yes/No log value: true gives Yes, false No.
 */
namespace JalleRio.Windows.Common.Logging.Models.LogFields
{
    public static class YesOrNoLogFieldValuesExtensions
    {
        public static YesOrNoLogFieldValues ToYesOrNoLogFieldValues(this bool value)
        {
            return value ? YesOrNoLogFieldValues.Yes : YesOrNoLogFieldValues.No;
        }
    }
}
