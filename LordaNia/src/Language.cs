using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using LordaNia.Helper;
using LordaNia.Model;
using LordaNia.Interface;
using CytaLin.Commons.Interfaces;
using AlbeLix.Helper;

[assembly: NeutralResourcesLanguage("en")]
namespace LordaNia
{
	/// <summary>
	/// Keeps one AssemblyLanguage per assembly name. The main assembly's entry supplies Languages
	/// and SelectedLanguage; every entry is switched together by SetLanguageInternal.
	/// </summary>
	public class Language : ILanguage
	{
        /// <summary>
        /// The instance for the localized application information (start window title and version).
        /// </summary>
        private LocalizedAppInformationHelper _localizedAppInformationHelper;

        /// <summary>
        /// Is used as model for GUI
        /// </summary>
        private AssemblyLanguage _mainAssemblyLanguage;

        /// <summary>
        /// The main App language dictionary and optionally all dynamically loaded language files.
        /// </summary>
        private readonly Dictionary<string, AssemblyLanguage> _assemblyLanguages = new Dictionary<string, AssemblyLanguage>();

	    /// <summary>
	    /// When no main dictionary was found, this returns a fresh empty list on each call, so
	    /// callers never get null but anything added to that list is lost.
	    /// </summary>
	    public List<LanguageMeta> Languages => _mainAssemblyLanguage != null ?  _mainAssemblyLanguage.AvailableLanguages : new List<LanguageMeta>();

	    /// <summary>
	    /// Null until a main assembly dictionary has been found and a language set on it.
	    /// </summary>
	    public LanguageMeta SelectedLanguage => _mainAssemblyLanguage?.SelectedLanguage;

	    public event LanguageChanged LanguageChanged;

	    public event LanguageChanged InitializationFinished;

        /// <summary>
        /// Taken around additions to Application.Current's merged dictionaries in
        /// AddDynamicAssembly.
        /// </summary>
        internal static readonly object ApplicationCurrentMergeDictionariesLock = new object();

        private readonly ICytaLin _logger;

	    /// <summary>
	    /// Initializes a new instance of the <see cref="Language"/> class.
	    /// </summary>
	    /// <param name="logger">The logger.</param>
	    public Language(ICytaLin logger)
	    {
            _logger = logger;

            this.Init(null, null);
        }

	    /// <summary>
	    /// Initializes a new instance of the <see cref="Language" /> class.
	    /// Init with the specified language
	    /// </summary>
	    /// <param name="lang">The language. If null then default language will be used</param>
	    /// <param name="logger">The logger.</param>
	    /// <param name="mainProjectName">Assembly name of the main project (is may differ when library is used in other projects).</param>
	    public Language(string lang, ICytaLin logger, string mainProjectName = null)
		{
            _logger = logger;

            Init(lang, mainProjectName);
        }

        /// <summary>
        /// Initializes the the specified language.
        /// </summary>
        /// <param name="language"></param>
        /// <param name="mainProjectName">Assembly name of the main project (is may differ when library is used in other projects).</param>
        public void Init(string language, string mainProjectName)
        {
            // Begin initial language init
            var mainAssembly = Assembly.GetEntryAssembly();

            // SingleOrDefault throws if two loaded assemblies share this name; if none matches,
            // mainAssembly becomes null and no dictionaries are collected.
            if (!string.IsNullOrEmpty(mainProjectName))
                mainAssembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly => assembly.GetName().Name == mainProjectName);

            // Without a WPF Application or a main assembly nothing is collected, Languages stays
            // empty and GetBestInitialLanguage returns null, leaving the culture unchanged.
            if (Application.Current != null && mainAssembly != null)
            {
                // Get and store main App language files name and dictionary
                _localizedAppInformationHelper = new LocalizedAppInformationHelper();
                // Throws ApplicationException when the main assembly has no "<name>.g.resources"
                // stream.
                _localizedAppInformationHelper.Init(mainAssembly);

                var mainAppLanguageFilesResDic = GetMainAppLanguageDictionary(mainAssembly);
                if (mainAppLanguageFilesResDic != null)
                {
                    // Init model
                    _mainAssemblyLanguage = new AssemblyLanguage(mainAppLanguageFilesResDic);
                    // The main entry must be registered before the referenced scan, which skips
                    // the main dictionary by reference; a second Add with the same name throws.
                    _assemblyLanguages.Add(_mainAssemblyLanguage.Name, _mainAssemblyLanguage);
                }

                // Get referenced assembly language files
                FillAssemblyLanguagesFromReferencedLanguageDictionaries(_assemblyLanguages, _mainAssemblyLanguage);

                // Filling Languages with all available language files
                FillAssemblyLanguagesWithLanguageFiles(GetLangDir(), _assemblyLanguages);
            }

            // Set Culture and Language, if available translation is found.
            language = string.IsNullOrWhiteSpace(language) ? GetBestInitialLanguage() : language;

            // Runs once per process: the init path calls OverrideMetadata, and WPF throws when
            // metadata for the same type is overridden twice, so a second Init call fails here.
            SetThreadCulture(language, true);

            // Set the initial language without triggering the language changed event
            var selectedLanguage = SetLanguageInternal(language, false);

            // Fires even when no language could be selected, with a null argument.
            OnInitializationFinished(selectedLanguage);
            // End initial language init
        }

        /// <summary>
        /// Add additional references dynamically by code
        /// your resource file must be inside the format
        /// PROJECTNAME/Resources/Languages/Language.xaml
        /// PROJECTNAME/Resources/Languages/Language-en.xaml
        /// 
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="languageFileDirectory">The language file directory. If is null, he will use the apps setting was set before.</param>
        /// <exception cref="System.ArgumentNullException">assembly</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">LanguageMeta object not found in referenced ResourceDictionary</exception>
        public void AddDynamicAssembly(Assembly assembly, string languageFileDirectory = null)
        {
	        // Changes nothing before the argument and the dictionary's metadata are checked.
	        if (assembly == null)
		        throw new ArgumentNullException(nameof(assembly));

			var assemblyName = assembly.GetName().Name;
	        var assemblyResourceDictionary = new ResourceDictionary();
	        // The pack URI fixes the location to Resources/Languages/Language.xaml in that
	        // assembly; setting Source loads it at once and throws if the resource is missing.
	        assemblyResourceDictionary.Source = new Uri("pack://application:,,,/" + assemblyName + ";component/Resources/Languages/Language.xaml");

	        if (InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(assemblyResourceDictionary) == null)
		        throw new KeyNotFoundException("LanguageMeta object not found in referenced ResourceDictionary");

            var assemblyLanguage = new AssemblyLanguage(assemblyResourceDictionary);

            // Skip already added assemblies
            if (_assemblyLanguages.ContainsKey(assemblyLanguage.Name))
                return;

            // A missing or empty directory falls back to BaseDirectory\Assets\Languages.
            if (string.IsNullOrEmpty(languageFileDirectory) || !Directory.Exists(languageFileDirectory))
                languageFileDirectory = GetLangDir();

            // Filling all language files inside own assembly model 
            FillAssemblyLanguagesWithLanguageFiles(languageFileDirectory, new Dictionary<string, AssemblyLanguage> { { assemblyLanguage.Name, assemblyLanguage } });

            // Add model to gloabel available references
            _assemblyLanguages.Add(assemblyLanguage.Name, assemblyLanguage);

            // The dictionary is merged only after the model has been registered, so GetTranslation
            // can already find the assembly.
            lock (ApplicationCurrentMergeDictionariesLock)
            {
                var application = Application.Current;
                if (application != null)
                {
                    application.Resources.MergedDictionaries.Add(assemblyResourceDictionary);
                }
            }

            // The new assembly follows the current selection; before any language is selected it
            // keeps its own default.
            if (SelectedLanguage != null)
                assemblyLanguage.SetLanguage(SelectedLanguage.LanguageName);
		}
		
		/// <summary>
		/// Sets the language of the UI
		/// </summary>
		/// <param name="lang">The language instance. If null then defualt language will be used</param>
		/// <returns>null if OK, Error otherwise</returns>
		public async Task<LanguageMeta> SetLanguage(LanguageMeta lang)
		{
			// A null meta becomes a null name, which picks the best initial language.
			return await SetLanguage(lang?.LanguageName);
		}

		/// <summary>
		/// Sets the language of the UI
		/// </summary>
		/// <param name="lang">The language name</param>
		/// <returns></returns>
		public async Task<LanguageMeta> SetLanguage(string lang)
		{
			// The work runs on a thread-pool thread, so culture and window changes are marshalled
			// to the GUI thread inside SetThreadCulture.
			return await Task<LanguageMeta>.Factory.StartNew(() =>
			{
			    try
		        {
                    // GetBestInitialLanguage can still return null when no languages exist; the
                    // culture is then left alone and all assemblies get a null language.
                    if (lang == null)
                    {
                        lang = GetBestInitialLanguage();
                    }

                    // Prevent from triggering LanguageChanged event multiple times
					if (SelectedLanguage?.LanguageName == lang)
						return SelectedLanguage;

                    SetThreadCulture(lang, false);

                    return SetLanguageInternal(lang);
                }
			    catch (TaskCanceledException)
			    {
			        // Only cancellation is turned into a null result; any other exception faults
			        // the returned task.
			        return null;
			    }
			});
		}

        /// <summary>
        /// Get the translated text
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetTranslation(string assemblyName, string key)
        {
            // A missing assembly or key yields an empty string, never null.
            if (string.IsNullOrWhiteSpace(assemblyName) || string.IsNullOrWhiteSpace(key) || _assemblyLanguages.Count == 0)
                return string.Empty;

            if (_assemblyLanguages.ContainsKey(assemblyName) == false)
                return string.Empty;

            // The assembly name must match the registered name exactly, with the dictionary's
            // default case-sensitive comparer.
            return _assemblyLanguages[assemblyName].GetTranslation(key);
        }

        /// <summary>
        /// Searches every assembly and returns the first non-empty translation. If several
        /// assemblies define the key, the winner depends on dictionary enumeration order, which
        /// Dictionary does not guarantee.
        /// </summary>
        public string GetTranslation(string key)
        {
            if (string.IsNullOrWhiteSpace(key) || _assemblyLanguages.Count == 0)
                return string.Empty;

            foreach (var item in _assemblyLanguages)
            {
                if (item.Value != null)
                {
                    var translation = item.Value.GetTranslation(key);

                    if (!string.IsNullOrEmpty(translation))
                    {
                        return translation;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the directory of the language files.
        /// </summary>
        /// <returns></returns>
        private string GetLangDir()
        {
            // Example: with a base directory of C:\App this gives C:\App\Assets\Languages.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Languages");
        }

        /// <summary>
        /// The language information dictionaries are included with specific file-end: *.lang
        /// They contain a metaInfos entry, wich are used to build the AvailableLanguages inside of LanguageMetaHelper
        /// </summary>
        private void FillAssemblyLanguagesWithLanguageFiles(string langDir, Dictionary<string, AssemblyLanguage> assemblyLanguages)
        {
            // A missing directory is not an error; the assemblies simply get no file languages.
            if (string.IsNullOrEmpty(langDir) || !Directory.Exists(langDir))
                return;

            // Only the top-level directory is searched, not subfolders.
            var files = Directory.GetFiles(langDir, "*.lang");
            if (files.Length == 0)
                return;

            foreach (var filePath in files)
            {
	            // Each file is wrapped separately, so one unreadable file is logged and the
	            // remaining files still load.
	            try
                {
		            var resourceDictionary = InternalLanguageHelper.LoadLanguageFilesAsResourceDictionary(filePath);
		            if (resourceDictionary == null)
			            continue;

		            var languageMeta = InternalLanguageHelper.GetLanguageMetaObjectFromLanguageResource(resourceDictionary);
		            if (languageMeta == null)
			            continue;

		            // We know used file path in meta information as well
		            languageMeta.FilePath = filePath;

                    // Language settings must be placed in the same namespace with the same values as the referenced language files within the xaml code
		            if (assemblyLanguages != null && assemblyLanguages.ContainsKey(languageMeta.AssemblyName))
		            {
			            // Files whose AssemblyName is not in the given dictionary are dropped. Two
			            // files for the same language are both added.
			            assemblyLanguages[languageMeta.AssemblyName].AvailableLanguages.Add(languageMeta);
		            }
	            }
	            catch (Exception e)
	            {
				    _logger?.Error("Error loading language file: " + filePath);
                    _logger?.Error(e);
                }
            }
        }

        /// <summary>
        /// Requires Application.Current; it is only called inside Init's null check.
        /// </summary>
        private static void FillAssemblyLanguagesFromReferencedLanguageDictionaries(Dictionary<string, AssemblyLanguage> assemblyLanguages, AssemblyLanguage mainAssemblyLanguage)
        {
            // Detecting all references Language.xaml resource dictionaries
			// PROJECTNAME/Resources/Languages/Language.xaml
			var referencedLanguageResourceDictionaries = Application.Current.Resources.MergedDictionaries.Where(rd => rd.Source != null && rd.Source.ToString().EndsWith("/Language.xaml", StringComparison.InvariantCultureIgnoreCase)).ToList();

            // Matches any merged dictionary whose URI ends in /Language.xaml, case-insensitively,
            // including those of dynamically added assemblies.
            if (referencedLanguageResourceDictionaries.Count > 0)
            {
                foreach (var referencedLanguageResourceDic in referencedLanguageResourceDictionaries)
                {
                    // Reference comparison: only the exact instance already used for the main
                    // model is skipped.
                    if (mainAssemblyLanguage != null && mainAssemblyLanguage.ResourceDictionary == referencedLanguageResourceDic)
                    {
                        continue;
                    }

                    var assemblyLanguage = new AssemblyLanguage(referencedLanguageResourceDic);
                    // Throws ArgumentException if two dictionaries report the same Name, or one
                    // reports the main assembly's name from a different instance.
                    assemblyLanguages.Add(assemblyLanguage.Name, assemblyLanguage);
                }
            }
		}

        /// <summary>
        /// The language information dictionaries contains a metaInfos entry, wich are used to build the AvailableLanguages inside of LanguageMetaHelper
        /// </summary>
        private static ResourceDictionary GetMainAppLanguageDictionary(Assembly mainAssembly)
        {
            string mainAssemblyName = mainAssembly.GetName().Name;

            // Exact, case-sensitive URI comparison. A main dictionary referenced by a differently
            // written URI is not found here, but is still picked up by the case-insensitive
            // referenced scan.
            return Application.Current.Resources.MergedDictionaries.FirstOrDefault(dic => dic.Source != null && dic.Source.ToString() == "pack://application:,,,/" + mainAssemblyName + ";component/Resources/Languages/Language.xaml");
        }

        /// <summary>
        /// Occurs when [initialization finished].
        /// </summary>
        /// <param name="selectedLanguage">The selected language.</param>
        private void OnInitializationFinished(LanguageMeta selectedLanguage)
        {
            if (selectedLanguage != null)
                _logger?.Info($"Language initialization completed. LanguageName: {selectedLanguage.LanguageName}");
            else
                _logger?.Info("Language initialization completed. \"selectedLanguage\" was null.");

            // Handlers always run on the GUI thread, even when called from SetLanguage's pool
            // thread.
            ViewHelper.ExecuteOnGuiThread(() => InitializationFinished?.Invoke(selectedLanguage));
		}

        /// <summary>
        /// Called when [language changed].
        /// </summary>
        /// <param name="selectedLanguage">The selected language.</param>
        private void OnLanguageChanged(LanguageMeta selectedLanguage)
        {
            if (selectedLanguage != null)
                _logger?.Info($"Language change initiated. LanguageName: {selectedLanguage.LanguageName}");
            else
                _logger?.Info("Language change initiated. \"selectedLanguage\" was null.");

            // Handlers run on the GUI thread after every assembly has switched, so
            // SelectedLanguage is already the new value.
            ViewHelper.ExecuteOnGuiThread(() => this.LanguageChanged?.Invoke(selectedLanguage));
        }


        /// <summary>
        /// Set CurrentCulture and CurrentUICulture to new CultureInfo object created by given lang
        /// or by default language if lang is null
        /// </summary>
        /// <param name="lang">Language Code like en-US</param>
        /// <param name="isInitProgress"></param>
        private void SetThreadCulture(string lang, bool isInitProgress)
        {
            // new CultureInfo throws CultureNotFoundException for a name it does not know. An
            // empty name keeps the calling thread's culture, which is only used for the init
            // metadata below.
            var cultureInfo = string.IsNullOrEmpty(lang) ? Thread.CurrentThread.CurrentCulture : new CultureInfo(lang);

            // set culture only in a program driven way and in parallel to hardware / os defaults
            if (!string.IsNullOrEmpty(lang))
            {
                // The culture is set on the GUI thread, because setting it on the pool thread that
                // runs SetLanguage would not reach the UI.
                ViewHelper.ExecuteOnGuiThread(() =>
                {
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;

                    if (Application.Current?.MainWindow != null)
                    {
                        // Only the main window's Language is updated; other open windows keep
                        // theirs.
                        Application.Current.MainWindow.Language = XmlLanguage.GetLanguage(cultureInfo.IetfLanguageTag);
                    }
                });
            }

            if (isInitProgress)
            {
                // For initial start, we have to change the default and modified culture/language
                FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(cultureInfo.IetfLanguageTag)));

                // Run derives from FrameworkContentElement, not FrameworkElement, so text runs
                // need their own default language.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(Run),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(cultureInfo.IetfLanguageTag)));
            }
        }
		
		/// <summary>
		/// Sets the language and triggers the event language changed
		/// </summary>
		/// <param name="lang">The language to change</param>
		/// <param name="invokeLanguageChangedEvent"></param>
		private LanguageMeta SetLanguageInternal(string lang, bool invokeLanguageChangedEvent = true)
		{
            // Initial culture to detect languages
            _localizedAppInformationHelper?.SetLocalizedInformationLanguage(lang);

            // Main Assemblys language container
            foreach (var assemblyLanguage in _assemblyLanguages.Values)
            {
                // Every registered assembly is switched, including ones added later with
                // AddDynamicAssembly.
                assemblyLanguage.SetLanguage(lang);
            }

		    // False only during Init, which reports through InitializationFinished instead.
		    if (invokeLanguageChangedEvent)
		        OnLanguageChanged(SelectedLanguage);

            return SelectedLanguage;
        }

        /// <summary>
        /// Get the the best language by using CurrentCulture and available language
        /// If there is no information on the language, a new one is suggested based on available ressources 
        /// If there is no information (yet) we use english or the first resource file's language
        /// </summary>
        /// <returns>The initial language code or null</returns>
		private string GetBestInitialLanguage()
		{
            // Uses the calling thread's culture, which during SetLanguage is a pool thread's.
            var desiredCulture = CultureInfo.CurrentCulture;
            var availableLanguages = Languages;

            if (availableLanguages == null || availableLanguages.Count <= 0)
            {
                _logger?.Info("No suitable translation has been found.");
                return null;
            }

            // Select language by SystemCulture
            var language = availableLanguages.Find(p => p.LanguageName == desiredCulture.Name);

            // Follow the culture structure, if specified languages not found  de-DE -> de
            if (language == null)
            {
                // Example: with only "de" and "en" available, "de-AT" finds no exact match, then
                // "de" matches via the first part.
                var langParts = desiredCulture.Name.Split('-');

                _logger?.Info($"Guessing best translation for: {desiredCulture.Name}");

                if (langParts.Length > 0)
                    language = availableLanguages.Find(p => p.LanguageName == langParts[0]);

                // Initial english fallback
                if (language == null)
                    language = availableLanguages.Find(p => p.LanguageName.Equals("en", StringComparison.InvariantCultureIgnoreCase));

                // Used only when no neutral "en" exists; en-US is not preferred over en-GB,
                // whichever comes first wins.
                if (language == null)
                    language = availableLanguages.Find(p => p.LanguageName.Equals("en-US", StringComparison.InvariantCultureIgnoreCase) || p.LanguageName.Equals("en-GB", StringComparison.InvariantCultureIgnoreCase));

                // Fallback to the first available language
                if (language == null)
                    language = availableLanguages[0];
            }


			// language is never null here: the list has at least one entry and the last fallback
			// takes the first one.
			_logger?.Info($"Using following language: {language.LanguageName}");
            return language.LanguageName;
		}

        /// <summary>
        /// Determines whether the language is german.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the language is german; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGermanSelected
	    {
	        get
	        {
                // A case-insensitive prefix test, so "de", "de-DE" and "de-CH" all count as
                // German.
                if (SelectedLanguage != null && !string.IsNullOrEmpty(SelectedLanguage.LanguageName) && SelectedLanguage.LanguageName.StartsWith("de", StringComparison.OrdinalIgnoreCase))
                    return true;

                return false;
            }
	    }
    }
}
