/*
 * Handler signature taking a LanguageMeta, shared by both ILanguage events.
 */
using LordaNia.Model;


namespace LordaNia
{
    public delegate void LanguageChanged(LanguageMeta newLanguage);
}
