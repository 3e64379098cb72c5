/*
 * Static helpers that find and read the language meta entry of a ResourceDictionary and parse a
 * language file from disk into a dictionary. The meta key is the first key that equals or ends
 * with LanguageMeta, ignoring case. A missing key, a missing file or a parsed root that is not a
 * ResourceDictionary each yield null.
 */
using LordaNia.Model;

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace LordaNia.Helper
{
	internal class InternalLanguageHelper
	{
        internal static string GetMetaKey (ResourceDictionary dictionary) {
            return dictionary.Keys.Cast<string>().FirstOrDefault(p => p.Equals("LanguageMeta", StringComparison.InvariantCultureIgnoreCase) || p.EndsWith("LanguageMeta", StringComparison.CurrentCultureIgnoreCase));
        }

        internal static LanguageMeta GetLanguageMetaObjectFromLanguageResource (ResourceDictionary dictionary) {
            if (dictionary == null) {
                return null;
            }
			string key = GetMetaKey(dictionary);
			if (string.IsNullOrEmpty (key)) {
				return null;
			}
			return dictionary[key] as LanguageMeta;
        }

        internal static ResourceDictionary LoadLanguageFilesAsResourceDictionary (string path) {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
                return null;
            }
            // XamlReader.Parse throws on malformed XAML; only a well-formed file whose root is not
            // a dictionary turns into null.
            return XamlReader.Parse(File.ReadAllText(path)) as ResourceDictionary;
        }
    }
}
