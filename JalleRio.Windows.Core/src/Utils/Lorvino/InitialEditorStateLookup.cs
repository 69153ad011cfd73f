using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Picks the first display state of an opening editor from an ordered list of rules: the
    /// first rule whose condition holds gives the state; with none, the editor loads.
    /// </summary>
    public abstract class InitialEditorStateLookup : IInitialEditorStateLookup
    {
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISyncCommandManager syncCommandManager;
        private readonly Lazy<List<KeyValuePair<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>>>> rules;

        protected InitialEditorStateLookup(IConnectionHealthChecker connectionHealthChecker, ISyncCommandManager syncCommandManager)
        {
            this.connectionHealthChecker = connectionHealthChecker;
            this.syncCommandManager = syncCommandManager;
            rules = new Lazy<List<KeyValuePair<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>>>>(
                () => Initialize().ToList());
        }

        /// <summary>
        /// The rules, in the order they are tried (a dictionary filled once keeps that order).
        /// </summary>
        public abstract Dictionary<Func<OpenLorvinoArgs, bool>, Func<OpenLorvinoArgs, EditorDisplayState>> Initialize();

        /// <summary>
        /// Refreshes the connection state and the presentation's next sync action in
        /// <paramref name="args"/>, then applies the rules.
        /// </summary>
        public virtual async Task<EditorDisplayState> GetInitialEditorStateAsync(OpenLorvinoArgs args)
        {
            args.IsOnline = connectionHealthChecker.IsOnline;
            args.NextSyncAction = await syncCommandManager.DetermineSyncActionAsync(args.LorvinoDescriptor);

            foreach (var rule in rules.Value)
            {
                if (rule.Key(args))
                {
                    return rule.Value(args);
                }
            }

            return EditorDisplayState.EditorLoading;
        }
    }
}
