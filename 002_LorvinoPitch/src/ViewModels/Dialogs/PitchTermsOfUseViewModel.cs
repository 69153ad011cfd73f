/*
 * Shows the terms-of-use dialog for the Pitch app through the shared base view model. It changes
 * only the large image, using the app's 128-pixel icon. The icon's URI is built from the
 * executable's resource pack name plus an asset path.
 */
using System;
using JalleRio.Windows.Common.Constants;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Dialogs;

namespace Lorvino.Pitch.ViewModels.Dialogs
{
    public class PitchTermsOfUseViewModel : TermsOfUseViewModel
    {
        public PitchTermsOfUseViewModel(
            ITranslationManager translationManager,
            ILocalizationManager localizationManager,
            IStructuredLogging structuredLogging,
            IUriNavigator uriNavigator)
            : base(translationManager, localizationManager, structuredLogging, uriNavigator)
        {
        }

        /// <summary>
        /// A new Uri is built on each read. RelativeOrAbsolute accepts the combined string whether
        /// or not it is absolute.
        /// </summary>
        protected override Uri LargeImageUri => new Uri($"{ProductConstants.LorvinoPitchExeResourcePackName}Assets/Images/App/icon_128x128.png",
                UriKind.RelativeOrAbsolute);
    }
}
