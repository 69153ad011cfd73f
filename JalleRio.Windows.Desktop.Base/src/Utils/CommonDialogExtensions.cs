using System;
using System.Windows;
using System.Windows.Interop;

namespace JalleRio.Windows.Desktop.Utils
{
    public static class CommonDialogExtensions
    {
        /// <summary>
        /// Shows the Windows Forms dialog (colour, file ...) modally over a WPF window; true when
        /// the user confirmed it.
        /// </summary>
        public static bool ShowDialog(this System.Windows.Forms.CommonDialog dialog, Window owner)
        {
            var handle = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle;
            var result = handle == IntPtr.Zero ? dialog.ShowDialog() : dialog.ShowDialog(new OwnerWindow(handle));
            return result == System.Windows.Forms.DialogResult.OK;
        }

        private sealed class OwnerWindow : System.Windows.Forms.IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
