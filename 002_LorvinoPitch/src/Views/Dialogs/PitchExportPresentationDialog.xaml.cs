/*
 * Code-behind whose default button forwards its click to Export on the DataContext, which is cast
 * to IExportPresentationDialogViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Core.ViewModels.Interfaces;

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

		private void DefaultButton_Click(object sender, RoutedEventArgs e)
		{
			((IExportPresentationDialogViewModel)DataContext).Export();
		}
	}
}
