/*
 * Builds a message box view entirely in code, with no XAML: a title and a message bound through
 * the data context, above a row of two button panels. When the data context changes, it detaches
 * from the old view model's button collection, attaches to the new one and rebuilds all buttons.
 * It rebuilds them again on every change to that collection, so the row always mirrors the current
 * view model's list.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JalleRio.Windows.Core.ViewModels.Dialogs;
using CoreMessageBoxButton = JalleRio.Windows.Core.ViewModels.MessageBoxButton;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The view of <see cref="MessageBoxViewModel"/>: title, message and one button per
    /// button of the view model (cancel buttons on the left). A button press, Enter and Escape
    /// go to the view model.
    /// </summary>
    public class MessageBoxView : UserControl
    {
        /// <summary>
        /// Buttons flagged DockLeft go into the left panel and all others into the right one, in
        /// collection order.
        /// </summary>
        private readonly StackPanel leftButtons = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel rightButtons = new StackPanel { Orientation = Orientation.Horizontal };
        /// <summary>
        /// The view model whose Buttons collection is subscribed; it is kept so the handler can be
        /// removed when the data context changes.
        /// </summary>
        private MessageBoxViewModel viewModel;

        public MessageBoxView()
        {
            MinWidth = 360;
            MaxWidth = 520;
            Padding = new Thickness(24);

            var title = new TextBlock { FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            // The paths are resolved against the DataContext, so the text follows whichever view
            // model is attached.
            title.SetBinding(TextBlock.TextProperty, new Binding("Title.Value"));
            var message = new TextBlock { FontSize = 13, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) };
            message.SetBinding(TextBlock.TextProperty, new Binding("Message.Value"));

            // With LastChildFill off, both panels keep their own width and stay at opposite ends
            // of the row.
            var buttons = new DockPanel { LastChildFill = false };
            DockPanel.SetDock(leftButtons, Dock.Left);
            DockPanel.SetDock(rightButtons, Dock.Right);
            buttons.Children.Add(leftButtons);
            buttons.Children.Add(rightButtons);

            var panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(message);
            panel.Children.Add(buttons);
            Content = panel;

            KeyDown += OnKeyDown;
            // This is the only place a view model is attached. A data context that is not a
            // MessageBoxViewModel detaches the old one and leaves an empty button row.
            DataContextChanged += (sender, e) => Attach(e.NewValue as MessageBoxViewModel);
        }

        private void Attach(MessageBoxViewModel newViewModel)
        {
            if (viewModel != null)
            {
                // Unsubscribing first stops a replaced view model from still rebuilding this
                // view's buttons.
                viewModel.Buttons.CollectionChanged -= OnButtonsChanged;
            }

            viewModel = newViewModel;
            if (viewModel != null)
            {
                viewModel.Buttons.CollectionChanged += OnButtonsChanged;
            }

            CreateButtons();
        }

        private void OnButtonsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateButtons();
        }

        private void CreateButtons()
        {
            // Rebuilds from scratch rather than applying the change arguments, so an add, remove,
            // move or reset all give the same result.
            leftButtons.Children.Clear();
            rightButtons.Children.Clear();
            if (viewModel == null)
            {
                return;
            }

            foreach (var button in viewModel.Buttons)
            {
                // The button text is read once here and shows again only after a rebuild.
                var control = new Button
                {
                    Content = button.Text?.Value,
                    IsDefault = button.IsDefault,
                    IsCancel = button.IsCancel,
                    MinWidth = 96,
                    Margin = new Thickness(8, 0, 0, 0),
                    Padding = new Thickness(12, 4, 12, 4)
                };
                if (!string.IsNullOrEmpty(button.CustomAutomationId))
                {
                    System.Windows.Automation.AutomationProperties.SetAutomationId(control, button.CustomAutomationId);
                }

                var pressed = button;
                // The handler captures this button, so a click reports exactly which one was
                // pressed.
                control.Click += (sender, e) => Press(pressed);
                (button.DockLeft ? leftButtons : rightButtons).Children.Add(control);
            }
        }

        private void Press(CoreMessageBoxButton button)
        {
            // A click that arrives after the view model has been detached does nothing.
            viewModel?.Press(button);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            // Enter and Escape go to the view model whichever control has focus; marking the event
            // handled stops further routing of the key.
            if (e.Key == Key.Enter)
            {
                viewModel.Accept();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                viewModel.CloseUsingTheKeyboard();
                e.Handled = true;
            }
        }
    }
}
