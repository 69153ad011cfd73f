using System.Windows;
using System.Windows.Controls;

namespace Lorvino.Pitch.Views.Dialogs
{
	/// <summary>
	/// Interaction logic for PitchExportPresentationDialog.xaml
	/// </summary>
	public partial class PitchExportPresentationDialog : UserControl
	{
		public PitchExportPresentationDialog()
		{
			InitializeComponent();
		}
	}
}
