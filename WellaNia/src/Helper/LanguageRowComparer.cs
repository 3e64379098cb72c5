using System;
using System.Collections;
using WellaNia.ViewModel.ViewModels;

#nullable enable

namespace WellaNia.Helper;

/// <summary>
/// Orders the rows by key; when asked, the rows without a translation come first.
/// </summary>
public class LanguageRowComparer : IComparer
{
    private readonly bool _showUntranslatedFirst;

    public LanguageRowComparer(bool showUntranslatedFirst)
    {
        _showUntranslatedFirst = showUntranslatedFirst;
    }

    public int Compare(object? x, object? y)
    {
        var first = (LanguageRow)x!;
        var second = (LanguageRow)y!;
        if (_showUntranslatedFirst)
        {
            var untranslated = string.IsNullOrEmpty(second.Target).CompareTo(string.IsNullOrEmpty(first.Target));
            if (untranslated != 0)
            {
                return untranslated;
            }
        }

        return string.Compare(first.Key, second.Key, StringComparison.OrdinalIgnoreCase);
    }
}
