using System;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// A presentation's card on the home screen.
    /// </summary>
    public interface ILorvinoCardViewModel : IDisposable
    {
        LorvinoDescriptor LorvinoDescriptor { get; set; }

        /// <summary>
        /// False when the current filter or search hides the card.
        /// </summary>
        bool IsVisible { get; set; }
    }
}
