using System.Windows;

namespace EasySkype.View.Windows
{
    /// <summary>
    /// The welcome, contacts and settings screens, the banner and the in-window message box.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
