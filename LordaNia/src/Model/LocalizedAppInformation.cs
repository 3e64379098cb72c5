/*
 * Loads the localized application information resources (LocalizedInformation dictionaries) of
 * each assembly in every language it ships, and switches them when the UI language changes.
 * LocalizedAppInformationHelper.Init finds each merged application dictionary loaded from a
 * LocalizedInformation.xaml path and wraps it in an AssemblyLocalizedInformation. Each wrapper
 * reads all language variants of its assembly from that assembly's compiled .g.resources, keyed by
 * language name, and lets the main assembly's variants override matching keys. A later
 * SetLocalizedInformationLanguage call goes to every wrapper, and each one swaps its dictionary in
 * place inside Application.Current.Resources.MergedDictionaries. Init must run first; before it
 * the helper's list is null and language changes are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using LordaNia.Helper;

namespace LordaNia.Model
{
    /// <summary>
    /// The assembly LocalizedInformation resource elements. Embeded alone.
    /// </summary>
    internal class AssemblyLocalizedInformation
    {
        #region Fields

        /// <summary>
        /// The loaded ResourceDictionaries of the app and all referenced assemblies as XAML.
        /// </summary>
        private readonly Dictionary<string, ResourceDictionary> _assemblyDictionaries;
        #endregion

        #region Properties


        /// <summary>
        /// The name of the origin main assembly.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }




        /// <summary>
        /// Contains the current LocalizedInformation ResourceDictionary.
        /// Gets set by set language methods.
        /// </summary>
        private ResourceDictionary ResourceDictionary { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyLocalizedInformation"/> class.
        /// </summary>
        /// <param name="resourceDictionary">The localized ressourceDictionary.</param>
        /// <param name="mainAppLanguageFiles">The main applanguage files.</param>
        /// <exception cref="System.NullReferenceException">LanguageMeta has no AssemblyName in ResourceDictionary " + resourceDictionary.Source.AbsoluteUri;</exception>
        public AssemblyLocalizedInformation(ResourceDictionary resourceDictionary, Dictionary<string, ResourceDictionary> mainAppLanguageFiles)
        {
            this.ResourceDictionary = resourceDictionary;

            // Get app localized information from main and referenced assemblys
            _assemblyDictionaries = new Dictionary<string, ResourceDictionary>();

            // Try to get metainfo from localizedInformation resource dicr
            var meta = InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(this.ResourceDictionary);
            // The assembly name from the meta entry links this dictionary to the assembly whose
            // .g.resources hold its language variants.
            if (string.IsNullOrEmpty(meta.AssemblyName))
                throw new NullReferenceException("LanguageMeta has no AssemblyName in ResourceDictionary " + this.ResourceDictionary.Source.AbsoluteUri);

            // Cache Name for preventing from waste of resources
            this.Name = meta.AssemblyName;

            // Replaces the empty dictionary created above with every LocalizedInformation variant
            // of this assembly, keyed by LanguageName; this throws ApplicationException if the
            // assembly or its .g.resources stream cannot be found.
            _assemblyDictionaries = LocalizedAppInformationHelper.GetAssemblyAppLocalizedInformationEntries(this.Name);

            // Must run after the variants are loaded, because it changes them in place.
            this.SetOverwrittenEntries(_assemblyDictionaries, mainAppLanguageFiles);
        }

        private void SetOverwrittenEntries(Dictionary<string, ResourceDictionary> assemblyDictionaries, Dictionary<string, ResourceDictionary> mainAppLanguageFiles)
        {
            // Nothing is overridden unless the current dictionary, this assembly's variants and
            // the main app's variants are all non-empty.
            if (this.ResourceDictionary != null
                && this.ResourceDictionary.Count > 0
                && assemblyDictionaries != null
                && assemblyDictionaries.Count > 0
                && mainAppLanguageFiles != null
                && mainAppLanguageFiles.Count > 0)
            {
                foreach (var localizedDictionaryCollection in assemblyDictionaries)
                {
                    if (localizedDictionaryCollection.Value == null || localizedDictionaryCollection.Value.Count == 0)
                        continue;

                    // Overwrite standard entries by the entries of the main application
                    if (mainAppLanguageFiles.ContainsKey(localizedDictionaryCollection.Key))
                    {
                        // Variants are paired by language key, so the "de" variant of this
                        // assembly only takes values from the main app's "de" variant.
                        var localizedInformation = localizedDictionaryCollection.Value;
                        var mainAppLocalizedInformation = mainAppLanguageFiles[localizedDictionaryCollection.Key];

                        if (mainAppLocalizedInformation == null || mainAppLocalizedInformation.Count == 0)
                            continue;

                        // The meta entry is never copied, so each variant keeps its own
                        // LanguageMeta.
                        var localizedMetaKey = InternalLanguageHelper.GetMetaKey(localizedInformation);

                        // Add missing or overwrite existing information
                        foreach (var key in this.ResourceDictionary.Keys)
                        {
                            // Overwrite only own localizedInformation resources
                            if (key is string keyString && !string.IsNullOrEmpty(keyString))
                            {
                                // Only keys present in the currently merged dictionary are
                                // considered; keys that exist only in the main app are not added.
                                if (!keyString.Equals(localizedMetaKey, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (mainAppLocalizedInformation.Contains(keyString))
                                    {
                                        // This writes into the cached variant, so the override
                                        // takes effect when SetLocalizedInformationLanguage later
                                        // merges that variant.
                                        localizedInformation[keyString] = mainAppLocalizedInformation[keyString];
                                    }
                                }
                            }
                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blank input, or an assembly without variants, leaves the merged dictionaries unchanged.
        /// </summary>
        public void SetLocalizedInformationLanguage(string lang)
        {
            if (string.IsNullOrWhiteSpace(lang) || this.ResourceDictionary == null || _assemblyDictionaries == null || _assemblyDictionaries.Count <= 0)
                return;
            
            var key = GetBestLocalizedInformationLanguage(lang, _assemblyDictionaries);

            if (key == null)
                return;

            var newResourceDictionary = _assemblyDictionaries[key];

            // The dictionary is replaced at its existing index so that its lookup precedence among
            // the merged dictionaries stays the same.
            var index = Application.Current.Resources.MergedDictionaries.IndexOf(ResourceDictionary);

            // If the current dictionary is no longer merged (index -1), the change is skipped and
            // ResourceDictionary keeps its old value.
            if (index > -1)
            {
                Application.Current.Resources.MergedDictionaries[index] = newResourceDictionary;
                this.ResourceDictionary = newResourceDictionary;
            }
        }

        /// <summary>
        /// Picks a key in three steps: exact match, then the neutral part of the name, then "en".
        /// Example: "de-AT" is not present, is split into "de" and "AT", and the recursion tries
        /// "de"; if "de" is missing, it has no '-' and falls through to "en", or to null if "en" is
        /// missing too.
        /// </summary>
        private static string GetBestLocalizedInformationLanguage(string lang, Dictionary<string, ResourceDictionary> localizedInformationEntries)
        {
            if (string.IsNullOrWhiteSpace(lang))
                return null;
            if (localizedInformationEntries == null)
                return null;

            if (localizedInformationEntries.ContainsKey(lang))
            {
                return lang;
            }

            var langParts = lang.Split('-');

            // A name with no '-' gives one part, so the recursion stops after one level.
            if (langParts.Length > 1)
            {
                return GetBestLocalizedInformationLanguage(langParts[0], localizedInformationEntries);
            }

            // English fallback
            if (localizedInformationEntries.ContainsKey("en"))
            {
                return "en";
            }

            return null;
        }
    }

    internal class LocalizedAppInformationHelper
    {
        #region Fields

        /// <summary>
        /// One entry per merged LocalizedInformation dictionary; it stays null until Init runs.
        /// </summary>
        private List<AssemblyLocalizedInformation> _assemblyLocalizedInformations;

        #endregion

        #region Methods


        /// <summary>
        /// Calling Init again rebuilds the list from the dictionaries merged at that moment.
        /// </summary>
        internal void Init(Assembly mainAssembly)
        {
            _assemblyLocalizedInformations = new List<AssemblyLocalizedInformation>();

            var localizedInformationResourceDictionaries = GetReferencedLocalizedInformationDictionaries();

            // The main assembly's variants are loaded once here and passed to every wrapper as the
            // source of override values.
            var mainAppLanguageFilesResDic = GetAssemblyAppLocalizedInformationEntries(mainAssembly?.GetName().Name);

            foreach (var localizedInformationResDic in localizedInformationResourceDictionaries)
            {
                var localizedInformation = new AssemblyLocalizedInformation(localizedInformationResDic, mainAppLanguageFilesResDic);

                _assemblyLocalizedInformations.Add(localizedInformation);
            }
        }

        /// <summary>
        /// Every wrapper picks its own best variant, so assemblies that ship different language
        /// sets can end up on different fallback languages.
        /// </summary>
        internal void SetLocalizedInformationLanguage(string lang)
        {
            if (string.IsNullOrWhiteSpace(lang) || _assemblyLocalizedInformations == null || _assemblyLocalizedInformations.Count <= 0)
                return;

            foreach (var assemblyLocalizedInformation in _assemblyLocalizedInformations)
            {
                assemblyLocalizedInformation.SetLocalizedInformationLanguage(lang);
            }
        }

        /// <summary>
        /// Get all page resource dictionaries
        /// </summary>
        /// <returns></returns>
        private static List<ResourceDictionary> GetReferencedLocalizedInformationDictionaries()
        {
            // The match is a case-insensitive suffix check on the source URI, so a
            // LocalizedInformation.xaml from any assembly is found.
            return Application.Current.Resources.MergedDictionaries.Where(rd => rd.Source != null && rd.Source.ToString().EndsWith("/Resources/LocalizedInformation/LocalizedInformation.xaml", StringComparison.InvariantCultureIgnoreCase)).ToList();
        }

        /// <summary>
        /// Example: an assembly with variants for "en" and "de" returns two entries, "en" and "de".
        /// A second file with the same LanguageName makes Add throw, and files without a
        /// LanguageMeta entry are skipped.
        /// </summary>
        internal static Dictionary<string, ResourceDictionary> GetAssemblyAppLocalizedInformationEntries(string assemblyName)
        {
            var assemblyLanguageFileDictionary = new Dictionary<string, ResourceDictionary>();

            // Copying into a List runs the lazy resource query once, and this is where the
            // compiled resources are read.
            var appDictionaries = GetResourceDictionaries(new List<DictionaryEntry>(GetAppInformationDictionary(assemblyName)));
            if (appDictionaries.Count > 0)
            {
                foreach (var appDictionary in appDictionaries)
                {
                    if (appDictionary != null && appDictionary.Count > 0)
                    {
                        var metaKey = InternalLanguageHelper.GetMetaKey(appDictionary);

                        if (!string.IsNullOrWhiteSpace(metaKey) && appDictionary[metaKey] is LanguageMeta meta)
                        {
                            assemblyLanguageFileDictionary.Add(meta.LanguageName, appDictionary);
                        }
                    }
                }
            }

            return assemblyLanguageFileDictionary;
        }

        /// <summary>
        /// The assembly is found by its FullName prefix "name,", so a name that is only the start
        /// of another assembly's name does not match it.
        /// </summary>
        private static IEnumerable<DictionaryEntry> GetAppInformationDictionary(string domain)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.FullName.StartsWith(domain + ",", StringComparison.InvariantCultureIgnoreCase));
            if (assembly == null)
                throw new ApplicationException(domain + " assembly is not referenced");

            // The stream name domain + ".g.resources" is where WPF stores an assembly's compiled
            // page and dictionary resources.
            var stream = assembly.GetManifestResourceStream(domain + ".g.resources");
            if (stream == null)
                throw new ApplicationException(domain + " assembly is not referenced");

            // Keeps entries under Resources/LocalizedInformation that end in .xaml, compared
            // case-insensitively; nothing is read until the result is enumerated.
            return new ResourceReader(stream).Cast<DictionaryEntry>().Where(r => r.Key.ToString().StartsWith("Resources/LocalizedInformation", StringComparison.InvariantCultureIgnoreCase) && r.Key.ToString().EndsWith(".xaml", StringComparison.InvariantCultureIgnoreCase));
        }

        private static List<ResourceDictionary> GetResourceDictionaries(List<DictionaryEntry> entries)
        {
            var resDictionaries = new List<ResourceDictionary>();

            if (entries.Count > 0)
            {
                foreach (var entry in entries)
                {
                    if (entry.Value is Stream stream)
                    {
                        // Only Stream values are parsed, and a parsed root that is not a
                        // ResourceDictionary is dropped.
                        var xaml = XamlReader.Load(stream) as ResourceDictionary;
                        if (xaml != null)
                        {
                            resDictionaries.Add(xaml);
                        }
                    }
                }
            }

            return resDictionaries;
        }

        #endregion
    }
}
