// Stand-in for MahApps.Metro's TransitioningContentControl (not served here): shows its content without a transition.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class TransitioningContentControl : ContentControl
    {
    }
}
