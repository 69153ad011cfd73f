using System.Windows;
using System.Windows.Controls;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Views.Dialogs
{
    public partial class PitchConflictResolutionView : UserControl
    {
        /// <summary>
        /// Two-way bound to the DataContext's DialogResult in the constructor, so setting Result in
        /// a click handler updates the view model.
        /// </summary>
        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register(
            "Result",
            typeof(PitchConflictResolutionStrategy),
            typeof(PitchConflictResolutionView));

        public PitchConflictResolutionStrategy Result
        {
            get { return (PitchConflictResolutionStrategy)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public static readonly DependencyProperty IsDialogClosedUsingTheKeyboardProperty =
            DependencyProperty.Register(
                "IsDialogClosedUsingTheKeyboard",
                typeof(bool),
                typeof(PitchConflictResolutionView));

        public bool IsDialogClosedUsingTheKeyboard
        {
            get { return (bool)GetValue(IsDialogClosedUsingTheKeyboardProperty); }
            set { SetValue(IsDialogClosedUsingTheKeyboardProperty, value); }
        }

        public PitchConflictResolutionView()
        {
            this.InitializeComponent();

            var dialogResultBinding = new System.Windows.Data.Binding("DialogResult");
            dialogResultBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            this.SetBinding(ResultProperty, dialogResultBinding);

            var isDialogClosedUsingTheKeyboardBinding =
                new System.Windows.Data.Binding("IsDialogClosedUsingTheKeyboard");
            isDialogClosedUsingTheKeyboardBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            this.SetBinding(IsDialogClosedUsingTheKeyboardProperty, isDialogClosedUsingTheKeyboardBinding);
        }

        private void MakeACopyButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetIsDialogClosedUsingTheKeyboard(e);
            this.Result = PitchConflictResolutionStrategy.MakeACopy;
        }

        private void DiscardChangesButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetIsDialogClosedUsingTheKeyboard(e);
            this.Result = PitchConflictResolutionStrategy.DiscardLocalChanges;
        }

        /// <summary>
        /// Leaves Result unchanged, so the dialog result is whatever the view model already holds.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            //There is nothing special to do here, just need to notify the dialog if it is closed using the keyboard or not
            this.SetIsDialogClosedUsingTheKeyboard(e);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetIsDialogClosedUsingTheKeyboard(e);
            this.Result = PitchConflictResolutionStrategy.Cancel;
        }

        /// <summary>
        /// IsDefaulted is true when the button would be activated by Enter as the default button,
        /// which is how a keyboard close is detected. The cast requires the click to come from a
        /// Button.
        /// </summary>
        private void SetIsDialogClosedUsingTheKeyboard(RoutedEventArgs e)
        {
            var originalButton = (Button)e.OriginalSource;
            this.IsDialogClosedUsingTheKeyboard = originalButton.IsDefaulted;
        }
    }
}
