using JalleRio.Windows.Common.Services.Models.Tokens;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    public class StartConversionResult
    {
        /// <summary>
        /// Checks the status of the started conversion.
        /// </summary>
        public MediaConversionToken ConversionStatusToken { get; set; }
    }
}
