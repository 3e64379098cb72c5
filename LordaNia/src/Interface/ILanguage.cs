/*
 * Contract for a language service: initialize with a language name, register more assemblies with
 * optional language directories, switch by meta or by name asynchronously, look up a translation
 * per assembly, and expose LanguageChanged and InitializationFinished events.
 */
using LordaNia.Model;

using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace LordaNia.Interface {
    public interface ILanguage {
        event LanguageChanged LanguageChanged;
        event LanguageChanged InitializationFinished;
        List<LanguageMeta> Languages { get; }
        LanguageMeta SelectedLanguage { get; }
        bool IsGermanSelected { get; }
        void Init(string language, string mainProjectName = null);
        void AddDynamicAssembly(Assembly assembly, string languageFileDirectory = null);
        Task<LanguageMeta> SetLanguage(LanguageMeta lang);
        Task<LanguageMeta> SetLanguage(string lang);
        string GetTranslation(string assemblyName, string key);
    }
}
