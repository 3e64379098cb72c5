using System.Windows;

namespace PritaNix.Controls.Dialogs.AbMessageBox.Interfaces
{
    /// <summary>
    /// A view model of content shown in the message box panel: a click only closes the panel when
    /// Validate accepts it.
    /// </summary>
    public interface IAbMessageBoxValidationAtButtonClick
    {
        bool Validate(MessageBoxResult result);
    }
}
