using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class OnboardingLorvinoCardView : UserControl
    {
        public OnboardingLorvinoCardView()
        {
            InitializeComponent();
        }
    }
}
