/*
 * Only loads the link setup dialog's layout from its XAML and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PitchLinkSetupDialogView.xaml
    /// </summary>
    public partial class PitchLinkSetupDialogView : UserControl
    {
        public PitchLinkSetupDialogView()
        {
            InitializeComponent();
        }
    }
}
