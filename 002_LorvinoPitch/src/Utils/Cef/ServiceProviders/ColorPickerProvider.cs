/*
 * Opens the native color picker for the editor window and converts colors between six-digit hex
 * strings and System.Drawing.Color in both directions.
 */
#region

using System;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Generated;

#endregion

namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class ColorPickerProvider : EditorServiceProviderBase, IColorPickerProvider
    {
        private readonly IPitchViewManager viewManager;

        public ColorPickerProvider(IPitchViewManager viewManager)
        {
            this.viewManager = viewManager;
        }

        public Task<string> LaunchColorPickerDialog(string rgbColorInital)
        {
            // The initial hex becomes a Color, which is Empty if the hex is invalid, and the
            // chosen Color comes back as uppercase hex without a hash.
            return viewManager.ShowColorPickerDialog(
                    EditorViewModel.WindowId,
                    rgbColorInital.ToColor())
                .ToHexWithoutHash()
                .ToTaskResult();
        }
    }

    public static class ColorConverterExtensions
    {
        public static Color ToColor(this string colorHex)
        {
            if (string.IsNullOrWhiteSpace(colorHex))
                return Color.Empty;

            // Strips any leading hashes; for example, #1A2B3C gives 1A2B3C, which is parsed as
            // r=26, g=43, b=60.
            var alphaLess = colorHex.TrimStart('#');

            // Only six digits are accepted, so eight-digit values with alpha and three-digit
            // shorthand return Color.Empty.
            if (alphaLess.Length != 6)
                return Color.Empty;

            byte r, g, b;

            if (Byte.TryParse(alphaLess.Substring(0, 2), NumberStyles.HexNumber, null, out r) &&
                Byte.TryParse(alphaLess.Substring(2, 2), NumberStyles.HexNumber, null, out g) &&
                Byte.TryParse(alphaLess.Substring(4, 2), NumberStyles.HexNumber, null, out b))
                return Color.FromArgb(r, g, b);

            return Color.Empty;
        }

        public static string ToHexWithoutHash(this Color color)
        {
            // Alpha is dropped, and Color.Empty renders as 000000.
            return $"{color.R:X2}"
                   + $"{color.G:X2}"
                   + $"{color.B:X2}";
        }
    }
}
