using System;

namespace CytaLin.Commons.Interfaces
{
    /// <summary>
    /// Logger handed to the libraries by the app that uses them.
    /// </summary>
    public interface ICytaLin
    {
        void Error(string message);

        void Error(Exception exception);

        void Error(string message, Exception exception);

        void Warn(string message);

        void Info(string message);

        void Debug(string message);
    }
}
