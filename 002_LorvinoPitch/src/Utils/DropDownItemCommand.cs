/*
 * A command tied to one menu item id. Executing it focuses the editor view model, then starts that
 * model's menu-item handler for the id. CanExecute is the inverse of IsDisabled.
 */
using System;
using Lorvino.Pitch.Interfaces;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Pitch.Utils
{
    public class DropDownItemCommand : IDropDownItemCommand
    {
        public event EventHandler CanExecuteChanged;
        protected readonly IPitchEditorViewModel editorViewModel;

        public string MenuItemId { get; set; }

        private bool isDisabled;
        public bool IsDisabled { get => isDisabled; set
                                        {
                                            // CanExecuteChanged is raised only on a real change,
                                            // so setting the same value twice notifies no one.
                                            if (isDisabled == value)
                                                return;

                                            isDisabled = value;
                                            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                                        }
                               }

        public DropDownItemCommand(string id, IPitchEditorViewModel editorViewModel)
        {
            this.MenuItemId = id;
            this.editorViewModel = editorViewModel;
        }

        public bool CanExecute(object parameter)
        {
            return !isDisabled;
        }

        /// <summary>
        /// Virtual so subclasses can replace the click behaviour. Focus is called before the
        /// handler starts.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            editorViewModel.Focus();

            // The returned task is passed to Forget rather than awaited, so Execute does not wait
            // for the handler to finish.
            editorViewModel.HandleMenuItemClickAsync(MenuItemId).Forget();
        }
    }
}
