/*
 * Only loads the view's XAML layout; holds no other logic.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class LinkDetailsView : UserControl
    {
        public LinkDetailsView()
        {
            InitializeComponent();
        }
    }
}
