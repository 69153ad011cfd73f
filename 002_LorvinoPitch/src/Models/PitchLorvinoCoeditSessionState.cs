/*
 * Co-edit session state that serializes to JSON under camel-case names, with an explicit
 * conversion to the generated LocallyStoredSessionState type.
 */
using Newtonsoft.Json;
using Lorvino.Pitch.Utils.Cef.Generated;

namespace Lorvino.Pitch.Models
{
    public class PitchLorvinoCoeditSessionState
    {
        [JsonProperty("contentHash")]
        public string ContentHash { get; set; }

        [JsonProperty("syncInfo")]
        public string SyncInfo { get; set; }

        [JsonProperty("containsLocalChanges")]
        public bool ContainsLocalChanges { get; set; }

        /// <summary>
        /// A fresh state holds only the content hash, with no sync info and no local changes.
        /// </summary>
        public static PitchLorvinoCoeditSessionState CreateDefault(string hash)
        {
            return new PitchLorvinoCoeditSessionState
            {
                ContentHash = hash,
                SyncInfo = null,
                ContainsLocalChanges = false
            };
        }

        /// <summary>
        /// Copies the three fields one to one. A null state converts to null rather than throwing.
        /// </summary>
        public static explicit operator LocallyStoredSessionState(PitchLorvinoCoeditSessionState sessionState)
        {
           if (sessionState == null)
           {
               return null;
           }

           return new LocallyStoredSessionState
           {
               contentHash = sessionState.ContentHash,
               syncInfo = sessionState.SyncInfo,
               containsLocalChanges = sessionState.ContainsLocalChanges
           };
        }
    }
}
