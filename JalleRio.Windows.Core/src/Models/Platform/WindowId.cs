using System;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Models.Platform
{
    /// <summary>
    /// Names a window of the program: the application's main window, or a window of one
    /// presentation (its editor, its PDF export, its presenter view). Equal ids name the same
    /// window.
    /// </summary>
    public sealed class WindowId : IEquatable<WindowId>
    {
        private const string MainWindowValue = "MainWindow";

        /// <summary>
        /// The application's main (home) window.
        /// </summary>
        public static readonly WindowId MainWindow = new WindowId(null, LorvinoWindowType.MainWindow);

        public WindowId(Lid lid, LorvinoWindowType windowType)
        {
            Lid = lid;
            Value = lid == null ? MainWindowValue : lid.Value + "/" + windowType;
        }

        /// <summary>
        /// The presentation the window belongs to; null for the application's main window.
        /// </summary>
        public Lid Lid { get; }

        /// <summary>
        /// The id as text, e.g. "MainWindow" or "&lt;lid&gt;/PdfExport".
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// The editor window of a presentation.
        /// </summary>
        public static WindowId CreateLorvinoWindowId(Lid lid)
        {
            return new WindowId(lid, LorvinoWindowType.MainWindow);
        }

        public static WindowId CreatePdfExportWindowId(Lid lid)
        {
            return new WindowId(lid, LorvinoWindowType.PdfExport);
        }

        public static WindowId CreatePresenterViewWindowId(Lid lid)
        {
            return new WindowId(lid, LorvinoWindowType.PresenterView);
        }

        public static bool operator ==(WindowId a, WindowId b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(WindowId a, WindowId b)
        {
            return !(a == b);
        }

        public bool Equals(WindowId other)
        {
            return !ReferenceEquals(other, null) && string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WindowId);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
