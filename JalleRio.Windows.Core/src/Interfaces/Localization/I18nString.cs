using System;
using System.ComponentModel;

namespace JalleRio.Windows.Core.Interfaces.Localization
{
    /// <summary>
    /// A translated text that follows the UI culture: <see cref="Value"/> is looked up again (and
    /// PropertyChanged raised) each time the culture changes. Converts to string implicitly.
    /// </summary>
    public class I18nString : INotifyPropertyChanged
    {
        private readonly Func<string> resolve;
        private string value;

        public I18nString(Func<string> resolve)
        {
            this.resolve = resolve ?? throw new ArgumentNullException(nameof(resolve));
            value = resolve();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Value => value;

        public static implicit operator string(I18nString i18nString)
        {
            return i18nString?.Value;
        }

        /// <summary>
        /// Looks the text up again; raises PropertyChanged when it differs.
        /// </summary>
        public void Refresh()
        {
            var newValue = resolve();
            if (newValue == value)
            {
                return;
            }

            value = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        public override string ToString()
        {
            return value;
        }
    }
}
