using System.Windows.Controls;
using System.Windows.Navigation;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Views
{
    public partial class OnboardingLorvinoCardView : UserControl
    {
        public OnboardingLorvinoCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the course in the browser and tells the card which link was followed.
        /// </summary>
        private void CourseLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            IoC.Get<IUriNavigator>().TryNavigateToWorkshopAndTraining();
            (DataContext as ILinkRequestFunctionality)?.LinkRequested(e.Uri.OriginalString);
        }
    }
}
