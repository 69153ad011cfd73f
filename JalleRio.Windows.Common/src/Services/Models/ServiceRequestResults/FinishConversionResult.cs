/*
 * Holds the media entries that finishing a conversion returns to the editor.
 */
namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    public class FinishConversionResult
    {
        public ConvertedMediaEntry[] MediaEntries { get; set; }
    }
}
