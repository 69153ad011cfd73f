using System.Windows;
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// A running progress bar in the middle of the main shell while the program starts.
    /// </summary>
    public class SplashScreenView : UserControl
    {
        public SplashScreenView()
        {
            Content = new ProgressBar
            {
                IsIndeterminate = true,
                Width = 240,
                Height = 4,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
