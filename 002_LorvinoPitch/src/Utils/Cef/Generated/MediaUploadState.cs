/*
 * Tracks a media upload's phase, progress, upload result and conversion outcome.
 */
using Newtonsoft.Json.Linq;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class MediaUploadState
	{
		public MediaUploadPhase phase;
		public float uploadPercentCompleted;
		public MediaResult uploadResult;
		public JToken conversionResult;
		public bool? ConversionJobSuccess { get; set; }

		public MediaUploadState()
		{
			// Progress starts at 100 rather than the float default of 0.
			uploadPercentCompleted = 100f;
		}
	}
}
