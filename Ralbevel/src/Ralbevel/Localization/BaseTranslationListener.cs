/*
 * Base of the objects that follow the display language: OnCultureChanged runs after each
 * TranslationManager.LanguageChanged. The manager lives for the whole run, so it holds a listener
 * only weakly; a listener that nothing else uses can still be collected, and its handler then
 * removes itself.
 */
using System;

namespace Ralbevel.Localization
{
    public abstract class BaseTranslationListener
    {
        protected BaseTranslationListener()
        {
            var listener = new WeakReference(this);
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                var target = listener.Target as BaseTranslationListener;
                if (target != null)
                {
                    target.OnCultureChanged();
                }
                else
                {
                    ((TranslationManager)sender).LanguageChanged -= handler;
                }
            };
            TranslationManager.Instance.LanguageChanged += handler;
        }

        protected abstract void OnCultureChanged();
    }
}
