/*
 * Backs the add and edit contact dialog. It wraps the given contact, or a new empty one when null
 * is passed, and validates it when a dialog button is clicked. On failure it sets Error from a
 * resource string and returns false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AlbeLix.ViewModels;
using PritaNix.Controls.Dialogs.AbMessageBox.Interfaces;

namespace EasySkype.ViewModel.ViewModels
{
    public class UserDetailsControlViewModel :  BaseViewModel, IAbMessageBoxValidationAtButtonClick
    {
        /// <summary>
        /// Contacts that already exist, used only for the duplicate-name check.
        /// </summary>
        private List<ContactViewModel> _contactList;
        private string _error;

        public UserDetailsControlViewModel(ContactViewModel contact, List<ContactViewModel> contactList)
        {
            Contact = contact;
            if (Contact == null)
            {
                Contact = new ContactViewModel();
            }
            _contactList = contactList;
        }

        public ContactViewModel Contact { get; }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value; 
                InvokePropertyChanged(nameof(Error));
            }
        }

        /// <summary>
        /// Only OK and Yes are checked, so Cancel or No always passes.
        /// </summary>
        public bool Validate(MessageBoxResult result)
        {
            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
            {
                if (string.IsNullOrEmpty(Contact.SkypeName))
                {
                    Error = Application.Current?.TryFindResource("EasySkype.UserDetailsControl.SkypeNameRequired") as string;
                    return false;
                }

                if (_contactList.Count > 0)
                {
                    // Skips the edited contact by reference, so saving without renaming passes.
                    // string.Equals compares ordinally and case-sensitively: with "anna" in the
                    // list, "anna" is rejected but "Anna" is accepted.
                    var sameSkypeNameContacts = _contactList.Where(p => p != Contact && p.SkypeName.Equals(Contact.SkypeName)).ToList();
                    if (sameSkypeNameContacts != null && sameSkypeNameContacts.Count > 0)
                    {
                        Error = Application.Current?.TryFindResource("EasySkype.UserDetailsControl.SkypeNameDuplicate") as string;
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
