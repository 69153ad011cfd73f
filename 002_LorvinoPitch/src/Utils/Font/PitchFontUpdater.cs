/*
 * Gives the shared font updater the location of its font information JSON. All other work stays in
 * the FontUpdater base class, which gets every injected service unchanged.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils.Font;

namespace Lorvino.Pitch.Utils.Font
{
    public class PitchFontUpdater : FontUpdater
    {
        /// <summary>
        /// Inserted into the JSON file name, so changing this value points the updater at a
        /// different font information file.
        /// </summary>
        private static readonly string fontInformationJsonUrlVersion = "1.4";
        public override string FontInformationJsonUrl { get; } = $"https://desktopassets.example/fonts/font-information/font-information-{fontInformationJsonUrlVersion}.json";

        public PitchFontUpdater(
            ISerializationHelper serializationHelper,
            IBinaryDownloaderService binaryDownloaderService,
            IInitializationLoggingHelper initializationLoggingHelper,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            ILocalResourceManager localResourceManager)
            : base(serializationHelper, binaryDownloaderService, initializationLoggingHelper, localCancellationCoordinatorFactory, localResourceManager)
        {
        }
    }
}
