/*
 * Drop-down entry whose command is a CommandBase, created from an action, from a ready command or
 * from neither, with optional header and shortcut text.
 */
using System;
using JalleRio.Windows.Core.Models;

namespace Lorvino.Pitch.Models
{
    public class SimpleDropDownItem : BindableDropDownItem<CommandBase>
    {
        public SimpleDropDownItem()
        {
        }

        public SimpleDropDownItem(Action clickAction)
        {
            // A null action leaves Command null instead of being wrapped, so the entry has nothing
            // to run.
            Command = clickAction != null ? new SimpleCommand(clickAction) : null;
        }

        public SimpleDropDownItem(CommandBase clickCommand)
        {
            Command = clickCommand;
        }

        public SimpleDropDownItem(string header, Action clickAction, string shortcut = null)
        {
            Text = header;
            Command = clickAction != null ? new SimpleCommand(clickAction) : null;
            ShortcutText = shortcut;
        }

        public SimpleDropDownItem(string header, CommandBase clickCommand, string shortcut = null)
        {
            Text = header;
            Command = clickCommand;
            ShortcutText = shortcut;
        }
    }
}
