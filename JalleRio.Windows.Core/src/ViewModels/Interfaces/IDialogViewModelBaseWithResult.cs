using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A dialog that ends with a result of type <typeparamref name="TResult"/>.
    /// </summary>
    public interface IDialogViewModelBaseWithResult<TResult> : IDisposable
    {
        /// <summary>
        /// The window the dialog is shown over.
        /// </summary>
        WindowId ParentWindowId { get; }

        bool IsClosed { get; }

        /// <summary>
        /// The result once the dialog is closed; default before.
        /// </summary>
        TResult Result { get; }

        /// <summary>
        /// Completes with the result when the dialog closes.
        /// </summary>
        Task<TResult> WaitForResultAsync();

        /// <summary>
        /// Closes the dialog as the window's close button does.
        /// </summary>
        void Close();
    }
}
