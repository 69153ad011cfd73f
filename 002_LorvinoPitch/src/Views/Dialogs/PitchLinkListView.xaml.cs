/*
 * Backs the list of shared links. When a URL box gets focus, its whole text is selected for
 * copying. A revoke click passes that row's link to the list view model's RevokeAsync.
 */
using System.Windows;
using System.Windows.Controls;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.ViewModels.Dialogs;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PitchLinkListView.xaml
    /// </summary>
    public partial class PitchLinkListView : UserControl
    {
        public PitchLinkListView()
        {
            InitializeComponent();
        }

        private void CopyUrlTextbox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private async void RevokeButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is its row's link view model, and this view's
            // DataContext is the list view model.
            var link = (IPitchLinkDetailsViewModel)((FrameworkElement)sender).DataContext;
            await ((PitchLinkListViewModel)DataContext).RevokeAsync(link);
        }
    }
}
