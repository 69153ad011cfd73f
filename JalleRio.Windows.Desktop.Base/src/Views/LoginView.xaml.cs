/*
 * PasswordBox.Password is not a dependency property, so this code-behind copies it by hand both
 * ways: the box's PasswordChanged writes LoginViewModel.Password, and the view model's
 * PropertyChanged writes the box. The PropertyChanged handler moves from the old view model to the
 * new one whenever the DataContext changes.
 */
using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();

            // A refused sign-in clears the view model's password; the box follows.
            DataContextChanged += (sender, e) =>
            {
                // Unhooking the old view model stops it from overwriting this box after it is
                // replaced.
                if (e.OldValue is LoginViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }

                if (e.NewValue is LoginViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += ViewModel_PropertyChanged;
                }
            };
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModel viewModel)
            {
                viewModel.Password = PasswordBox.Password;
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = (LoginViewModel)sender;
            // The inequality check ends the round trip: setting the box raises PasswordChanged,
            // which writes the view model again. Null counts as empty, so a null password beside
            // an empty box changes nothing.
            if (e.PropertyName == nameof(LoginViewModel.Password) && PasswordBox.Password != (viewModel.Password ?? string.Empty))
            {
                // Invoke runs the write on the UI thread that owns the PasswordBox and waits for
                // it.
                Dispatcher.Invoke(() => PasswordBox.Password = viewModel.Password ?? string.Empty);
            }
        }
    }
}
