/*
 * Code-behind with no logic of its own; InitializeComponent loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class ExpirationNotificationBarView : UserControl
    {
        public ExpirationNotificationBarView()
        {
            InitializeComponent();
        }
    }
}
