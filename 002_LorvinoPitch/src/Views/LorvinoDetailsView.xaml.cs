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
        /// Back to the list: the home screen, which shows this pane, hides it.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            ((DataContext as IChild)?.Parent as IPitchHomeViewModel)?.HideDetails();
        }
    }
}
