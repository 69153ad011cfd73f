using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Progress dialog of the template sync; its buttons run the view model's Cancel and
    /// DefaultAction by name.
    /// </summary>
    public partial class PitchTemplateDialogView : UserControl
    {
        public PitchTemplateDialogView()
        {
            InitializeComponent();
        }
    }
}
