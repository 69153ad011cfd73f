/*
 * Settings view whose outer margin starts its content one HomeView.MenuItemHeight down from the
 * top.
 */
using System.Windows;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchSettingsView.xaml
    /// </summary>
    public partial class PitchSettingsView
    {
        public static readonly Thickness SettingsViewOuterMargin = new Thickness
        {
            Top = HomeView.MenuItemHeight
        };

        public PitchSettingsView()
        {
            InitializeComponent();
        }
    }
}
