/*
 * Nullable flags naming which media kinds a file insert dialog allows.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class FileInsertDialogFilter
	{
		public bool? allowImage;
		public bool? allowPdf;
		public bool? allowPpt;
		public bool? allowVideo;
		public bool? allowAudio;
	}
}
