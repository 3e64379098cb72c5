/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

#nullable enable

namespace WellaNia.View.Views;

public partial class SpecialView : UserControl
{
    public SpecialView()
    {
        InitializeComponent();
    }
}
