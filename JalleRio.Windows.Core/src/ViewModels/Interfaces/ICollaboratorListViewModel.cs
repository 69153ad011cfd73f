using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The collaborators of one presentation, as shown in the share dialog.
    /// </summary>
    public interface ICollaboratorListViewModel : IDisposable
    {
        /// <summary>
        /// Emits when the server no longer lists the signed-in user among the collaborators.
        /// </summary>
        IObservable<Unit> CurrentUserRemovedFromLorvino { get; }

        /// <summary>
        /// Loads the collaborators of the presentation; false when the list could not be loaded.
        /// </summary>
        Task<bool> InitializeCollaboratorList(LorvinoDescriptor lorvinoDescriptor, bool isEditorOpen);

        /// <summary>
        /// Sets the flag behind <paramref name="messageVisibleProperty"/> and clears it again at the
        /// first value of <paramref name="userInput"/> or after <paramref name="seconds"/> seconds.
        /// </summary>
        void ShowMessageUntilUserInputOrTimeSpan(IObservable<Unit> userInput, Expression<Func<bool>> messageVisibleProperty, int seconds);
    }
}
