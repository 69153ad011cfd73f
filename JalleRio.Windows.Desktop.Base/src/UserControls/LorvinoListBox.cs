using System.Windows;
using System.Windows.Controls;
using JalleRio.Windows.Desktop.Utils.UI;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// The list of presentation cards: the cards wrap into rows and scroll vertically, each in a
    /// <see cref="CustomLorvinoCard"/> container.
    /// </summary>
    public class LorvinoListBox : ListBox
    {
        private static readonly ItemsPanelTemplate WrapPanelTemplate =
            new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));

        public LorvinoListBox()
        {
            ItemsPanel = WrapPanelTemplate;
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CustomLorvinoCard();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CustomLorvinoCard;
        }
    }
}
