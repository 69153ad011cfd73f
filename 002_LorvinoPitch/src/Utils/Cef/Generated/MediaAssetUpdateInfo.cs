/*
 * Links an online asset id and URL to an offline asset id.
 */
namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class MediaAssetUpdateInfo
	{
		public string onlineAssetId;
		public string onlineAssetUrl;
		public string offlineAssetId;
	}
}
