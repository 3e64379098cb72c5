using Microsoft.Win32;

#nullable enable

namespace WellaNia.Helper;

public static class PathSelectionHelper
{
    /// <summary>
    /// Lets the user pick a .lang file; null when cancelled.
    /// </summary>
    public static string? SelectLanguageFilePath(string title)
    {
        var dialog = new OpenFileDialog { Title = title, Filter = "*.lang|*.lang", CheckFileExists = true };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
