using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PritaNix.Controls.Dialogs.AbMessageBox.Enums;
using PritaNix.Controls.Dialogs.AbMessageBox.View;

namespace PritaNix.Controls.Dialogs.AbMessageBox
{
    /// <summary>
    /// Asks the user: ShowDialog as a modal box, ShowInternalAsync inside the main window's
    /// AbMessageBoxPanel.
    /// </summary>
    public static class AbMessageBox
    {
        public static MessageBoxResult ShowDialog(string text, string caption)
        {
            return ShowDialog(text, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult ShowDialog(string text, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(text, caption ?? string.Empty, button);
        }

        public static MessageBoxResult ShowDialog(string text, string caption, MessageBoxButton button, AbMessageBoxImage image)
        {
            return MessageBox.Show(text, caption ?? string.Empty, button, ToMessageBoxImage(image));
        }

        public static Task<MessageBoxResult> ShowInternalAsync(object content, string caption, MessageBoxButton button)
        {
            return ShowInternalAsync(content, caption, button, null);
        }

        public static Task<MessageBoxResult> ShowInternalAsync(object content, string caption, MessageBoxButton button, AbMessageBoxImage image)
        {
            return ShowInternalAsync(content, caption, button, (AbMessageBoxImage?)image);
        }

        /// <summary>
        /// Completes with the clicked button of the main window's panel.
        /// </summary>
        private static Task<MessageBoxResult> ShowInternalAsync(object content, string caption, MessageBoxButton button, AbMessageBoxImage? image)
        {
            var mainWindow = Application.Current?.MainWindow;
            var panel = AbMessageBoxPanel.Instances.First(p => Window.GetWindow(p) == mainWindow);
            return panel.Show(content, caption, button, image);
        }

        private static MessageBoxImage ToMessageBoxImage(AbMessageBoxImage image)
        {
            switch (image)
            {
                case AbMessageBoxImage.Error:
                    return MessageBoxImage.Error;
                case AbMessageBoxImage.Question:
                    return MessageBoxImage.Question;
                default:
                    return MessageBoxImage.Warning;
            }
        }
    }
}
