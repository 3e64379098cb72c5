/*
 * Window-level commands exposed as shared static instances for XAML binding, each acting on
 * Application.Current and its MainWindow. Closing is always allowed and never signals changes.
 * Minimizing hooks CommandManager.RequerySuggested, so its availability follows the window state.
 * Toggling switches between maximized and normal, then raises its own CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WellaNia.ViewModel.ViewModels;
using Application = System.Windows.Application;

#nullable enable

namespace WellaNia.ViewModel.Commands;

public static class Commands
{
    public static readonly CloseApplicationCommand CloseApplication = new();
    public static readonly ShowApplicationCommand ShowApplication = new();
    public static readonly MinimizeApplicationCommand MinimizeApplication = new();
    public static readonly ToggleApplicationSizeCommand ToggleApplication = new();
}

public class CloseApplicationCommand : ICommand
{
    public bool CanExecute(object? parameter)
    {
        return true;
    }

    public void Execute(object? parameter)
    {
        Application.Current.Shutdown();
    }

    /// <summary>
    /// CanExecute never changes, so the accessors do not need to keep handlers.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { }
        remove { }
    }
}

public class ShowApplicationCommand
{
}

public class MinimizeApplicationCommand : ICommand
{
    public void Execute(object? parameter)
    {
        Application.Current.MainWindow.WindowState = WindowState.Minimized;
        // Asked again after minimizing so that bound controls disable themselves; WPF also asks
        // again when the restored window is activated.
        CommandManager.InvalidateRequerySuggested();
    }

    public bool CanExecute(object? parameter)
    {
        // Disabled while the main window is minimized.
        return Application.Current.MainWindow.WindowState != WindowState.Minimized;
    }

    public event EventHandler? CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }
}

public class ToggleApplicationSizeCommand : ICommand
{
    public void Execute(object? parameter)
    {
        // Maximized becomes Normal; any other state, including Minimized, becomes Maximized.
        Application.Current.MainWindow.WindowState =
            Application.Current.MainWindow.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanExecute(object? parameter)
    {
        return true;
    }

    public event EventHandler? CanExecuteChanged;
}
