/*
 * An optional sharing feature: it shares a presentation asynchronously, or opens sharing inside
 * the editor.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface ILorvinoShareFunctionality : IFunctionality
    {
        Task ShareLorvinoAsync(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// The share section passed in is the one sharing starts on.
        /// </summary>
        void ShareLorvinoInEditor(LorvinoDescriptor lorvinoDescriptor, ShareSection initialShareSection);
    }
}
