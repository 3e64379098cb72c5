using System.Windows.Input;
using AlbeLix.ViewModels;
using EasySkype.Model;

namespace EasySkype.ViewModel.ViewModels
{
    /// <summary>
    /// One contact of the list, with the commands its buttons run.
    /// </summary>
    public class ContactViewModel : BaseViewModel
    {
        public ContactViewModel() : this(new Contact())
        {
        }

        public ContactViewModel(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; }

        public string SkypeName
        {
            get { return Contact.SkypeName; }
            set
            {
                Contact.SkypeName = value;
                InvokePropertyChanged(nameof(SkypeName));
            }
        }

        public string DisplayName
        {
            get { return Contact.DisplayName; }
            set
            {
                Contact.DisplayName = value;
                InvokePropertyChanged(nameof(DisplayName));
            }
        }

        public ICommand CallCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
    }
}
