/*
 * Handles co-editing events from the editor. A closed connection turns co-editing off on the
 * current descriptor. A make-a-copy request is passed to the conflict resolver together with the
 * descriptor and the editor view model that the base class holds.
 */
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Utils.Cef.Generated;
using Lorvino.Pitch.Utils.Interfaces;


namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public class CoeditEventHandlerProvider : EditorServiceProviderBase, ICoeditEventHandlerProvider
    {
        private readonly IPitchConflictResolver conflictResolver;

        public CoeditEventHandlerProvider(IPitchConflictResolver conflictResolver)
        {
            this.conflictResolver = conflictResolver;
        }

        public Task ConnectionClosed()
        {
            LorvinoDescriptor.LorvinoState.IsCoeditEnabled = false;
            return DummyTask;
        }

        public async Task ShowMakeACopyDialog(string originalLorvinoId, string lorvinoXml, LocallyStoredSessionState sessionState)
        {
            // The session state must be the Pitch subtype; any other LocallyStoredSessionState
            // makes this cast throw.
            await this.conflictResolver.ForceResolveConflictInEditorWithoutSyncAsync(LorvinoDescriptor, lorvinoXml, (Models.PitchLorvinoCoeditSessionState)sessionState, EditorViewModel);
        }
    }
}
