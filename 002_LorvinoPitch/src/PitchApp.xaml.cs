/*
 * WPF application object that fixes the title, settings store and icon, reports updates as always
 * enabled, and carries start-up values that Program sets from the command line before Run.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using MahApps.Metro;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Pitch
{
    public partial class PitchApp : LorvinoApplicationBase, IPitchApplication
    {
        public const string PitchAppTitle = "JalleRio";

        public override string Title => PitchAppTitle;

        protected override System.Configuration.ApplicationSettingsBase Settings =>
            Lorvino.Pitch.Properties.Settings.Default;

        public override ImageSource AppIcon { get; } = null;

        public string InitialSchemeUrl { get; set; }
        public string[] AdditionalEditorFeatureList { get; set; }
        public bool IsUpdateEnabled => true;

        public PitchApp()
        {
            // AppIcon is get-only, so it can only be replaced here in the constructor; the icon
            // comes from the embedded pack resource.
            var appIconUri = new Uri("pack://application:,,,/Assets/LorvinoApp.ico", UriKind.RelativeOrAbsolute);
            AppIcon = BitmapFrame.Create(appIconUri);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The accent has to be registered under this name before GetAccent can find it in the
            // next call.
            ThemeManager.AddAccent("LorvinoAccent",
                new Uri("pack://application:,,,/Assets/Styles/PitchAccentStyle.xaml"));
            ThemeManager.ChangeAppStyle(Application.Current,
                ThemeManager.GetAccent("LorvinoAccent"),
                ThemeManager.GetAppTheme("BaseLight"));

            base.OnStartup(e);
        }
    }
}
