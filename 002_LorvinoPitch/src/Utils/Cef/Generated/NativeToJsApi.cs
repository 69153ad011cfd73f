/*
 * Builds JavascriptCall values that name a function on the JavaScript side and carry its
 * arguments, so native code can send them into the editor page. Each static method passes a fixed
 * function name and an object array to NativeToJsHelper.createJsCall. The array holds the method's
 * parameters in the order they are declared, and parameterless methods pass an empty array.
 * Nothing is executed here; the caller decides when to dispatch the returned call.
 */
using JalleRio.Windows.Core.Models;
using System.Collections.Generic;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class NativeToJsApi
	{
		public static JavascriptCall SetIsOnline(bool isOnline)
		{
			return NativeToJsHelper.createJsCall("setIsOnline", new object[]
			{
				isOnline
			});
		}
		public static JavascriptCall SetMetadata(LorvinoMetadata metadata)
		{
			return NativeToJsHelper.createJsCall("setMetadata", new object[]
			{
				metadata
			});
		}
		public static JavascriptCall HandleDropDownMenuClick(string itemId)
		{
			return NativeToJsHelper.createJsCall("handleDropDownMenuClick", new object[]
			{
				itemId
			});
		}
		/// <summary>
		/// The whole dictionary goes in as a single array element; its entries are not spread into
		/// separate arguments.
		/// </summary>
		public static JavascriptCall UpdateMediaAssets(Dictionary<string, MediaAssetUpdateInfo> urlMap)
		{
			return NativeToJsHelper.createJsCall("updateMediaAssets", new object[]
			{
				urlMap
			});
		}
		public static JavascriptCall TriggerSave()
		{
			return NativeToJsHelper.createJsCall("triggerSave", new object[0]);
		}
		public static JavascriptCall IsClosing(bool flag)
		{
			return NativeToJsHelper.createJsCall("isClosing", new object[]
			{
				flag
			});
		}
		public static JavascriptCall ExitFullscreen()
		{
			return NativeToJsHelper.createJsCall("exitFullscreen", new object[0]);
		}
		public static JavascriptCall EndRemotePresentation()
		{
			return NativeToJsHelper.createJsCall("endRemotePresentation", new object[0]);
		}
		public static JavascriptCall SignalCloseSession()
		{
			return NativeToJsHelper.createJsCall("signalCloseSession", new object[0]);
		}
		/// <summary>
		/// Order is positional: stepIndex comes first and actionIndex second, so swapping them
		/// changes what the JavaScript side receives.
		/// </summary>
		public static JavascriptCall GoToPath(int stepIndex, int actionIndex)
		{
			return NativeToJsHelper.createJsCall("goToPath", new object[]
			{
				stepIndex,
				actionIndex
			});
		}
		/// <summary>
		/// The five floats are boxed into the array in the order centerX, centerY, width, height,
		/// rotation, and the receiving function sees them in that order.
		/// </summary>
		public static JavascriptCall MoveCamera(float centerX, float centerY, float width, float height, float rotation)
		{
			return NativeToJsHelper.createJsCall("moveCamera", new object[]
			{
				centerX,
				centerY,
				width,
				height,
				rotation
			});
		}
		public static JavascriptCall FlyToOverview()
		{
			return NativeToJsHelper.createJsCall("flyToOverview", new object[0]);
		}
		public static JavascriptCall FlyToObject(string objectId)
		{
			return NativeToJsHelper.createJsCall("flyToObject", new object[]
			{
				objectId
			});
		}
		/// <summary>
		/// Mixes a string, a VideoState value and a float in one positional array, which must line
		/// up with the JavaScript function's parameters.
		/// </summary>
		public static JavascriptCall GoToVideo(string objectId, VideoState state, float position)
		{
			return NativeToJsHelper.createJsCall("goToVideo", new object[]
			{
				objectId,
				state,
				position
			});
		}
		public static JavascriptCall StartPdfExport()
		{
			return NativeToJsHelper.createJsCall("startPdfExport", new object[0]);
		}
		public static JavascriptCall CancelPdfExport()
		{
			return NativeToJsHelper.createJsCall("cancelPdfExport", new object[0]);
		}
		public static JavascriptCall MobileClickerConnectionStatusUpdate(MobileClickerConnectionStatus status)
		{
			return NativeToJsHelper.createJsCall("mobileClickerConnectionStatusUpdate", new object[]
			{
				status
			});
		}
		public static JavascriptCall NativeColorPicked(string rgbColor)
		{
			return NativeToJsHelper.createJsCall("nativeColorPicked", new object[]
			{
				rgbColor
			});
		}
	}
}
