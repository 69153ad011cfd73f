using System;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// An item of a presentation card's menu: it runs the functionality the program registers for
    /// it on the card's presentation, after logging the pick where the functionality logs picks.
    /// </summary>
    public class FunctionalityCommand<TFunctionality> : CommandBase
        where TFunctionality : class
    {
        private readonly ILorvinoCardViewModel lorvinoCard;
        private readonly ITranslationManager translationManager;
        private readonly string textKey;
        private readonly Action<TFunctionality> run;

        public FunctionalityCommand(ILorvinoCardViewModel lorvinoCard, ITranslationManager translationManager, string textKey,
            Action<TFunctionality> run)
        {
            this.lorvinoCard = lorvinoCard;
            this.translationManager = translationManager;
            this.textKey = textKey;
            this.run = run;
        }

        public string Text => translationManager.GetTranslation(textKey);

        /// <summary>
        /// False when the functionality is left out of this build; the item is then hidden.
        /// </summary>
        public bool IsAvailable => !(IoC.Get<TFunctionality>() is IFunctionality functionality) || functionality.IsAvailable;

        public override void Execute(object parameter)
        {
            var functionality = IoC.Get<TFunctionality>();
            (functionality as ILoggingFunctionality)?.LogSelectedFromContextMenu(lorvinoCard.LorvinoDescriptor);
            run(functionality);
        }
    }
}
