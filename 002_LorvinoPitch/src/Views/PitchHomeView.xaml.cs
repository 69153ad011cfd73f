/*
 * Drives the home screen's sidebar and folder renaming. Whenever the filter list's data context
 * changes, the folder list becomes a filtered view over that same list that shows only folder
 * entries. Whenever the view's own data context becomes a home view model, an already open sidebar
 * is sized at once, and the sidebar then follows the model's open/closed stream with width
 * animations. Renaming ends on Enter or on losing focus, and both paths hand the text box's text
 * to the filter list view model.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Models.Filter;
using JalleRio.Windows.Core.ViewModels.Filter;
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
        private IDisposable sidebarSubscription;

        private Storyboard storyboard;

        public PitchHomeView()
        {
            InitializeComponent();

            // The filter list is itself the list of every filter; the folder list shows its folders.
            FilterLists.DataContextChanged += (s, e) =>
            {
                // A data context that is not an IList, including null, clears the folder list's
                // source.
                folderList.ItemsSource = e.NewValue is IList filters
                    ? new ListCollectionView(filters) { Filter = filter => filter is LorvinoFilterViewModelFolder }
                    : null;
            };
            DataContextChanged += (s, e) =>
            {
                // Any DataContext that is not an IHomeViewModel leaves the sidebar untouched and
                // subscribes to nothing. The earlier view model's sidebar is no longer followed.
                sidebarSubscription?.Dispose();
                homeViewModel = DataContext as IHomeViewModel;
                if (homeViewModel == null)
                {
                    return;
                }

                // The current state is applied before subscribing and without animation, so the
                // sidebar starts at its open width.
                if (homeViewModel.IsSidebarOpen)
                {
                    OpenSidebarWithoutAnimation();
                }
                // The subscription is kept in a field so the next data context change can dispose
                // it.
                sidebarSubscription = homeViewModel.IsSidebarOpenObservable.Subscribe(isSidebarOpen =>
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

        private void FolderName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the rename box becomes visible it takes focus and selects all its text, so
            // typing replaces the old name.
            if ((bool)e.NewValue)
            {
                var textBox = (TextBox)sender;
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void FolderName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CompleteRenaming((TextBox)sender);
            }
        }

        private void FolderName_LostFocus(object sender, RoutedEventArgs e)
        {
            CompleteRenaming((TextBox)sender);
        }

        private void CompleteRenaming(TextBox textBox)
        {
            // Both Enter and LostFocus arrive here; a submission happens only while the folder is
            // in rename mode, and the returned task is passed to Forget rather than awaited.
            if (textBox.DataContext is LorvinoFilterViewModelFolder folder && folder.IsRenaming)
            {
                (FilterLists.DataContext as LorvinoFilterListViewModel)?.CompleteRenamingAsync(folder, textBox.Text).Forget();
            }
        }

        private void CloseSidebarWithAnimation()
        {
            // Closing starts from the current on-screen width, so a close during an opening
            // animation continues from wherever that animation reached.
            AnimateSidebar(SidebarContent.ActualWidth, SidebarClosedWidth);
        }

        private void OpenSidebarWithAnimation()
        {
            // Measuring with unbounded space yields the width the inner content wants, e.g.
            // content needing 240 pixels opens the sidebar to 240.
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
            // A running storyboard is stopped first so the previous animation no longer drives the
            // width.
            if (storyboard != null)
            {
                storyboard.Stop();
            }

            // 0.4 seconds with a circular ease-out: fast at first, slowing as it nears the target
            // width.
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
