using System.Windows.Controls;

namespace EasySkype.View.Controls
{
    /// <summary>
    /// Content of the add/edit dialog; its DataContext is a UserDetailsControlViewModel.
    /// </summary>
    public partial class UserDetailsControl : UserControl
    {
        public UserDetailsControl()
        {
            InitializeComponent();
        }
    }
}
