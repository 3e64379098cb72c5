using System;
using System.Windows;

namespace AlbeLix.Helper
{
    public static class ViewHelper
    {
        /// <summary>
        /// Runs the action on the WPF dispatcher; with no Application it runs where it is.
        /// </summary>
        public static void ExecuteOnGuiThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
