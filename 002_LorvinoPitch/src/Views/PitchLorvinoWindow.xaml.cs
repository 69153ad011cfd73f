/*
 * A child editor window that wires keyboard shortcuts and display changes to its editor view
 * model. The constructor loads the XAML, subscribes to system display-setting changes and builds
 * an input-binding manager from the window's InputBindings, the view model's top menu and a
 * scheduler helper. OnClosed unsubscribes and disposes that manager before calling the base. Key
 * presses forwarded from the editor go to the same manager, and activation moves focus into the
 * hosted editor view.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Microsoft.Win32;
using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef;
using Lorvino.Pitch.Views.Utils;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.UserControls.Menus;
using JalleRio.Windows.Desktop.Views;

namespace Lorvino.Pitch.Views
{
    /// <summary>
    /// Interaction logic for PitchLorvinoWindow.xaml
    /// </summary>
    public partial class PitchLorvinoWindow : LorvinoWindowBase
    {
        private const int WM_DISPLAYCHANGE = 0x007E;
        private readonly IPithLorvinoWindowInputBindingManager pitchLorvinoWindowInputBindingManager;

        public PitchLorvinoWindow(IChildViewModel lorvinoViewModel)
            : base(lorvinoViewModel)
        {
            InitializeComponent();
            // This is a static system event, so the handler is removed in OnClosed to keep it from
            // holding the closed window.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            // EditorViewModel here is the casting property below, which relies on the base
            // constructor having already set the view model.
            pitchLorvinoWindowInputBindingManager = new PithLorvinoWindowInputBindingManager(
                InputBindings,
                EditorViewModel.TopMenu,
                IoC.Get<ISchedulerHelper>());
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            FocusOnContent();
        }

        protected override void OnClosed(EventArgs e)
        {
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

            pitchLorvinoWindowInputBindingManager.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Focus is forwarded only when the content is a PitchEditorView; other content is left
        /// alone.
        /// </summary>
        public override void FocusOnContent()
        {
            (Content as PitchEditorView)?.FocusOnContent();
        }

        /// <summary>
        /// A direct cast, so a base view model of another type throws InvalidCastException on
        /// access.
        /// </summary>
        public IPitchEditorViewModel EditorViewModel => (IPitchEditorViewModel)base.EditorViewModel;

        public bool HandleKeyDownFromPitchEditor(Key key, ModifierKeys modifier)
        {
            return pitchLorvinoWindowInputBindingManager.HandleKeyDownFromPitchEditor(key, modifier);
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // A null EditorViewModel makes the comparison false, so nothing moves unless the
            // presenter is active.
            if (EditorViewModel?.PresenterViewModel.IsActive == true)
            {
                MoveToSecondaryScreenIfNeeded();
            }
        }
    }
}
