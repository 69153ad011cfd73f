/*
 * Code-behind of the start screen; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }
    }
}
