using System.Collections.Generic;
using System.ComponentModel;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The dialogs currently open, the last one on top.
    /// </summary>
    public interface IDialogStackViewModel : INotifyPropertyChanged
    {
        IReadOnlyList<object> Dialogs { get; }

        bool IsAnyDialogVisible { get; }

        void Push(object dialog);

        void Remove(object dialog);

        bool IsDialogVisible<TDialog>();

        /// <summary>
        /// Closes the top dialog when it is a <typeparamref name="TDialog"/>; does nothing otherwise.
        /// </summary>
        void CloseIfTopMostDialog<TDialog>();
    }
}
