using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Dialog of an expired licence; each button runs the view model's action of its name and is
    /// enabled by the view model's flag for it.
    /// </summary>
    public partial class PitchLicenseExpiredDialogView : UserControl
    {
        public PitchLicenseExpiredDialogView()
        {
            InitializeComponent();
        }
    }
}
