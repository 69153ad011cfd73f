/*
 * Gives derived editor service providers a shared descriptor and view model, dispatch to the UI
 * thread, and a file-dialog round trip. ShowFileDialogAsync publishes a request on
 * FileDialogRequested. The subscribing host shows the dialog and reports the selection back on
 * that request's own stream.
 */
using System;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.Lorvino;
using Lorvino.Pitch.Utils.Interfaces;


namespace Lorvino.Pitch.Utils.Cef.ServiceProviders
{
    public abstract class EditorServiceProviderBase : IEditorServiceProviderBase
    {
        private readonly Subject<FileDialogInformation> fileDialogRequester;

        /// <summary>
        /// An already-completed task that providers return when their methods finish synchronously.
        /// </summary>
        protected static readonly Task DummyTask = Task.Delay(0);

        public EditorServiceProviderBase()
        {
            fileDialogRequester = new Subject<FileDialogInformation>();
        }

        public virtual IPitchEditorViewModel EditorViewModel { get; set; }

        public IObservable<FileDialogInformation> FileDialogRequested => fileDialogRequester;

        public virtual LorvinoDescriptor LorvinoDescriptor { get; set; }

        public virtual void ExecuteOnUIThreadAsync(Action action)
        {
            // Queues the action on the UI thread and returns without waiting for it to run.
            Execute.BeginOnUIThread(action);
        }

        public virtual async Task<string> ShowFileDialogAsync(string filter)
        {
            var fileDialog = new FileDialogInformation() { Filter = filter };

            //This asks the Host to display a File dialog
            fileDialogRequester.OnNext(fileDialog);

            //Awaits the selection
            string[] result = await fileDialog.SelectedFilesStream.ToTask();

            // Only a single selection gives a path; no result, an empty array or several files all
            // give null.
            if (result != null && result.Length == 1)
            {
                return result[0];
            }

            return null;
        }
    }
}
