using System.Windows.Controls;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for LorvinoDetailsAnalytics.xaml
    /// </summary>
    public partial class LorvinoDetailsAnalytics : UserControl
    {
        /// <summary>
        /// Only InitializeComponent runs here.
        /// </summary>
        public LorvinoDetailsAnalytics()
        {
            InitializeComponent();
        }
    }
}
