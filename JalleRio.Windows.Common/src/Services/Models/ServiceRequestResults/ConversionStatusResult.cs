using JalleRio.Windows.Common.Services.Models.Tokens;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    public class ConversionStatusResult
    {
        public MediaConversionStatus Status { get; set; }

        /// <summary>
        /// Finishes the conversion; set once Status is FINISHED.
        /// </summary>
        public MediaConversionToken ConversionFinishedToken { get; set; }

        /// <summary>
        /// The converted files as the converter lists them (for a presentation, its first element
        /// has "slides" and "pdf"); set once Status is FINISHED.
        /// </summary>
        public JArray Results { get; set; }
    }
}
