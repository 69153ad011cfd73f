using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Desktop.ViewModels;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// The share dialog's collaborator list: invite by email with a role, and remove per row.
    /// </summary>
    public partial class PitchCollaboratorListView : UserControl
    {
        public PitchCollaboratorListView()
        {
            InitializeComponent();
        }

        private async void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var collaborator = (LorvinoCollaboratorItem)((FrameworkElement)sender).DataContext;
            await ((CollaboratorListViewModel)DataContext).RemoveCollaboratorFromLorvino(collaborator);
        }
    }
}
