// Stand-in for MahApps.Metro's Accent (not served here): a named resource dictionary of accent brushes.
using System;
using System.Windows;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, Uri resourceAddress)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Resources = new ResourceDictionary { Source = resourceAddress };
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }
}
