// Stand-in for MahApps.Metro's Accent (not served here): a named resource dictionary of accent brushes.
using System;
using System.Windows;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, Uri resourceAddress)
            : this(name, new ResourceDictionary { Source = resourceAddress })
        {
        }

        public Accent(string name, ResourceDictionary resources)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Resources = resources ?? throw new ArgumentNullException(nameof(resources));
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }
}
