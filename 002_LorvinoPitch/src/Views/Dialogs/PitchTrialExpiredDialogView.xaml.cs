using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Dialog of an ended trial; Activate and Close run the view model's actions of those names.
    /// </summary>
    public partial class PitchTrialExpiredDialogView : UserControl
    {
        public PitchTrialExpiredDialogView()
        {
            InitializeComponent();
        }
    }
}
