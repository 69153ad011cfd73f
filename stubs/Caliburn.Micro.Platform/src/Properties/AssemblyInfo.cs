// Stand-in for the WPF platform part of Caliburn.Micro (not served here): maps the Caliburn XAML namespace onto this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://www.caliburnproject.org", "cal")]
