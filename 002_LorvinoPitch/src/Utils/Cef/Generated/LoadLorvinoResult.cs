/*
 * Pairs loaded XML text with the co-edit session state stored for it.
 */
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
	public class LoadLorvinoResult
	{
		public string lorvinoXml;
		public LocallyStoredSessionState locallyStoredSessionState;
	}
}
