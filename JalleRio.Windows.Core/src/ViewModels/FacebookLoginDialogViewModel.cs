using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The Facebook sign-in is hidden in this program, so the dialog is never shown.
    /// </summary>
    public class FacebookLoginDialogViewModel : IFacebookLoginDialogViewModel
    {
    }
}
