using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    public partial class LorvinoDetailsView : UserControl
    {
        public LorvinoDetailsView()
        {
            InitializeComponent();
        }
    }
}
