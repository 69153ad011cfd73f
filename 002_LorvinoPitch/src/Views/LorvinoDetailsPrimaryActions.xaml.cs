/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading its
 * XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for LorvinoDetailsPrimaryActions.xaml
    /// </summary>
    public partial class LorvinoDetailsPrimaryActions : UserControl
    {
        public LorvinoDetailsPrimaryActions()
        {
            InitializeComponent();
        }
    }
}
