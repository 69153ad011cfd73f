using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for LorvinoDetailsToolbarView.xaml
    /// </summary>
    public partial class LorvinoDetailsToolbar : UserControl
    {
        /// <summary>
        /// Only InitializeComponent runs here.
        /// </summary>
        public LorvinoDetailsToolbar()
        {
            InitializeComponent();
        }
    }
}
