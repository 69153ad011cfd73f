/*
 * Code-behind for a WPF user control; its constructor only loads the control's markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for LorvinoDetailsCollaboratorToolbarView.xaml
    /// </summary>
    public partial class LorvinoDetailsCollaboratorToolbarView : UserControl
    {
        public LorvinoDetailsCollaboratorToolbarView()
        {
            InitializeComponent();
        }
    }
}
