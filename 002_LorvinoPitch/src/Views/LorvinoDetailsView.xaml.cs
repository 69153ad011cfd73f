using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Lorvino.Pitch.Interfaces;

namespace Lorvino.Pitch.Views
{
    public partial class LorvinoDetailsView : UserControl
    {
        public LorvinoDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The home screen shows the details pane; going back is its action.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            ((DataContext as IChild)?.Parent as IPitchHomeViewModel)?.HideDetails();
        }
    }
}
