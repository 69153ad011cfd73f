using System;
using System.Reactive;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// A new presentation's creation is finished once its editor no longer shows the template
    /// chooser (a template was picked and the presentation saved).
    /// </summary>
    public class LorvinoCreationFinishedStream : ILorvinoCreationFinishedStream
    {
        /// <summary>
        /// Emits once and completes; at once on subscription when the chooser is already hidden.
        /// </summary>
        public IObservable<Unit> GetCreationFinishedStream(LorvinoDescriptor lorvinoDescriptor)
        {
            var chooserHidden = lorvinoDescriptor
                .OnPropertyChanges(descriptor => descriptor.IsTemplateChooserVisible)
                .Where(visible => !visible)
                .Select(_ => Unit.Default);
            var alreadyHidden = Observable.Defer(() => lorvinoDescriptor.IsTemplateChooserVisible
                ? Observable.Empty<Unit>()
                : Observable.Return(Unit.Default));

            // The change stream is subscribed first, so a change between the two is not missed.
            return chooserHidden.Merge(alreadyHidden).Take(1);
        }
    }
}
