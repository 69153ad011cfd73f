/*
 * Only loads the privacy dialog's layout from its XAML and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for PitchPrivacyDialogView.xaml
    /// </summary>
    public partial class PitchPrivacyDialogView : UserControl
    {
        public PitchPrivacyDialogView()
        {
            InitializeComponent();
        }
    }
}
