/*
 * Holds one assembly's translations as a ResourceDictionary and swaps that dictionary for another
 * language at run time. The constructor takes the first dictionary, reads the assembly name from
 * its meta entry and keeps a snapshot of its non-meta strings as defaults. SetLanguage picks the
 * closest entry from AvailableLanguages and loads that file. It then builds a new dictionary over
 * the current key set, filling each value from the file, then the defaults, then an empty string.
 * The new dictionary replaces the old one in the application's merged dictionaries at the same
 * position. SelectedLanguage and GetTranslation read whichever dictionary is current.
 */
using LordaNia.Helper;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace LordaNia.Model
{
	internal class AssemblyLanguage
	{
		#region Properties
		public string Name { get; private set; }
		/// <summary>
		/// Snapshot of the first dictionary's strings, taken once; every later build falls back to
		/// it, so a key missing from the chosen file keeps its original text.
		/// </summary>
		private Dictionary<string, string> DefaultEntries { get; set; }
		internal ResourceDictionary ResourceDictionary { get; private set; }
        /// <summary>
        /// Candidates for SetLanguage; while this list is empty, SetLanguage changes nothing
        /// because SelectBestLanguage returns null.
        /// </summary>
        internal List<LanguageMeta> AvailableLanguages { get; private set; } = new List<LanguageMeta>();
        /// <summary>
        /// After a switch this reports the meta that BuildTranslatedDictionary stored, which
        /// carries only AssemblyName when the loaded file had no meta.
        /// </summary>
        public LanguageMeta SelectedLanguage
        {
            get
			{
                if (ResourceDictionary == null)
                {
                    return null;
                }
                return InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource (ResourceDictionary);
            }
        }
		#endregion

		#region Constructors
        public AssemblyLanguage(ResourceDictionary resourceDictionary)
        {
            if (resourceDictionary == null)
            {
                throw new ArgumentNullException("resourceDictionary");
            }
            ResourceDictionary = resourceDictionary;
            LanguageMeta meta = InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(ResourceDictionary);
            if (string.IsNullOrEmpty(meta.AssemblyName))
            {
                throw new NullReferenceException("LanguageMeta has no AssemblyName in ResourceDictionary " + ResourceDictionary.Source.AbsoluteUri);
            }
            Name = meta.AssemblyName;
            DefaultEntries = GetDefaultEntries(ResourceDictionary);
        }
		#endregion

		#region GetTranslation
		public string GetTranslation (string key)
		{
            // A count of one or less means at most the meta entry is present; unknown keys also
            // give an empty string, while a non-string value gives null.
            if (string.IsNullOrWhiteSpace(key) || ResourceDictionary == null || ResourceDictionary.Count <= 1 || !ResourceDictionary.Contains(key)) {
                return string.Empty;
            }
            return ResourceDictionary[key] as string;
        }
        private static Dictionary<string, string> GetDefaultEntries(ResourceDictionary dictionary) {
            Dictionary<string, string> defaultDictionary = new Dictionary<string, string>();
            if (dictionary.Keys.Count > 1) {
                foreach (DictionaryEntry keyValuePair in dictionary) {
                    // Both meta key forms are skipped so the defaults hold only text; the casts
                    // throw InvalidCastException if a key or value is not a string.
                    if (!keyValuePair.Key.ToString().EndsWith(".LanguageMeta", StringComparison.InvariantCultureIgnoreCase) && !keyValuePair.Key.ToString().Equals("LanguageMeta", StringComparison.InvariantCultureIgnoreCase)) {
                        defaultDictionary.Add((string)keyValuePair.Key, (string)keyValuePair.Value);
                    }
                }
            }
            return defaultDictionary;
        }
		#endregion

		#region Update ResourceDictionary
		public void SetLanguage (string lang)
		{
			if (string.IsNullOrEmpty(lang)) {
				return;
			}
			if (ResourceDictionary == null)
			{
				return;
			}

            LanguageMeta meta = SelectBestLanguage(AvailableLanguages, lang);
			if (meta == null)
			{
				return;
			}
            ResourceDictionary selectedLanguageFileDictionary = GetSelectedDictionary(meta);
            ResourceDictionary newDictionary = BuildTranslatedDictionary(ResourceDictionary, meta, DefaultEntries, selectedLanguageFileDictionary);
            if (newDictionary == null)
            {
                return;
            }
            // Finding the old dictionary, replacing it and updating the field happen under one
            // shared lock, so the next switch looks up the dictionary that was just inserted.
            lock (Language.ApplicationCurrentMergeDictionariesLock)
            {
                if (Application.Current != null)
                {
                    int index = Application.Current.Resources.MergedDictionaries.IndexOf(ResourceDictionary);
                    if (index > -1)
                    {
                        // Replacing at the same index keeps its lookup precedence among merged
                        // dictionaries; if the old one is not found, nothing is inserted and only
                        // the field changes.
                        Application.Current.Resources.MergedDictionaries[index] = newDictionary;
                    }
                }
                ResourceDictionary = newDictionary;
            }
        }

        /// <summary>
        /// select best language
        /// if languages is empty: return null
        /// if lang is empty: return null
        /// 1) search for lang: if found return that
        /// 2) search for language without specialized country: if found return that
        /// 3) search for language without specialized parts: if found return that
        /// 4) search for english: if found return that
        /// 5) search for english without specialized parts: if found return that, else null
        /// </summary>
        /// <param name="list"></param>
        /// <param name="lang">Example "de-DE"</param>
        /// <returns></returns>
        private static LanguageMeta SelectBestLanguage(List<LanguageMeta> list, string lang) {
            if (list == null || list.Count <= 0) {
                return null;
            }
            if (string.IsNullOrEmpty(lang)) {
                return null;
            }
            LanguageMeta meta = list.Find((LanguageMeta p) => p.LanguageName == lang);
            if (meta != null) {
                return meta;
            }
            // Without a dash Split yields one part, so the bare-language step is skipped because
            // the exact match already covered it.
            string[] langParts = lang.Split('-');
            if (langParts.Length > 1) {
                meta = list.Find((LanguageMeta p) => p.LanguageName == langParts[0]);
                if (meta != null) {
                    return meta;
                }
            }
            // Example: asking for de-AT with de-DE and en listed fails the exact and bare de
            // searches, then takes de-DE through the de- prefix.
            meta = list.Find((LanguageMeta p) => p.LanguageName.StartsWith(langParts[0] + "-"));
            if (meta != null) {
                return meta;
            }
            meta = list.Find((LanguageMeta p) => p.LanguageName == "en");
            if (meta != null) {
                return meta;
            }
            // Returns null if no English entry exists either, which makes SetLanguage return
            // unchanged.
            return list.Find((LanguageMeta p) => p.LanguageName.StartsWith("en-"));
        }
        private static ResourceDictionary GetSelectedDictionary(LanguageMeta meta) {
            if (meta == null) {
                return null;
            }

            if (String.IsNullOrEmpty(meta.FilePath)) {
                // An empty path or a file deleted after listing throws instead of quietly keeping
                // the old language.
                throw new ApplicationException("The file path is not set for language " + meta.LanguageName + " in " + meta.AssemblyName);
            }
            if (!File.Exists(meta.FilePath)) {
                throw new ApplicationException("Language file was removed while program is running");
            }

            ResourceDictionary resourceDictionary = InternalLanguageHelper.LoadLanguageFilesAsResourceDictionary(meta.FilePath);
            if (resourceDictionary != null)
            {
                LanguageMeta metaObj = InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(resourceDictionary);
                if (metaObj != null)
                {
                    // The listed path is copied onto the parsed meta, so the meta later stored in
                    // the new dictionary still knows its file.
                    metaObj.FilePath = meta.FilePath;
                }
            }
            return resourceDictionary;
        }
        private ResourceDictionary BuildTranslatedDictionary(ResourceDictionary referencedDictionary, LanguageMeta meta, Dictionary<string, string> defaultDictionary, ResourceDictionary selectedLanguageFileDictionary) {
            if (referencedDictionary == null) {
                return null;
            }
            ResourceDictionary newDictionary = new ResourceDictionary();
            // Iterating the current dictionary fixes the key set; keys present only in the
            // language file are dropped.
            foreach (DictionaryEntry entry in referencedDictionary) {
                if (entry.Key.ToString().EndsWith(".LanguageMeta", StringComparison.InvariantCultureIgnoreCase) || entry.Key.ToString().Equals("LanguageMeta", StringComparison.InvariantCultureIgnoreCase)) {
                    LanguageMeta newMeta = new LanguageMeta
                    {
                        AssemblyName = meta?.AssemblyName
                    };
                    if (selectedLanguageFileDictionary != null)
                    {
                        LanguageMeta oldMeta = InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(selectedLanguageFileDictionary);
                        if (oldMeta != null)
                        {
                            // The loaded file's meta wins; the fresh object with just AssemblyName
                            // is kept only when the file has no meta.
                            newMeta = oldMeta;
                        }
                    }
                    newDictionary.Add(entry.Key, newMeta);
                } else {
                    string key = (string)entry.Key;
                    string value = ""; //default value, only relevant if not found in both selected and default
                    // Example: with default Ok = OK and file entry Ok = Okay the value is Okay;
                    // without it in the file it falls back to OK.
                    if (selectedLanguageFileDictionary != null && selectedLanguageFileDictionary.Contains(key)) {
                        value = selectedLanguageFileDictionary[key] as string;
                    } else if (defaultDictionary != null && defaultDictionary.ContainsKey(key))
                    {
                        value = defaultDictionary[key];
                    }
                    newDictionary.Add(entry.Key, value);
                }
            }
            return newDictionary;
        }
        #endregion

        public override string ToString () {
			return Name;
		}
	}
}
