using System.Collections;
using System.Windows.Controls;
using System.Windows.Data;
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
    }
}
