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

        private void SetMouseOver(bool isMouseOver)
        {
            if (DataContext is LorvinoCardViewModel viewModel)
            {
                viewModel.IsMouseOver = isMouseOver;
            }
        }
    }
}
