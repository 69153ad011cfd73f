/*
 * Code-behind that only loads the dialog's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views.Dialogs
{
    public partial class CommonModernDialogView : UserControl
    {
        public CommonModernDialogView()
        {
            InitializeComponent();
        }
    }
}
