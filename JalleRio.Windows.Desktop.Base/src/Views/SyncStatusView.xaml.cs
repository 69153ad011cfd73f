/*
 * Code-behind that only loads the sync status view's XAML layout.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class SyncStatusView : UserControl
    {
        public SyncStatusView()
        {
            InitializeComponent();
        }
    }
}
