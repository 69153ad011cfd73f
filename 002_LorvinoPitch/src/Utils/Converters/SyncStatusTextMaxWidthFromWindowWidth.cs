/*
 * Turns a window width into the maximum width for the sync status text; the binding is one-way
 * because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lorvino.Pitch.Utils.Converters
{
    public class SyncStatusTextMaxWidthFromWindowWidth : IValueConverter
    {
        private double controlsFromTheRight = 270;
        private double halfOfTheNewLorvinoButtonInWithTheLongestText = 110;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Half the width minus 270 and 110, so 1000 gives 500 − 270 − 110 = 120, and widths
            // under 760 give a negative result. The value must be a boxed double or the cast
            // throws.
            return (double)value / 2 - controlsFromTheRight - halfOfTheNewLorvinoButtonInWithTheLongestText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
