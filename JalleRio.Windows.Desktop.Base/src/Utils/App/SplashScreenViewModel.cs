using Caliburn.Micro;
using JalleRio.Windows.Desktop.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// The main shell's content until the user is signed in (its view: <see cref="SplashScreenView"/>).
    /// </summary>
    public class SplashScreenViewModel : Screen, ISplashScreenViewModel
    {
    }
}
