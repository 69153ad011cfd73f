using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A view model that shows one presentation.
    /// </summary>
    public interface ILorvinoDescriptorContainer
    {
        LorvinoDescriptor LorvinoDescriptor { get; set; }
    }
}
