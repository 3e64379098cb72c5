using System.Windows;

namespace EasySkype.View.Windows
{
    /// <summary>
    /// Opened by a click on its banner.
    /// </summary>
    public partial class PreventionAdvertisementWindow : Window
    {
        public PreventionAdvertisementWindow()
        {
            InitializeComponent();
        }
    }
}
