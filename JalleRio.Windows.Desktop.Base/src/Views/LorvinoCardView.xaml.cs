using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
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

        /// <summary>
        /// The copy goes first in the list and is uploaded by the next sync.
        /// </summary>
        private void MakeACopy_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LorvinoCardViewModel viewModel && viewModel.CanMakeACopy)
            {
                IoC.Get<ILorvinoCopier>().MakeACopyAsync(viewModel.LorvinoDescriptor).Forget();
            }
        }

        /// <summary>
        /// Deletes the presentation here and, for a synced one, online.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is LorvinoCardViewModel viewModel)
            {
                IoC.Get<ILorvinoRemover>().DeleteLorvinoAsync(viewModel).Forget();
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
