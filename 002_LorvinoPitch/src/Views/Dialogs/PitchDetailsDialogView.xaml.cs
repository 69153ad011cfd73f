/*
 * Only loads the upsell dialog's layout from its XAML through InitializeComponent and adds no
 * behaviour of its own.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvino.Pitch.ViewModels;

namespace Lorvino.Pitch.Views.Dialogs
{
    public partial class PitchUpsellDialogView : UserControl
    {
        public PitchUpsellDialogView()
        {
            InitializeComponent();
        }
    }
}
