using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using LordaNia.Model;

#nullable enable

namespace WellaNia.Legacy;

/// <summary>
/// Reads a .lang file straight from its XML, old ones that XamlReader cannot load (for example
/// one naming types that no longer exist) included; unlike XamlReader it creates no other objects.
/// </summary>
public static class LegacyLanguageSerializationHelper
{
    /// <summary>
    /// Every element below the root is an entry keyed by its Key attribute; the one named
    /// LanguageMeta becomes a LanguageMeta (with FilePath set), the others strings.
    /// </summary>
    public static ResourceDictionary ConvertOldLanguageFile(string path)
    {
        var dictionary = new ResourceDictionary();
        foreach (var element in XDocument.Load(path).Root!.Elements())
        {
            var key = (string?)element.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals("Key", StringComparison.OrdinalIgnoreCase));
            if (element.Name.LocalName == "LanguageMeta")
            {
                string? Value(string name) => (string?)element.Attribute(name) ?? (string?)element.Element(element.Name.Namespace + name);
                var meta = new LanguageMeta
                {
                    LanguageName = Value("LanguageName"),
                    AssemblyName = Value("AssemblyName"),
                    Translator = Value("Translator"),
                    Version = float.Parse(Value("Version") ?? "0", CultureInfo.InvariantCulture),
                    DateOfTranslation = Value("DateOfTranslation") == null ? null : DateTime.Parse(Value("DateOfTranslation")!, CultureInfo.InvariantCulture),
                    FilePath = path
                };
                dictionary.Add(key ?? meta.AssemblyName + ".LanguageMeta", meta);
            }
            else if (key != null)
            {
                dictionary.Add(key, element.Value);
            }
        }

        return dictionary;
    }
}
