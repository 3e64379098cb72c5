using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PritaNix.Controls.Dialogs.AbMessageBox.Enums;
using PritaNix.Controls.Dialogs.AbMessageBox.Interfaces;

namespace PritaNix.Controls.Dialogs.AbMessageBox.View
{
    /// <summary>
    /// Overlay inside a window that shows a text or a control with buttons; hidden until
    /// AbMessageBox.ShowInternalAsync uses it.
    /// </summary>
    public class AbMessageBoxPanel : UserControl
    {
        internal static readonly List<AbMessageBoxPanel> Instances = new List<AbMessageBoxPanel>();

        private readonly TextBlock _caption = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBlock _image = new TextBlock { FontSize = 24, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
        private readonly ContentControl _content = new ContentControl();
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };

        public AbMessageBoxPanel()
        {
            Visibility = Visibility.Collapsed;
            var body = new DockPanel();
            DockPanel.SetDock(_image, Dock.Left);
            body.Children.Add(_image);
            body.Children.Add(_content);
            var box = new StackPanel { Margin = new Thickness(16) };
            box.Children.Add(_caption);
            box.Children.Add(body);
            box.Children.Add(_buttons);
            Content = new Grid
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Children =
                {
                    new Border
                    {
                        Background = Brushes.White, MinWidth = 300, MaxWidth = 600,
                        HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
                        Child = box
                    }
                }
            };
            Loaded += (s, e) => Instances.Add(this);
            Unloaded += (s, e) => Instances.Remove(this);
        }

        internal Task<MessageBoxResult> Show(object content, string caption, MessageBoxButton button, AbMessageBoxImage? image)
        {
            var result = new TaskCompletionSource<MessageBoxResult>();
            _caption.Text = caption;
            _caption.Visibility = string.IsNullOrEmpty(caption) ? Visibility.Collapsed : Visibility.Visible;
            _image.Text = image == AbMessageBoxImage.Error ? "\u2716" : image == AbMessageBoxImage.Question ? "?" : image == AbMessageBoxImage.Warning ? "\u26A0" : string.Empty;
            _content.Content = content is string text ? new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap } : content;
            _buttons.Children.Clear();
            foreach (var choice in Choices(button))
            {
                var clicked = new Button { Content = choice.ToString(), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                clicked.Click += (s, e) =>
                {
                    if ((content as FrameworkElement)?.DataContext is IAbMessageBoxValidationAtButtonClick validation && !validation.Validate(choice))
                    {
                        return;
                    }

                    Visibility = Visibility.Collapsed;
                    _content.Content = null;
                    result.TrySetResult(choice);
                };
                _buttons.Children.Add(clicked);
            }

            Visibility = Visibility.Visible;
            return result.Task;
        }

        private static IEnumerable<MessageBoxResult> Choices(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case MessageBoxButton.YesNo:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case MessageBoxButton.YesNoCancel:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                default:
                    return new[] { MessageBoxResult.OK };
            }
        }
    }
}
