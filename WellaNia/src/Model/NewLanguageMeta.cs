using System.Windows;
using LordaNia.Model;

#nullable enable

namespace WellaNia.Model;

/// <summary>
/// The "new language" entry of the target languages; choosing it opens the language dialog.
/// </summary>
public class NewLanguageMeta : LanguageMeta
{
    public override string ToString()
    {
        return Application.Current?.TryFindResource("WellaNia.NewLanguage") as string ?? base.ToString();
    }
}
