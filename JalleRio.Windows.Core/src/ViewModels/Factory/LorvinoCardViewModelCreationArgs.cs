using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Factory
{
    /// <summary>
    /// What a presentation card is made from.
    /// </summary>
    public class LorvinoCardViewModelCreationArgs
    {
        public LorvinoCardViewModelCreationArgs(LorvinoDescriptor lorvinoDescriptor)
        {
            LorvinoDescriptor = lorvinoDescriptor;
        }

        public LorvinoDescriptor LorvinoDescriptor { get; }
    }
}
