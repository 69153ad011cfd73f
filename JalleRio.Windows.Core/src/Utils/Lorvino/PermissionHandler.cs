/*
 * Decides whether a feature may be used on a presentation by applying that feature's rule to its
 * descriptor. The rules are built on first use from the virtual factory, so an override runs after
 * construction has finished and can rely on the derived class's fields.
 */
using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// One permission rule per feature; a product changes the rules by overriding
    /// <see cref="CreatePermissionCheckerDictionary"/>.
    /// </summary>
    public class PermissionHandler : IPermissionHandler
    {
        private readonly Lazy<Dictionary<LorvinoFeatureName, Func<LorvinoDescriptor, bool>>> permissionCheckers;

        public PermissionHandler()
        {
            // The default Lazy mode builds the dictionary once, even if the first checks come from
            // several threads.
            permissionCheckers = new Lazy<Dictionary<LorvinoFeatureName, Func<LorvinoDescriptor, bool>>>(CreatePermissionCheckerDictionary);
        }

        public bool IsFeatureAllowed(LorvinoFeatureName featureName, LorvinoDescriptor lorvinoDescriptor)
        {
            // A null descriptor is refused, and so is a feature that has no rule. With the default
            // rules, for example, any feature other than Copy and Move returns false.
            return lorvinoDescriptor != null
                   && permissionCheckers.Value.TryGetValue(featureName, out var isAllowed)
                   && isAllowed(lorvinoDescriptor);
        }

        /// <summary>
        /// By default only editors may copy or move a presentation.
        /// </summary>
        protected virtual Dictionary<LorvinoFeatureName, Func<LorvinoDescriptor, bool>> CreatePermissionCheckerDictionary()
        {
            return new Dictionary<LorvinoFeatureName, Func<LorvinoDescriptor, bool>>
            {
                [LorvinoFeatureName.Copy] = lorvinoDescriptor => lorvinoDescriptor.CanEdit,
                [LorvinoFeatureName.Move] = lorvinoDescriptor => lorvinoDescriptor.CanEdit
            };
        }
    }
}
