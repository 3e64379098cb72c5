using System.Windows.Controls;
using System.Windows.Markup;

#nullable enable

namespace WellaNia.View.Views;

public partial class SpecialView : UserControl,IComponentConnector
{
    /// <summary>
    /// Creates its own SpecialViewModel in XAML, independent of the window's DataContext.
    /// </summary>
    public SpecialView()
    {
        InitializeComponent();
    }
}
