// Stand-in for MahApps.Metro's ThemeManager (not served here): registers accents and themes and swaps them in the application resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro
{
    public static class ThemeManager
    {
        /// <summary>
        /// Starts empty here, so GetAccent gives null until AddAccent registers a name, while
        /// MahApps.Metro comes with built-in accents such as Blue.
        /// </summary>
        private static readonly List<Accent> accents = new List<Accent>();
        private static readonly List<AppTheme> appThemes = new List<AppTheme>
        {
            new AppTheme("BaseLight", CreateBaseTheme(Colors.White, Colors.Black)),
            new AppTheme("BaseDark", CreateBaseTheme(Color.FromRgb(0x25, 0x25, 0x25), Colors.White))
        };

        /// <summary>
        /// Registers an accent; false when one with that name exists already.
        /// </summary>
        public static bool AddAccent(string name, Uri resourceAddress)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (resourceAddress == null) throw new ArgumentNullException(nameof(resourceAddress));
            if (GetAccent(name) != null) return false;
            accents.Add(new Accent(name, resourceAddress));
            return true;
        }

        public static Accent GetAccent(string accentName)
        {
            return accents.FirstOrDefault(a => string.Equals(a.Name, accentName, StringComparison.OrdinalIgnoreCase));
        }

        public static AppTheme GetAppTheme(string appThemeName)
        {
            return appThemes.FirstOrDefault(t => string.Equals(t.Name, appThemeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces any registered accent and theme in the application's merged dictionaries with
        /// the given ones.
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            if (newAccent == null) throw new ArgumentNullException(nameof(newAccent));
            if (newTheme == null) throw new ArgumentNullException(nameof(newTheme));
            var merged = app.Resources.MergedDictionaries;
            var known = new HashSet<ResourceDictionary>(accents.Select(a => a.Resources).Concat(appThemes.Select(t => t.Resources)));
            foreach (var dictionary in merged.Where(known.Contains).ToList())
            {
                merged.Remove(dictionary);
            }
            merged.Add(newAccent.Resources);
            merged.Add(newTheme.Resources);
        }

        /// <summary>
        /// Each base theme gets only these six keys, far fewer than the BaseLight and BaseDark
        /// dictionaries MahApps.Metro loads from XAML.
        /// </summary>
        private static ResourceDictionary CreateBaseTheme(Color background, Color foreground)
        {
            return new ResourceDictionary
            {
                ["WhiteColor"] = background,
                ["BlackColor"] = foreground,
                ["WhiteBrush"] = new SolidColorBrush(background),
                ["BlackBrush"] = new SolidColorBrush(foreground),
                ["ControlBackgroundBrush"] = new SolidColorBrush(background),
                ["TextBrush"] = new SolidColorBrush(foreground)
            };
        }
    }
}
