/*
 * Exposes a menu's items as a read-only view. Each read of Items wraps NativeMenuItems anew, so a
 * subclass must assign that collection first.
 */
using JalleRio.Windows.Core.ViewModels;

using System.Collections.ObjectModel;

namespace Lorvino.Pitch.Models
{
    public class BindableDropDownMenu<TDropDownItem> : BindableDropDownMenuBase
    {
        protected ObservableCollection<TDropDownItem> NativeMenuItems { get; set; }
        public ReadOnlyObservableCollection<TDropDownItem> Items => new ReadOnlyObservableCollection<TDropDownItem>(NativeMenuItems);
    }
}
