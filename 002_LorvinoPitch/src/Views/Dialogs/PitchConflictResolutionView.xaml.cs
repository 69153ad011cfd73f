/*
 * Presents the choice to make when a presentation was changed elsewhere and the user's changes
 * conflict with the online version. The view's Result and IsDialogClosedUsingTheKeyboard
 * properties are bound two-way to the DataContext's DialogResult and
 * IsDialogClosedUsingTheKeyboard, so setting them here updates the view model. The copy and
 * discard buttons only set IsCopyRequired on the view model. OK then hands over to the view
 * model's AcceptAndClose, while Cancel just writes Cancel into Result. Both OK and Cancel first
 * record whether the clicked button was the default one.
 */
using System.Windows;
using System.Windows.Controls;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models;

namespace Lorvino.Pitch.Views.Dialogs
{
    public partial class PitchConflictResolutionView : UserControl
    {
        /// <summary>
        /// Registered without metadata, so until the binding supplies a value Result holds the
        /// enum's default value.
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

            // A binding with only a path reads from the DataContext, so Result follows and writes
            // back the view model's DialogResult.
            var dialogResultBinding = new System.Windows.Data.Binding("DialogResult");
            dialogResultBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            this.SetBinding(ResultProperty, dialogResultBinding);

            var isDialogClosedUsingTheKeyboardBinding =
                new System.Windows.Data.Binding("IsDialogClosedUsingTheKeyboard");
            isDialogClosedUsingTheKeyboardBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            this.SetBinding(IsDialogClosedUsingTheKeyboardProperty, isDialogClosedUsingTheKeyboardBinding);

            this.DialogTitleTextBlock.Text = "This presentation was changed elsewhere";
            // The title is the only text here that comes from the view model; the other texts are
            // fixed.
            this.LorvinoTitleTextBlock.SetBinding(TextBlock.TextProperty, "LorvinoTitle");
            this.DescriptionTextBlock.Text = "Your changes conflict with the online version. Keep them in a copy, or discard them.";
            this.ErrorTextBlock.Text = "The copy could not be made.";
            var visibleWhenTrue = new BooleanToVisibilityConverter();
            // BooleanToVisibilityConverter collapses the error text whenever IsMakeACopyFailed is
            // false.
            this.ErrorTextBlock.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsMakeACopyFailed") { Converter = visibleWhenTrue });
            // The Cancel button is collapsed unless the view model reports IsCancellable as true.
            this.CancelButton.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsCancellable") { Converter = visibleWhenTrue });
        }

        /// <summary>
        /// The two choices only select the strategy; OK carries it out.
        /// </summary>
        private void MakeACopyButton_Click(object sender, RoutedEventArgs e)
        {
            ((IPitchConflictResolutionViewModel)this.DataContext).IsCopyRequired = true;
        }

        /// <summary>
        /// Picking discard only sets IsCopyRequired to false; nothing happens until OK is pressed.
        /// </summary>
        private void DiscardChangesButton_Click(object sender, RoutedEventArgs e)
        {
            ((IPitchConflictResolutionViewModel)this.DataContext).IsCopyRequired = false;
        }

        /// <summary>
        /// The view model makes the copy or discards the changes, as chosen, and sets the result.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before AcceptAndClose, so the view model already holds the new value
            // through the two-way binding when it closes.
            this.SetIsDialogClosedUsingTheKeyboard(e);
            ((IPitchConflictResolutionViewModel)this.DataContext).AcceptAndClose();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetIsDialogClosedUsingTheKeyboard(e);
            // Cancel does not call the view model; the two-way binding carries Cancel into its
            // DialogResult.
            this.Result = PitchConflictResolutionStrategy.Cancel;
        }

        private void SetIsDialogClosedUsingTheKeyboard(RoutedEventArgs e)
        {
            // The cast expects the event's original source to be a Button; IsDefaulted is stored
            // as the keyboard flag.
            var originalButton = (Button)e.OriginalSource;
            this.IsDialogClosedUsingTheKeyboard = originalButton.IsDefaulted;
        }
    }
}
