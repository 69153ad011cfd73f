/*
 * Carries a content hash, sync info and a local-change flag. It converts explicitly into
 * PitchLorvinoCoeditSessionState by copying those three fields one to one. A null input converts
 * to null instead of throwing.
 */
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{

    public class LocallyStoredSessionState
    {
        public string contentHash;
        public string syncInfo;
        public bool containsLocalChanges;

        public static explicit operator PitchLorvinoCoeditSessionState(LocallyStoredSessionState sessionState)
        {
            if (sessionState == null)
            {
                return null;
            }

            return new PitchLorvinoCoeditSessionState
            {
                ContentHash = sessionState.contentHash,
                SyncInfo = sessionState.syncInfo,
                ContainsLocalChanges = sessionState.containsLocalChanges
            };
        }
    }

}
