/*
 * A login view model that hands every dependency to the shared LoginViewModel base and only
 * overrides two visibility flags. It hides the Facebook login option and always shows the sign-up
 * link.
 */
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Pitch.ViewModels
{
    public class PitchLoginViewModel : LoginViewModel
    {
        public PitchLoginViewModel(ITranslationManager translationManager, ILoginLoggingHelper loginLoggingHelper,
            IConnectionHealthChecker connectionHealthChecker, IUriNavigator uriNavigator,
            IUserAuthenticator userAuthenticator, IViewManager viewManager, IFacebookLoginDialogViewModel facebookLoginDialogViewModel, IEnvironmentInfoProvider environmentInfoProvider, IProductCapabilities productCapabilities)
            : base(translationManager, loginLoggingHelper, connectionHealthChecker, uriNavigator, userAuthenticator, viewManager, facebookLoginDialogViewModel, environmentInfoProvider, productCapabilities)
        {
        }

        /// <summary>
        /// Constant false, so the Facebook login option stays hidden whatever the base would
        /// decide.
        /// </summary>
        public override bool IsFacebookLoginVisible => false;

        /// <summary>
        /// Constant true, so the sign-up link stays visible on this login screen.
        /// </summary>
        public override bool IsSignUpLinkVisible => true;
    }
}
