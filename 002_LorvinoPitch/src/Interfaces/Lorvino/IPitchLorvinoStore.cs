/*
 * Extends the lorvino store with a coedit session state paired with each lorvino. That state can
 * be read, saved, reset or have its hash updated by Lid. Descriptors can be added or saved with a
 * default state, or saved together with an explicit one.
 */
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.Lorvino
{
    public interface IPitchLorvinoStore : ILorvinoStore
    {
        Task<bool> AddLorvinoDescriptorWithDefaultCoeditSessionStateAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<bool> SaveLorvinoCoeditSessionStateAsync(Lid lid, PitchLorvinoCoeditSessionState coeditSessionState);

        /// <summary>
        /// Unlike the bool-returning saves, this one reports which step failed through
        /// PitchSaveLorvinoDataResult, which covers XML save, upload, descriptor and coedit state
        /// failures.
        /// </summary>
        Task<PitchSaveLorvinoDataResult> SaveLorvinoDescriptorAndCoeditSessionStateAsync(LorvinoDescriptor lorvinoDescriptor, PitchLorvinoCoeditSessionState coeditSessionState);

        Task<bool> SaveLorvinoDescriptorWithDefaultCoeditSessionStateAsync(LorvinoDescriptor lorvinoDescriptor);

        Task<PitchLorvinoCoeditSessionState> GetLorvinoCoeditSessionStateAsync(Lid lid);

        Task UpdateHashInLorvinoCoeditSessionStateAsync(Lid lid, string hash);

        Task<bool> ResetLorvinoCoeditSessionStateAsync(Lid lid);
    }
}
