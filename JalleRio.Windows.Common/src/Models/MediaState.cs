namespace JalleRio.Windows.Common.Models
{
    public enum MediaState
    {
        None,

        /// <summary>
        /// The file is the output of a server-side conversion.
        /// </summary>
        Converted
    }
}
