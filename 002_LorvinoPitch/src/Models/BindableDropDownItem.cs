/*
 * Holds the bindable state of one drop-down menu entry and raises a change notification for each
 * property. Every setter returns early when the new value equals the stored one, so bindings are
 * notified only on real changes. IsDivider and Command can be set only by subclasses, which decide
 * the kind of entry and its command.
 */
using JalleRio.Windows.Core.ViewModels;
using System.Windows.Input;
using JalleRio.Windows.Core.Models;

namespace Lorvino.Pitch.Models
{
    public class BindableDropDownItem<TCommand> : ViewModelBase where TCommand : ICommand
    {
        private bool hidden;
        private bool isDivider;
        /// <summary>
        /// Starts empty rather than null, so a bound label shows nothing until a caller sets the
        /// text.
        /// </summary>
        private string text = string.Empty;
        private string shortcutText;
        private bool disabled;

        public bool Hidden
        {
            get { return hidden; }
            set
            {
                if (hidden == value)
                {
                    return;
                }
                hidden = value;
                NotifyOfPropertyChange(() => Hidden);
            }
        }

        public bool IsDivider
        {
            get { return isDivider; }
            protected set
            {
                if (isDivider == value)
                {
                    return;
                }
                isDivider = value;
                NotifyOfPropertyChange(() => IsDivider);
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text == value)
                {
                    return;
                }
                text = value;
                NotifyOfPropertyChange(() => Text);
            }
        }

        public string ShortcutText
        {
            get { return shortcutText; }
            set
            {
                if (shortcutText == value)
                {
                    return;
                }
                shortcutText = value;
                NotifyOfPropertyChange(() => ShortcutText);
            }
        }

        /// <summary>
        /// This is virtual so that a subclass can mirror the value elsewhere before calling this
        /// setter.
        /// </summary>
        public virtual bool Disabled
        {
            get { return disabled; }
            set
            {
                if (disabled == value)
                {
                    return;
                }
                disabled = value;
                NotifyOfPropertyChange(() => Disabled);
            }
        }

        /// <summary>
        /// TCommand is constrained to ICommand, so a view can bind it directly. It stays null until
        /// a subclass assigns it.
        /// </summary>
        public TCommand Command { get; protected set; }
    }
}
