/*
 * Loads the link details dialog's layout and, once the view has loaded, moves keyboard focus to
 * the link name box, so typing starts there.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PitchLinkDetailsDialogView.xaml
    /// </summary>
    public partial class PitchLinkDetailsDialogView : UserControl
    {
        public PitchLinkDetailsDialogView()
        {
            InitializeComponent();
        }

        private void PitchLinkDetailsDialogView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LinkNameTextBox.Focus();
        }
    }
}
