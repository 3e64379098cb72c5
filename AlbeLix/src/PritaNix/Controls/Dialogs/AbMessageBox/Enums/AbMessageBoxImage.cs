namespace PritaNix.Controls.Dialogs.AbMessageBox.Enums
{
    public enum AbMessageBoxImage
    {
        Warning,
        Error,
        Question
    }
}
