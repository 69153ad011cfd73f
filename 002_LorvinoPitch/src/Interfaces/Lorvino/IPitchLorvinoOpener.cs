/*
 * Opens lorvinos from card view models as new, in preview, presenting with notes, or live, and
 * logs presenter-view selection from the context menu. It also carries logging functionality.
 */
using Lorvino.Pitch.Models.Enums;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using System.Threading.Tasks;

namespace Lorvino.Pitch.Interfaces.Lorvino
{
    public interface IPitchLorvinoOpener : ILorvinoOpener, ILoggingFunctionality
    {
        void OpenNewLorvino(ILorvinoCardViewModel lorvinoCard);

        void OpenLorvinoInPreviewMode(ILorvinoCardViewModel lorvinoCardViewModel);

        void LogPresenterViewSelectedFromContextMenu(LorvinoDescriptor lorvinoDescriptor);

        void PresentLorvinoWithNotes(ILorvinoCardViewModel lorvinoCardViewModel);

        /// <summary>
        /// The only asynchronous member here; it takes an UpsellDialogSource, the same type that
        /// the upsell dialog creator accepts.
        /// </summary>
        Task StartLiveLorvinoAsync(ILorvinoCardViewModel lorvinoCardViewModel, UpsellDialogSource dialogSource);
    }
}
