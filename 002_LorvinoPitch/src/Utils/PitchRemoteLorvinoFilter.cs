/*
 * Accepts a remote item only when its schema string is exactly "2"; the comparison is ordinal, so
 * "2.0" or a null schema is rejected.
 */
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Pitch.Utils
{
    public class PitchRemoteLorvinoFilter : IRemoteLorvinoFilter
    {
        public string SupportedSchemaVersion => "2";

        public bool IsLorvinoSupported(RemoteLorvinoInFolder remoteLorvino)
        {
            return remoteLorvino.Schema == SupportedSchemaVersion;
        }

    }
}
