using System;
using System.Reactive.Subjects;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A request, made from the editor's side, for the window to show an open-file dialog. The
    /// window shows it and hands the choice back with <see cref="SetSelectedFiles"/>.
    /// </summary>
    public class FileDialogInformation
    {
        private readonly AsyncSubject<string[]> selectedFiles = new AsyncSubject<string[]>();

        /// <summary>
        /// The dialog's file-type filter, in the "Images|*.png;*.jpg" form.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Emits the chosen paths once (null when the dialog was cancelled), then completes; a late
        /// subscriber still receives them.
        /// </summary>
        public IObservable<string[]> SelectedFilesStream => selectedFiles;

        /// <summary>
        /// Reports the user's choice; pass null when the dialog was cancelled. Only the first call
        /// counts.
        /// </summary>
        public void SetSelectedFiles(string[] files)
        {
            if (selectedFiles.IsCompleted)
            {
                return;
            }

            selectedFiles.OnNext(files);
            selectedFiles.OnCompleted();
        }
    }
}
