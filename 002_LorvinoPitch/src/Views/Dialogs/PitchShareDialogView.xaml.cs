using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PitchShareDialogView.xaml
    /// </summary>
    public partial class PitchShareDialogView : UserControl
    {
        public PitchShareDialogView()
        {
            InitializeComponent();
        }
    }
}
