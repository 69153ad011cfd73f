using System.Collections.Generic;
using System.Linq;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The dialogs open at the moment, the last one shown on top. The dialog displayer pushes a
    /// dialog when it shows it and removes it when it has closed.
    /// </summary>
    public class DialogStackViewModel : ViewModelBase, IDialogStackViewModel
    {
        private readonly List<object> dialogs = new List<object>();

        public IReadOnlyList<object> Dialogs => dialogs.ToList();

        public bool IsAnyDialogVisible => dialogs.Count > 0;

        public void Push(object dialog)
        {
            dialogs.Add(dialog);
            NotifyDialogsChanged();
        }

        public void Remove(object dialog)
        {
            if (dialogs.Remove(dialog))
            {
                NotifyDialogsChanged();
            }
        }

        public bool IsDialogVisible<TDialog>()
        {
            return dialogs.OfType<TDialog>().Any();
        }

        public void CloseIfTopMostDialog<TDialog>()
        {
            if (dialogs.LastOrDefault() is TDialog && dialogs.Last() is ScreenBase dialog)
            {
                dialog.TryClose();
            }
        }

        private void NotifyDialogsChanged()
        {
            NotifyOfPropertyChange(nameof(Dialogs));
            NotifyOfPropertyChange(nameof(IsAnyDialogVisible));
        }
    }
}
