/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using LordaNia.Model;

#nullable enable

namespace WellaNia.View.Views;

public partial class LanguageSelectionUserControl : UserControl
{
    public LanguageSelectionUserControl()
    {
        InitializeComponent();
    }
}
