/*
 * Holds one uploaded media item's id, URL and MIME type.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class MediaResult
	{
		public string media_id;
		public string media_url;
		public string mime;
	}
}
