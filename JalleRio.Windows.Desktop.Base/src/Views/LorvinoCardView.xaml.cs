/*
 * Mirrors the card's pointer hover and context menu state into its LorvinoCardViewModel, and runs
 * the context menu's Tag command when Ctrl is pressed while that menu is open. The mouse and menu
 * handlers only forward booleans, and they do nothing when the DataContext is not a
 * LorvinoCardViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class LorvinoCardView : UserControl
    {
        public LorvinoCardView()
        {
            InitializeComponent();
        }

        private void Card_MouseEnter(object sender, MouseEventArgs e)
        {
            SetMouseOver(true);
        }

        private void Card_MouseLeave(object sender, MouseEventArgs e)
        {
            SetMouseOver(false);
        }

        private void Card_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SetContextMenuVisible(true);
        }

        private void Card_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            SetContextMenuVisible(false);
        }

        private void ContextMenu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the first press of either Ctrl key counts. Held-key repeats are skipped so the
            // command runs once per press, and a Tag that is not an ICommand does nothing.
            if ((e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) && !e.IsRepeat)
            {
                (((ContextMenu)sender).Tag as ICommand)?.Execute(null);
            }
        }

        private void SetContextMenuVisible(bool isVisible)
        {
            if (DataContext is LorvinoCardViewModel viewModel)
            {
                viewModel.IsContextMenuVisible = isVisible;
            }
        }

        private void SetMouseOver(bool isMouseOver)
        {
            if (DataContext is LorvinoCardViewModel viewModel)
            {
                viewModel.IsMouseOver = isMouseOver;
            }
        }
    }
}
