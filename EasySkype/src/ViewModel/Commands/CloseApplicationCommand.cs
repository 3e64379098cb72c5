/*
 * Command that can always run and shuts the WPF application down with exit code 1.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EasySkype.ViewModel.Commands
{
    public class CloseApplicationCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Application.Current.Shutdown(1);
        }

        /// <summary>
        /// The accessors do nothing because CanExecute never changes, so no handlers need to be
        /// kept.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
    }
}
