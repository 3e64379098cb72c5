using System;
using System.IO;
using System.Windows;
using CytaLin;
using CytaLin.Commons.Interfaces;
using PritaNix.Controls.Dialogs.AbMessageBox;
using PritaNix.Controls.Dialogs.AbMessageBox.Enums;

#nullable enable

namespace WellaNia;

/// <summary>
/// The translation editor's start; it logs to WellaNia.log in the temp folder.
/// </summary>
public partial class App : Application
{
    public static ICytaLin Log { get; } = new FileLog(Path.Combine(Path.GetTempPath(), "WellaNia.log"));

    /// <summary>
    /// Tells the user that some language files could not be loaded; the log holds the details.
    /// </summary>
    public static void ShowErrorDialog()
    {
        AbMessageBox.ShowDialog(Current.FindResource("WellaNia.LoadingError") as string, Current.FindResource("WellaNia.Error") as string, MessageBoxButton.OK, AbMessageBoxImage.Error);
    }
}
