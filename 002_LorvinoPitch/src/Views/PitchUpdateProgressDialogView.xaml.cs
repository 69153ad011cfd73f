/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchUpdateProgressDialogView.xaml
    /// </summary>
    public partial class PitchUpdateProgressDialogView : UserControl
    {
        public PitchUpdateProgressDialogView()
        {
            InitializeComponent();
        }
    }
}
