/*
 * Code-behind that only loads the menu view's XAML layout.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class MainMenuView : UserControl
    {
        public MainMenuView()
        {
            InitializeComponent();
        }
    }
}
