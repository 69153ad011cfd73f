/*
 * Creates link detail view models for revocable links belonging to a descriptor. Both
 * GetLinkDetail overloads build a PitchRevocableLink through the virtual GetRevocableLink. Each
 * then passes that link, together with the injected clipboard, dialog displayer, link service,
 * navigator and logger, into a new PitchLinkDetailsViewModel. The localization service is not
 * injected; it is fetched from the Caliburn.Micro IoC container on every call. One overload reads
 * its values from a RevocableLinkInfo, and the other takes the same values as separate arguments.
 */
using System;
using Caliburn.Micro;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces.Pitch;
using JalleRio.Windows.Common.Services.Models;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.ViewModels;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Pitch.Models;
using Lorvino.Pitch.Models.Dialog;

namespace Lorvino.Pitch.Utils
{
    public class PitchLinkDetailsViewModelFactory : IPitchLinkDetailsViewModelFactory
    {
        private readonly IClipboard clipboard;
        private readonly IPitchLinkService linkService;
        private readonly IUriNavigator uriNavigator;
        private readonly IStructuredLogging structuredLogging;
        private readonly IPitchDialogDisplayer dialogDisplayer;

        public PitchLinkDetailsViewModelFactory(IClipboard clipboard, 
            IPitchDialogDisplayer dialogDisplayer,
            IPitchLinkService linkService, 
            IUriNavigator uriNavigator, 
            IStructuredLogging structuredLogging)
        {
            this.clipboard = clipboard;
            this.dialogDisplayer = dialogDisplayer;
            this.linkService = linkService;
            this.uriNavigator = uriNavigator;
            this.structuredLogging = structuredLogging;
        }

        public IPitchLinkDetailsViewModel GetLinkDetail(LorvinoDescriptor lorvinoDescriptor, RevocableLinkInfo revocableLink, bool showInEditorWindow)
        {
            // CreatedAt arrives as a string. DateTime.Parse uses the current culture and throws on
            // a null or unparsable value, so a bad timestamp fails the whole call. The parsed
            // value goes into generatedAtUtc without any time zone conversion.
            var pitchRevocableLink = GetRevocableLink(
                revocableLink.Name,
                revocableLink.VisibleOnAnalytics,
                revocableLink.ViewerIdentificationRequired,
                DateTime.Parse(revocableLink.CreatedAt),
                revocableLink.LinkId,
                lorvinoDescriptor);

            return new PitchLinkDetailsViewModel(
                clipboard,
                dialogDisplayer,
                linkService,
                uriNavigator,
                IoC.Get<I18n>(),
                structuredLogging,
                pitchRevocableLink,
                lorvinoDescriptor,
                showInEditorWindow
            );
        }

        /// <summary>
        /// Overload for callers that already hold the link's fields. The time is used exactly as
        /// given, with no parsing.
        /// </summary>
        public IPitchLinkDetailsViewModel GetLinkDetail(
            LorvinoDescriptor lorvinoDescriptor, 
            string name, 
            bool visibleOnAnalytics, 
            bool viewerIdentificationRequired, 
            DateTime generatedAtUtc, 
            string linkId, 
            bool showInEditorWindow)
        {
            var pitchRevocableLink = GetRevocableLink(name, visibleOnAnalytics, viewerIdentificationRequired, generatedAtUtc, linkId, lorvinoDescriptor);

            return new PitchLinkDetailsViewModel(
                clipboard,
                dialogDisplayer,
                linkService,
                uriNavigator,
                IoC.Get<I18n>(),
                structuredLogging,
                pitchRevocableLink,
                lorvinoDescriptor,
                showInEditorWindow
            );
        }

        /// <summary>
        /// Virtual so a subclass can supply a different PitchRevocableLink. Both GetLinkDetail
        /// overloads go through this method.
        /// </summary>
        public virtual PitchRevocableLink GetRevocableLink(string name, bool visibleOnAnalytics, bool viewerIdentificationRequired, DateTime generatedAtUtc, string linkId, LorvinoDescriptor lorvinoDescriptor)
        {
            return new PitchRevocableLink(
                name,
                visibleOnAnalytics,
                viewerIdentificationRequired,
                generatedAtUtc,
                linkId,
                lorvinoDescriptor
            );
        }
    }
}
