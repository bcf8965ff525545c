using System;
using System.Windows;

namespace AbCommons.Helper
{
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the application's dispatcher and waits for it. Without a running
        /// application (or already on its thread) the action runs directly.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess()) {
                action();
                return;
            }
            dispatcher.Invoke(action);
        }
    }
}
