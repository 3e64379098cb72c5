/*
 * View model for the main window, holding the contact list, the screen currently shown and which
 * advertisement banner is visible. The constructor loads contacts from the JSON file, switches to
 * the welcome screen when there are none, and picks a banner that is either fixed by
 * AdvertisementToShow or alternates between starts and every 10 seconds. Adding, editing and
 * deleting contacts goes through modal dialogs, and each confirmed change rewrites the whole
 * contacts file, or deletes it once the list is empty. A static lock serializes file access. Calls
 * go to Skype as skype: URIs, and a launch failure shows an error dialog that offers the tutorial.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using AlbeLix.Commands;
using AlbeLix.Helper;
using AlbeLix.ViewModels;
using AbDefault;
using PritaNix.Controls.Dialogs.AbMessageBox;
using PritaNix.Controls.Dialogs.AbMessageBox.Enums;
using LordaNia;
using DrabeRex;
using EasySkype.Model;
using EasySkype.View.Controls;
using EasySkype.View.Windows;

namespace EasySkype.ViewModel.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as YSD, the enum's first value.
        /// </summary>
        private AdvertisementView _selectedAdvertisementView;

        /// <summary>
        /// Screen shown before the most recent SelectedView change, and CloseSettings returns to
        /// it.
        /// </summary>
        private View _lastView;

        /// <summary>
        /// Static, so every instance shares it while reading or writing the contacts file.
        /// </summary>
        protected static readonly object Lock = new object();

        private View _selectedView = View.Contacts;

        /// <summary>
        /// Every item gets the shared call, edit and delete commands through ConnectWithCommands
        /// before it is added.
        /// </summary>
        public ObservableCollection<ContactViewModel> Contacts  { get; } = new ObservableCollection<ContactViewModel>();

        public MainViewModel()
        {
            StartCommand = new RelayCommand(Start);
            AddContactCommand = new RelayCommand(AddContact);
            TestConnectionCommand = new RelayCommand(TestConnection);
            ShowSettingsCommand = new RelayCommand(ShowSettings);
            CloseSettingsCommand = new RelayCommand(CloseSettings);
            EditContactCommand = new RelayCommandGeneric<ContactViewModel>(EditContact);
            CallContactCommand = new RelayCommandGeneric<ContactViewModel>(CallContact);
            DeleteContactCommand = new RelayCommandGeneric<ContactViewModel>(DeleteContact);

            ShowYsdAdvertismentCommand = new RelayCommand(ShowYsdAdvertisment);
            ShowPreventionAdvertismentCommand = new RelayCommand(ShowPreventionAdvertisment);
            ShowTutorialCommand = new RelayCommand(ShowTutorial);
            ShowSkypePageCommand = new RelayCommand(ShowSkypePage);
            ShowWelcomeScreenCommand = new RelayCommand(ShowWelcomeScreen);

            // Has to run before the Count check below, which decides whether the welcome screen is
            // shown.
            LoadContacts();

            if (Contacts.Count == 0)
            {
                SelectedView = View.Welcome;
            }

            // Values 1 and 2 fix the banner. Any other value, including the default 0, selects
            // rotation and starts the timer.
            if (App.Settings.AdvertisementToShow == 1)
            {
                SelectedAdvertisementView = AdvertisementView.Prevention;
            }
            else if (App.Settings.AdvertisementToShow == 2)
            {
                SelectedAdvertisementView = AdvertisementView.YSD;
            }
            else
            {
                if (!App.Settings.LastAdvertisement.HasValue)
                {
                    Random random = new Random();
                    // The upper bound is exclusive, so this yields 1 or 2.
                    App.Settings.LastAdvertisement = random.Next(1, 3);
                }

                // Alternates across starts. A stored 2 shows Prevention and stores 1, while a
                // stored 1 keeps the default YSD and stores 2, so the next start shows Prevention.
                if (App.Settings.LastAdvertisement == 2)
                {
                    SelectedAdvertisementView = AdvertisementView.Prevention;
                    App.Settings.LastAdvertisement = 1;
                    App.Settings.Save();
                }
                else
                {
                    App.Settings.LastAdvertisement = 2;
                    App.Settings.Save();
                }

                // A System.Timers.Timer raises Elapsed on a thread-pool thread, so the banner
                // flips every 10000 ms off the UI thread.
                Timer timer = new Timer();
                timer.Elapsed += OnTimedEvent;
                timer.Interval = 10000;
                timer.Enabled = true;
            }

            // Not awaited. The constructor has already read AdvertisementToShow above, so a value
            // saved by this download affects only a later start.
            AdvertisementControllingChecker.DownloadAndCheckAdvertisementControllingFile();
        }

        /// <summary>
        /// Toggles between the two banners and raises the change notification from the timer's
        /// thread.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            if (SelectedAdvertisementView == AdvertisementView.Prevention)
            {
                SelectedAdvertisementView = AdvertisementView.YSD;
            }
            else
            {
                SelectedAdvertisementView = AdvertisementView.Prevention;
            }
        }


        public RelayCommand ShowSettingsCommand { get; }
        public RelayCommand CloseSettingsCommand { get; }

        public RelayCommand TestConnectionCommand { get; }
        public RelayCommand ShowYsdAdvertismentCommand { get; }
        public RelayCommand ShowPreventionAdvertismentCommand { get; }
        public RelayCommand ShowTutorialCommand { get; }
        public RelayCommand ShowSkypePageCommand { get; }

        public RelayCommand ShowWelcomeScreenCommand { get; }

        public RelayCommand StartCommand { get; }

        public RelayCommand AddContactCommand { get; }
        public RelayCommandGeneric<ContactViewModel> EditContactCommand { get; }
        public RelayCommandGeneric<ContactViewModel> CallContactCommand { get; }
        public RelayCommandGeneric<ContactViewModel> DeleteContactCommand { get; }

        public View SelectedView
        {
            get
            {
                return _selectedView;
            }
            // There is no equality check, so assigning the current screen again also overwrites
            // _lastView with that same screen. IsHelpButtonVisible is notified too, because it
            // depends on _selectedView.
            set
            {
                _lastView = _selectedView;
                _selectedView = value;
                InvokePropertyChanged(nameof(SelectedView));
                InvokePropertyChanged(nameof(IsHelpButtonVisible));
            }
        }

        public AdvertisementView SelectedAdvertisementView
        {
            get
            {
                return _selectedAdvertisementView;
            }
            set
            {
                _selectedAdvertisementView = value;
                InvokePropertyChanged(nameof(SelectedAdvertisementView));
            }
        }


        /// <summary>
        /// The help button shows only on the contact list.
        /// </summary>
        public bool IsHelpButtonVisible => _selectedView == View.Contacts;


        /// <summary>
        /// With at least one contact it switches to the list, otherwise it opens the add-contact
        /// dialog.
        /// </summary>
        private async void Start(object obj)
        {
            if (Contacts != null && Contacts.Count > 0)
            {
                SelectedView = View.Contacts;
                return;
            }

            AddContact(obj);
        }

        /// <summary>
        /// The dialog gets a copy of the current list for its duplicate-name check. On OK the new
        /// contact is wired to the commands, appended and saved, and the welcome screen gives way
        /// to the list.
        /// </summary>
        private async void AddContact(object obj)
        {
            UserDetailsControl control = new UserDetailsControl();
            var contactView = new UserDetailsControlViewModel(null, Contacts.ToList());
            control.DataContext = contactView;

            var result = await AbMessageBox.ShowInternalAsync(control, null, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                ConnectWithCommands(contactView.Contact);
                Contacts.Add(contactView.Contact);
                SaveContacts();

                if (SelectedView == View.Welcome)
                {
                    SelectedView = View.Contacts;
                }
            }
        }

        /// <summary>
        /// The dialog view model keeps the passed instance and edits it in place, so OK only needs
        /// to save the file.
        /// </summary>
        private async void EditContact(ContactViewModel contact)
        {
            UserDetailsControl control = new UserDetailsControl();
            var contactView = new UserDetailsControlViewModel(contact, Contacts.ToList());
            control.DataContext = contactView;

            var result = await AbMessageBox.ShowInternalAsync(control, null, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                SaveContacts();
            }
        }

        /// <summary>
        /// A Win32Exception from opening the skype: URI is logged as Skype not being found and
        /// shown to the user.
        /// </summary>
        private async void CallContact(ContactViewModel contact)
        {
            try
            {
                SkypeHelper.PerformCall(contact.SkypeName);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                AbstractApplication.Log.Error("Skype not found", e);
                await ShowSkypeErrorMessage();
            }
        }

        private async void TestConnection(object obj)
        {
            try
            {
                SkypeHelper.PerformTestCall();
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                AbstractApplication.Log.Error("Skype not found", e);
                await ShowSkypeErrorMessage();
            }
        }

        /// <summary>
        /// The message text comes from the application resources, and answering Yes opens the
        /// tutorial page.
        /// </summary>
        private async Task ShowSkypeErrorMessage()
        {
            var result = await AbMessageBox.ShowInternalAsync(Application.Current?.TryFindResource("EasySkype.WelcomeSceen.SkypeErrorMessage") as string, null, MessageBoxButton.YesNo, AbMessageBoxImage.Error);
            if (result == MessageBoxResult.Yes)
            {
                ShowTutorial(null);
            }
        }

        /// <summary>
        /// Removes the contact and rewrites the file only after the user confirms with Yes.
        /// </summary>
        private async void DeleteContact(ContactViewModel contact)
        {
            var result = await AbMessageBox.ShowInternalAsync("Soll der Kontakt wirklich gelöscht werden?", null, MessageBoxButton.YesNo, AbMessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                Contacts.Remove(contact);
                SaveContacts();
            }
        }

        private void ShowSettings(object obj)
        {
            SelectedView = View.Settings;
        }

        /// <summary>
        /// Returns to whatever screen was shown before Settings.
        /// </summary>
        private void CloseSettings(object obj)
        {
            SelectedView = _lastView;
        }

        /// <summary>
        /// Records a local telemetry event, then opens a modal window owned by the main window.
        /// </summary>
        private void ShowYsdAdvertisment(object obj)
        {
            DrabeRexFacade.AddLocalEventTelemetry("advertisement", "ysd_banner_clicked", false);

            var w = new YsdAdvertisementWindow
            {
                Owner = Application.Current?.MainWindow
            };
            w.ShowDialog();
        }

        /// <summary>
        /// Same flow as the YSD banner, with its own telemetry event name.
        /// </summary>
        private void ShowPreventionAdvertisment(object obj)
        {
            DrabeRexFacade.AddLocalEventTelemetry("advertisement", "prevention_banner_clicked", false);

            var w = new PreventionAdvertisementWindow
            {
                Owner = Application.Current?.MainWindow
            };
            w.ShowDialog();
        }

        private void ShowWelcomeScreen(object obj)
        {
            SelectedView = View.Welcome;
        }


        private void ShowTutorial(object obj)
        {
            InternetHelper.OpenUrl("https://www.publisher.example/videos/skype-tutorial.html");
        }

        private void ShowSkypePage(object obj)
        {
            InternetHelper.OpenUrl("https://www.publisher.example/download/skype.html");
        }

        /// <summary>
        /// A missing file leaves the list empty. Otherwise each deserialized Contact is wrapped,
        /// wired to the commands and added.
        /// </summary>
        private void LoadContacts()
        {
            lock (Lock)
            {
                if (!File.Exists(PathHelper.ContactFilePath))
                {
                    return;
                }

                var contacts = SerializationHelper.JsonDeserializeFromFile<List<Contact>>(PathHelper.ContactFilePath);
                foreach (var contact in contacts)
                {
                    var contactView = new ContactViewModel(contact);
                    ConnectWithCommands(contactView);
                    Contacts.Add(contactView);
                }
            }
        }

        /// <summary>
        /// Writes the whole file from the current collection, or deletes the file when no contacts
        /// remain, so the next LoadContacts finds nothing.
        /// </summary>
        private void SaveContacts()
        {
            var contacts = Contacts.Select(x => x.Contact).ToList();

            if (contacts == null || contacts.Count == 0)
            {
                lock (Lock)
                {
                    File.Delete(PathHelper.ContactFilePath);
                }
            }
            else
            {
                lock (Lock)
                {
                    SerializationHelper.JsonSerializeToFile(contacts, PathHelper.ContactFilePath);
                }
            }
        }

        /// <summary>
        /// Gives each row the shared commands, so its buttons call back into this view model with
        /// that contact.
        /// </summary>
        private void ConnectWithCommands(ContactViewModel contact)
        {
            contact.CallCommand = CallContactCommand;
            contact.EditCommand = EditContactCommand;
            contact.DeleteCommand = DeleteContactCommand;
        }
    }


    /// <summary>
    /// Screens the main window can switch between.
    /// </summary>
    public enum View
    {
        Welcome,
        Contacts,
        Settings
    }

    /// <summary>
    /// Banners; YSD is value 0 and so the default of _selectedAdvertisementView.
    /// </summary>
    public enum AdvertisementView
    {
        YSD,
        Prevention
    }
}
