namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A presentation XML after the PDOM service rewrote it, with the content hash of the result.
    /// </summary>
    public class ConvertedXmlResult
    {
        public string Xml { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// True when the rewrite failed; Xml and Hash are then not to be used.
        /// </summary>
        public bool IsPdomConversionError { get; set; }
    }
}
