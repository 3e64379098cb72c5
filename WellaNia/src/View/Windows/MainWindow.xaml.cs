/*
 * Main window that builds its MainViewModel on load from the command-line arguments, which are an
 * optional file or directory, a prefix and a "-title=" option, and sets it as DataContext. Closing
 * asks for confirmation when a target language is selected and there are unsaved changes, unless
 * ForceClose is set. The AddNewLanguage routed event toggles the language selection dialog. Two
 * static routed commands get their keyboard gestures at run time: Ctrl+D once the window has
 * loaded, and Ctrl+N only after developer mode is entered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using PritaNix.Controls.Dialogs.AbMessageBox;
using PritaNix.Controls.Dialogs.AbMessageBox.View;
using LordaNia.Model;
using WellaNia.ViewModel.ViewModels;

#nullable enable

namespace WellaNia.View.Windows;

public partial class MainWindow : Window
{
    /// <summary>
    /// Static, so the command and its gestures are shared by every MainWindow instance.
    /// </summary>
    public static RoutedCommand DeveloperMode { get; set; } = new RoutedCommand();
    public static RoutedCommand NewEntry { get; set; } = new RoutedCommand();

    /// <summary>
    ///     Force to close on any circumstances.
    /// </summary>
    public bool ForceClose { get; set; }

    private void CommandBinding_Developer_Mode(object sender, ExecutedRoutedEventArgs e)
    {
        if (DataContext is MainViewModel dataContext)
            dataContext.DeveloperMode = true;

        // Ctrl+N for new entries becomes available only after developer mode has been switched on.
        NewEntry.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
    }

    /// <summary>
    /// New keys are AppName plus the current row count, e.g. "App.12" with 12 rows, or the next
    /// number that no row uses yet.
    /// </summary>
    private void CommandBinding_New_Entry(object sender, ExecutedRoutedEventArgs e)
    {
        if (DataContext is MainViewModel { Rows: not null } dataContext)
        {
            // With 12 rows and "App.12" already present, the loop advances to "App.13".
            var index = dataContext.Rows.Count;
            while (dataContext.Rows.Any(r => r.Key == dataContext.AppName + "." + index)) index++;
            dataContext.Rows.Add(new LanguageRow(dataContext.AppName + "." + index,
                string.Empty, string.Empty) { Project = dataContext.AppName });
        }
    }

    public MainWindow()
    {
        InitializeComponent();
    }

    private void MainWindow_OnClosing(object? sender, CancelEventArgs e)
    {
        // Set before Close to skip the data-loss prompt entirely.
        if (ForceClose) return;

        MainViewModel? dataContent = (MainViewModel?)DataContext;
        // There is no prompt when no target language is chosen or nothing has been modified.
        if (dataContent?.SelectedTargetLanguage == null || !dataContent.IsModified)
            return;

        var editorSelectionString = Application.Current.FindResource("WellaNia.PossibleDataLoss") as string;
        // Any answer other than Yes cancels the close.
        if (AbMessageBox.ShowDialog(Application.Current.FindResource("WellaNia.PossibleDataLossAppClosing") as string,
                editorSelectionString,
                MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            e.Cancel = true;
    }

    private void AddNewLanguageEventHandlerMethod(object sender, RoutedEventArgs e)
    {
        if (LanguageSelectionDialog.Visibility == Visibility.Visible)
            LanguageSelectionDialog.Visibility = Visibility.Collapsed;
        else
            LanguageSelectionDialog.Visibility = Visibility.Visible;
    }

    private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var parameters = Environment.GetCommandLineArgs();
        string? prefix = null;
        string? title = null;
        List<string> newParameters = new List<string>();

        // Every "-title=" argument is removed from the list; the last one wins and underscores
        // become spaces, so "-title=My_Tool" gives "My Tool".
        foreach (var s in parameters)
        {
            var tmp = "-title=";
            if (s.StartsWith(tmp))
                title = s.Replace(tmp, "").Replace("_"," ");
            else
                newParameters.Add(s);
        }

        // With title arguments removed, index 0 is the program path, index 1 the file or directory
        // and index 2 the prefix.
        parameters = newParameters.ToArray();

        if (parameters.Length > 2) prefix = parameters[2];
        MainViewModel? mainViewModel;
        if (parameters.Length > 1)
        {
            // An unknown path shows an error naming it, provided the message resource exists, then
            // starts without a path; TryFindResource returns null rather than throwing, which is
            // why the message is checked.
            if (File.Exists(parameters[1]) || Directory.Exists(parameters[1]))
            {
                mainViewModel = new MainViewModel(parameters[1], prefix);
            }
            else
            {
                var errorTitle = Application.Current.TryFindResource("WellaNia.WrongParameter") as string;
                var messageBoxMessage =
                    Application.Current.TryFindResource("WellaNia.ParameterError") as string;
                if (!string.IsNullOrEmpty(messageBoxMessage))
                    AbMessageBox.ShowDialog(string.Format(messageBoxMessage, parameters[1]),
                        errorTitle);
                mainViewModel = new MainViewModel(prefix);
            }
        }
        else
        {
            mainViewModel = new MainViewModel(prefix);
        }

        // The title only overrides the model's header when one was given.
        if (!string.IsNullOrEmpty(title))
            mainViewModel.TargetApplicationTitleHeader = title;

        DataContext = mainViewModel;
        // Ctrl+D is attached only after loading.
        DeveloperMode.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
    }
}
