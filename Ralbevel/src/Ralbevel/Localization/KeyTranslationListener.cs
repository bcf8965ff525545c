/*
 * Exposes one translation key with optional format arguments as a Value property. When the base
 * listener reports a culture change, it raises PropertyChanged for Value so bindings fetch the new
 * text.
 */
using System;
using System.ComponentModel;

namespace Ralbevel.Localization
{
    public class KeyTranslationListener : BaseTranslationListener, INotifyPropertyChanged
    {
        public KeyTranslationListener(string key, object[] args)
        {
            this.Key = key;
            this.Args = args;
        }

        string Key
        {
            get;
        }

        object[] Args
        {
            get;
        }

        public object Value
        {
            get
            {
                // Each get translates again through Instance, so the text follows the current
                // language; only string results are formatted with Args.
                var value = TranslationManager.Instance.Translate(this.Key);
                if (value is string && this.Args != null)
                {
                    value = String.Format((string)value, this.Args);
                }

                return value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnCultureChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }
    }
}
