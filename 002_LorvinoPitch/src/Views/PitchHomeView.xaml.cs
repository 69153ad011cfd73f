using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.Behaviors;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchHomeView.xaml
    /// </summary>
    public partial class PitchHomeView : HomeView
    {
        private IHomeViewModel homeViewModel;

        private Storyboard storyboard;

        public PitchHomeView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // Any DataContext that is not an IHomeViewModel leaves the sidebar untouched and
                // subscribes to nothing.
                homeViewModel = DataContext as IHomeViewModel;
                if (homeViewModel == null)
                {
                    return;
                }

                // A sidebar already open when the view model arrives is sized at once, so the view
                // does not open with a width animation.
                if (homeViewModel.IsSidebarOpen)
                {
                    OpenSidebarWithoutAnimation();
                }
                homeViewModel.IsSidebarOpenObservable.Subscribe(isSidebarOpen =>
                {
                    if (isSidebarOpen)
                    {
                        OpenSidebarWithAnimation();
                    }
                    else
                    {
                        CloseSidebarWithAnimation();
                    }
                });
            };
        }

        private void CloseSidebarWithAnimation()
        {
            // Animating from the current ActualWidth lets a close that interrupts an open start
            // from wherever the sidebar has got to.
            AnimateSidebar(SidebarContent.ActualWidth, SidebarClosedWidth);
        }

        private void OpenSidebarWithAnimation()
        {
            // Measuring with infinite space gives the width the content wants on its own, not the
            // width the Grid column currently allows.
            SidebarInsideContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            AnimateSidebar(SidebarContent.ActualWidth, SidebarInsideContent.DesiredSize.Width);
        }

        private void OpenSidebarWithoutAnimation()
        {
            SidebarInsideContent.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            SidebarContent.Width = SidebarInsideContent.DesiredSize.Width;
        }

        private void AnimateSidebar(double from, double to)
        {
            // Stopping the running storyboard first keeps two animations from driving Width
            // together when the sidebar is toggled quickly.
            if (storyboard != null)
            {
                storyboard.Stop();
            }

            // The sidebar always takes 0.4 seconds, decelerating towards the target width.
            var animation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromSeconds(0.4)),
                EasingFunction = new CircleEase() { EasingMode = EasingMode.EaseOut }
            };

            Storyboard.SetTarget(animation, SidebarContent);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.WidthProperty));

            storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Begin();
        }
    }
}
