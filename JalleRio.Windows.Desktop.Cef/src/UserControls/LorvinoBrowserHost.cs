/*
 * Keeps a hosted browser control in step with the bindable address. Assigning a browser gives it
 * the current address as its start page. A later address change either replaces that start page,
 * while the native browser is not yet created, or loads the new address in the running browser's
 * main frame. Null or empty addresses are ignored in both paths.
 */
using System.Windows;
using System.Windows.Forms.Integration;
using JalleRio.Windows.Desktop.Utils.CEF;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// Hosts a browser control in a WPF view; BrowserUrl (bindable) is the address it shows.
    /// </summary>
    public class LorvinoBrowserHost : WindowsFormsHost
    {
        public static readonly DependencyProperty BrowserUrlProperty = DependencyProperty.Register(
            nameof(BrowserUrl), typeof(string), typeof(LorvinoBrowserHost), new PropertyMetadata(null, OnBrowserUrlChanged));

        public string BrowserUrl
        {
            get => (string) GetValue(BrowserUrlProperty);
            set => SetValue(BrowserUrlProperty, value);
        }

        /// <summary>
        /// The hosted browser; a new one starts at BrowserUrl when it is set.
        /// </summary>
        public LorvinoCefWebBrowser LorvinoCefBrowser
        {
            get => Child as LorvinoCefWebBrowser;
            set
            {
                if (value != null && !string.IsNullOrEmpty(BrowserUrl))
                {
                    value.StartUrl = BrowserUrl;
                }

                Child = value;
            }
        }

        private static void OnBrowserUrlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var browser = ((LorvinoBrowserHost) dependencyObject).LorvinoCefBrowser;
            var url = e.NewValue as string;
            if (browser == null || string.IsNullOrEmpty(url))
            {
                return;
            }

            // Before the native browser exists there is no frame to navigate, so only the start
            // address can be changed.
            if (browser.Browser == null)
            {
                browser.StartUrl = url;
            }
            else
            {
                browser.Browser.GetMainFrame().LoadUrl(url);
            }
        }
    }
}
