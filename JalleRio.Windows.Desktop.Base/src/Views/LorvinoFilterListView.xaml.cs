using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Filter;
using JalleRio.Windows.Core.ViewModels.Filter;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class LorvinoFilterListView : UserControl
    {
        public LorvinoFilterListView()
        {
            InitializeComponent();

            // The view model is itself the list of every filter; the folder list shows its folders.
            DataContextChanged += (sender, e) =>
            {
                FolderList.ItemsSource = e.NewValue is IList filters
                    ? new ListCollectionView(filters) { Filter = filter => filter is LorvinoFilterViewModelFolder }
                    : null;
            };
        }

        private void FolderName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                var textBox = (TextBox)sender;
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void FolderName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CompleteRenaming((TextBox)sender);
            }
        }

        private void FolderName_LostFocus(object sender, RoutedEventArgs e)
        {
            CompleteRenaming((TextBox)sender);
        }

        private void CompleteRenaming(TextBox textBox)
        {
            if (textBox.DataContext is LorvinoFilterViewModelFolder folder && folder.IsRenaming)
            {
                (DataContext as LorvinoFilterListViewModel)?.CompleteRenamingAsync(folder, textBox.Text).Forget();
            }
        }
    }
}
