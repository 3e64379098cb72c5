using System;
using System.Collections.Generic;
using LordaNia.Model;

#nullable enable

namespace WellaNia.Helper;

/// <summary>
/// Orders languages by their shown name; a missing language comes first.
/// </summary>
public class LanguageMetaComparer : IComparer<LanguageMeta>
{
    public int Compare(LanguageMeta? x, LanguageMeta? y)
    {
        return string.Compare(x?.ToString(), y?.ToString(), StringComparison.CurrentCultureIgnoreCase);
    }
}
