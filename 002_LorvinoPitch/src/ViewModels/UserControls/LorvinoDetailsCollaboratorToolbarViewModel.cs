/*
 * Fetches the collaborator names for one descriptor from the share service and shapes them for a
 * compact toolbar: up to five names, or six when exactly six exist, a count of the rest, and a
 * tooltip that lists the hidden names. Each load moves State to Loading and then to Loaded or
 * Error. InitializeAsync sets the descriptor before loading. A connection-status subscription made
 * in the constructor reloads after an Error once the connection reports online. Dispose releases
 * the i18n instance and that subscription.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Pitch.Interfaces.ViewModels;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.ViewModels.UserControls
{
    public class LorvinoDetailsCollaboratorToolbarViewModel : ConductorItemBase, ILorvinoDetailsCollaboratorToolbarViewModel
    {
        /// <summary>
        /// One more name than this is shown when the total is exactly one over, so a "more" count
        /// of 1 never stands in for a single name.
        /// </summary>
        public const int MaxVisibleCollaboratorCount = 5;

        /// <summary>
        /// The tooltip applies the same one-over rule to the hidden names.
        /// </summary>
        public const int MaxVisibleCollaboratorCountInToolTip = 5;

        private readonly IPitchShareService pitchShareService;
        private readonly I18n i18n;

        private LorvinoDetailsCollaboratorToolbarState state;

        private IObservableCollection<string> collaborators;

        private bool isMoreCollaboratorsVisible;

        private int numberOfMoreCollaborators;

        private LorvinoDescriptor lorvinoDescriptor;

        private CompositeDisposable subscriptions;

        private string moreCollaboratorsTooltip;

        public LorvinoDetailsCollaboratorToolbarViewModel(
            IPitchShareService pitchShareService,
            IConnectionHealthChecker connectionHealthChecker,
            I18n i18n)
        {
            this.pitchShareService = pitchShareService;
            this.i18n = i18n;

            // The subscription is kept in a CompositeDisposable so that Dispose can end it.
            subscriptions = new CompositeDisposable
            {
                connectionHealthChecker.StatusChanged.Subscribe(online =>
                {
                    // A reload runs only when the connection is online, a descriptor is set and
                    // the last load failed; the task is started without being awaited here.
                    if (online && LorvinoDescriptor != null && State == LorvinoDetailsCollaboratorToolbarState.Error)
                    {
                        LoadCollaboratorListAsync().Forget();
                    }
                })
            };
        }

        public virtual LorvinoDetailsCollaboratorToolbarState State
        {
            get
            {
                return state;
            }
            set
            {
                if (state == value)
                {
                    return;
                }

                state = value;
                NotifyOfPropertyChange();
            }
        }

        public IObservableCollection<string> Collaborators
        {
            get
            {
                return collaborators;
            }
            private set
            {
                if (collaborators == value)
                {
                    return;
                }

                collaborators = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsMoreCollaboratorsVisible
        {
            get
            {
                return isMoreCollaboratorsVisible;
            }
            private set
            {
                if (isMoreCollaboratorsVisible == value)
                {
                    return;
                }

                isMoreCollaboratorsVisible = value;
                NotifyOfPropertyChange();
            }
        }

        public int NumberOfMoreCollaborators
        {
            get
            {
                return numberOfMoreCollaborators;
            }
            private set
            {
                if (numberOfMoreCollaborators == value)
                {
                    return;
                }

                numberOfMoreCollaborators = value;
                NotifyOfPropertyChange();
            }
        }

        public virtual LorvinoDescriptor LorvinoDescriptor
        {
            get
            {
                return lorvinoDescriptor;
            }
            set
            {
                if (lorvinoDescriptor == value)
                {
                    return;
                }

                lorvinoDescriptor = value;
                NotifyOfPropertyChange();
            }
        }

        public string MoreCollaboratorsTooltip
        {
            get
            {
                return moreCollaboratorsTooltip;
            }
            private set
            {
                if (moreCollaboratorsTooltip == value)
                {
                    return;
                }

                moreCollaboratorsTooltip = value;
                NotifyOfPropertyChange();
            }
        }

        public virtual async Task LoadCollaboratorListAsync()
        {
            try
            {
                // Loading is set before the service call. Any exception, including one from a null
                // LorvinoDescriptor, sets Error in the catch and leaves Collaborators and the
                // counts from the previous load unchanged.
                State = LorvinoDetailsCollaboratorToolbarState.Loading;

                PitchLorvinoCollaborator[] pitchCollaborators = await pitchShareService.GetCollaboratorsAsync(LorvinoDescriptor.Oid);

                // With 6 collaborators toBeShown is 6 and nothing is hidden; with 7 it is 5 and 2
                // are hidden; with 3, Take yields all 3.
                int toBeShown = pitchCollaborators.Length == MaxVisibleCollaboratorCount + 1
                    ? MaxVisibleCollaboratorCount + 1
                    : MaxVisibleCollaboratorCount;

                // A new collection replaces the old one on every load, so the view gets one
                // notification for the whole list.
                Collaborators = new BindableCollection<string>(
                    pitchCollaborators.Take(toBeShown)
                        .Select(x => x.Name)
                        .ToArray());

                NumberOfMoreCollaborators = pitchCollaborators.Length > toBeShown
                    ? pitchCollaborators.Length - toBeShown
                    : 0;

                IsMoreCollaboratorsVisible = NumberOfMoreCollaborators > 0;

                // The tooltip is rebuilt only when names are hidden; otherwise
                // MoreCollaboratorsTooltip keeps its earlier value.
                if (IsMoreCollaboratorsVisible)
                {
                    SetMoreCollaboratorsTooltip(pitchCollaborators.Skip(toBeShown).Select(x => x.Name).ToArray());
                }

                State = LorvinoDetailsCollaboratorToolbarState.Loaded;
            }
            catch
            {
                State = LorvinoDetailsCollaboratorToolbarState.Error;
            }
        }

        private void SetMoreCollaboratorsTooltip(string[] collaboratorsInTooltip)
        {
            // With 12 collaborators, 7 are hidden, so 5 go in the tooltip and 2 are counted; with
            // 11, all 6 hidden names are listed and no count is added.
            var numberToBeInTooltip = collaboratorsInTooltip.Length == MaxVisibleCollaboratorCountInToolTip + 1
                ? MaxVisibleCollaboratorCountInToolTip + 1
                : MaxVisibleCollaboratorCountInToolTip;

            var namesInToolTips = collaboratorsInTooltip.Take(numberToBeInTooltip).ToArray();

            // Names go one per line.
            var tooltipContent = string.Join(Environment.NewLine, namesInToolTips);

            var numberNotInToolTip = collaboratorsInTooltip.Length - numberToBeInTooltip;
            // When names remain beyond the tooltip, the localized message combines the listed
            // names, a line break and the remaining count; otherwise the plain list is used.
            MoreCollaboratorsTooltip = numberNotInToolTip > 0
                ? i18n.MoreCollaboratosTooltip(tooltipContent, Environment.NewLine, numberNotInToolTip).Value
                : tooltipContent;
        }

        public virtual async Task InitializeAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            // The descriptor must be set first because LoadCollaboratorListAsync reads its Oid.
            LorvinoDescriptor = lorvinoDescriptor;

            await LoadCollaboratorListAsync();
        }

        /// <summary>
        /// The injected i18n instance is disposed here as if owned by this toolbar, and disposing
        /// the subscriptions stops the online reloads.
        /// </summary>
        public void Dispose()
        {
            i18n.Dispose();
            this.subscriptions.Dispose();
        }
    }
}
