using System.Windows;
using LordaNia.Model;

#nullable enable

namespace WellaNia.Model;

/// <summary>
/// One loaded .lang file: its meta and its entries.
/// </summary>
public class Language
{
    public Language(LanguageMeta languageMeta, ResourceDictionary languageDictionary)
    {
        LanguageMeta = languageMeta;
        LanguageDictionary = languageDictionary;
    }

    public LanguageMeta LanguageMeta { get; }

    public ResourceDictionary LanguageDictionary { get; }
}
