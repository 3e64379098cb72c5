/*
 * Exposes the available languages and the selected language of a Language instance for data
 * binding. Setting CurrentLanguage starts an asynchronous language switch. The LanguageChanged
 * event then raises a CurrentLanguage change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using LordaNia.Model;
using CytaLin.Commons.Interfaces;

namespace LordaNia.ViewModels
{
    public class LanguageViewModel : INotifyPropertyChanged
    {
        private readonly Language _language;
        private readonly ICytaLin _logger;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageViewModel" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="language">The language.</param>
        public LanguageViewModel(ICytaLin logger, Language language)
        {
            _logger = logger;

            _language = language;
            // The view model subscribes to the event so that changes made elsewhere, as well as
            // those made through the setter, reach the UI.
            _language.LanguageChanged += ReferenceOnLanguageChanged;

            UpdateLanguages();
            UpdateCurrentLanguage();
        }

        private void ReferenceOnLanguageChanged(LanguageMeta newLanguage)
        {
            UpdateCurrentLanguage();
        }

        /// <summary>
        /// Updates the available languages (Notify UI)
        /// </summary>
        private void UpdateLanguages()
        {
            // This is raised only in the constructor, so languages added after construction are
            // not announced.
            OnPropertyChanged(nameof(Languages));
        }

        /// <summary>
        /// Updates the current language (Notify UI)
        /// </summary>
        private void UpdateCurrentLanguage()
        {
            OnPropertyChanged(nameof(CurrentLanguage));
        }

        public LanguageMeta CurrentLanguage
        {
            get
            {
                return _language?.SelectedLanguage;
            }
            set
            {
                if (value == null)
                    return;

                // The returned task is not awaited, so the setter returns at once. The getter
                // keeps the old value until LanguageChanged fires, and it does not fire if the
                // name equals the current selection.
                _language?.SetLanguage(value.LanguageName).ContinueWith(
                    result =>
                    {
                        // Because of OnlyOnFaulted, this runs only on failure, and the exception
                        // is logged.
                        if (result.Exception != null)
                            _logger?.Error("Error while setting language in LanguageViewModel.", result.Exception);
                    }
                    , TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Gets the available languages
        /// </summary>
        [XmlIgnore]
        public List<LanguageMeta> Languages
        {
            get
            {
                return _language?.Languages;
            }
        }


        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
