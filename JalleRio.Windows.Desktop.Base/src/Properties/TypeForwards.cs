using System.Runtime.CompilerServices;
using JalleRio.Windows.Desktop.UserControls;

// Some views name LorvinoBrowserHost (JalleRio.Windows.Desktop.Cef) with this assembly's name in
// their XAML namespace; the forward lets the XAML compiler find it here.
[assembly: TypeForwardedTo(typeof(LorvinoBrowserHost))]
