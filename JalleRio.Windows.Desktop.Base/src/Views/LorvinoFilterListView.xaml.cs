/*
 * User control that only loads its XAML layout, with no logic here.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class LorvinoFilterListView : UserControl
    {
        public LorvinoFilterListView()
        {
            InitializeComponent();
        }
    }
}
