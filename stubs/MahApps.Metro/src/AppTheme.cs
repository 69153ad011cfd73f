// Stand-in for MahApps.Metro's AppTheme (not served here): a named resource dictionary of base colours.
using System;
using System.Windows;

namespace MahApps.Metro
{
    public class AppTheme
    {
        public AppTheme(string name, ResourceDictionary resources)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Resources = resources ?? throw new ArgumentNullException(nameof(resources));
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }
}
