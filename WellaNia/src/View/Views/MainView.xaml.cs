/*
 * Code-behind for the main view, which reads and writes its MainViewModel data context. When the
 * data context changes, it installs the model's language-selection command so that running it
 * raises a bubbling routed event that containing elements can handle. A hyperlink click appends an
 * empty row with a unique key, and text typed into a bound TextBox triggers the model's
 * TargetChangedCommand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlbeLix.Commands;
using WellaNia.ViewModel.ViewModels;

#nullable enable

namespace WellaNia.View.Views;

public partial class MainView : UserControl
{
    #region IEvents

    public static readonly RoutedEvent AddNewLanguageEvent = EventManager.RegisterRoutedEvent(
        "AddNewLanguageEvent",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(MainView));

    public event RoutedEventHandler AddNewLanguage
    {
        add { AddHandler(AddNewLanguageEvent, value); }
        remove { RemoveHandler(AddNewLanguageEvent, value); }
    }
    #endregion

    public MainView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The key is AppName plus the row count, or the next free number after it, matching the
    /// Ctrl+N entry in MainWindow.
    /// </summary>
    private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is MainViewModel { Rows: not null } dataContext)
        {
            // The count is the first candidate number and then moves upward until it is unused;
            // with AppName "App", three rows and "App.3" already taken, the new key is "App.4".
            var index = dataContext.Rows.Count;
            while (dataContext.Rows.Any(r => r.Key == dataContext.AppName + "." + index)) index++;
            dataContext.Rows.Add(new LanguageRow(dataContext.AppName + "." + index, string.Empty,
                                                 string.Empty) { Project = dataContext.AppName });
        }
    }

    private void MainView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Each new MainViewModel gets a fresh command whose parameter is ignored; the event starts
        // at this view and bubbles upward.
        if (e.NewValue is MainViewModel model)
            model.ShowLanguageSelectionDialogCommand = new RelayCommand(e1 =>
            {
                RaiseEvent(new RoutedEventArgs(AddNewLanguageEvent));
            });
    }

    #region IEvents

    /// <summary>
    /// Preview input runs before the typed text is applied, so the command fires for each input
    /// while the box still holds the old text.
    /// </summary>
    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (DataContext is MainViewModel dataContext)
        {
            if (dataContext.TargetChangedCommand != null)
                dataContext.TargetChangedCommand.Execute(null);
        }
    }

    #endregion
}
