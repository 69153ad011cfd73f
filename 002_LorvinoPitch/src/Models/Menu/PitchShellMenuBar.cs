/*
 * Menu bar holding only the file menu passed in at construction; Menus exposes that collection
 * read-only to views.
 */
using System.Collections.ObjectModel;
using Lorvino.Pitch.Interfaces.Menu;
using JalleRio.Windows.Core.ViewModels;

namespace Lorvino.Pitch.Models.Menu
{
    public class PitchShellMenuBar : ViewModelBase, IPitchShellMenuBar
    {
        private ObservableCollection<IPitchMenu> menus = new ObservableCollection<IPitchMenu>();

        public PitchShellMenuBar(IPitchFileMenu fileMenu)
        {
            menus.Add(fileMenu);
        }

        public ReadOnlyObservableCollection<IPitchMenu> Menus => new ReadOnlyObservableCollection<IPitchMenu>(menus);
    }
}
