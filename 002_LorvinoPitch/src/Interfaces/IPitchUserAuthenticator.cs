/*
 * Extends the common authenticator with trial checks and disposal, plus a cancellable refresh of
 * the stored auth token and user account.
 */
using JalleRio.Windows.Common.Core.Interfaces;
using JalleRio.Windows.Core.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces
{
    public interface IPitchUserAuthenticator : IUserAuthenticator, IDisposable, IPitchTrialTest
    {
        Task<RefreshStoredAuthAndAccountResult> RefreshStoredAuthTokenAndUserAccountAsync(CancellationToken cancellationToken);
    }
}
