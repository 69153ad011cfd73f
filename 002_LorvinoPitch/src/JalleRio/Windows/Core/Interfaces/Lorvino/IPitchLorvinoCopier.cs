/*
 * Copier contract that adds to ILorvinoCopier and logging one async call, which turns a
 * descriptor, a title, lorvino XML and coedit session state into a new LorvinoDescriptor.
 */
using System.Threading.Tasks;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Utils;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    public interface IPitchLorvinoCopier : ILorvinoCopier, ILoggingFunctionality
    {
        Task<LorvinoDescriptor> MakeASyncedCopyAsync(LorvinoDescriptor lorvinoDescriptor, string lorvinoTitle, string lorvinoXml, PitchLorvinoCoeditSessionState coeditSessionStateToSave);
    }
}
