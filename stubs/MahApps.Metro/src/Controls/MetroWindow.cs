// Stand-in for MahApps.Metro's MetroWindow (not served here): a plain WPF window without the Metro chrome.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
