using System;
using System.IO;
using CytaLin.Commons.Interfaces;

namespace CytaLin
{
    /// <summary>
    /// Appends one timestamped line a message to a log file; the programs create it.
    /// </summary>
    public class FileLog : ICytaLin
    {
        private readonly object _lock = new object();
        private readonly string _path;

        public FileLog(string path)
        {
            _path = path;
        }

        public void Error(string message) => Write("ERROR", message);

        public void Error(Exception exception) => Write("ERROR", exception.ToString());

        public void Error(string message, Exception exception) => Write("ERROR", message + " " + exception);

        public void Warn(string message) => Write("WARN", message);

        public void Info(string message) => Write("INFO", message);

        public void Debug(string message) => Write("DEBUG", message);

        private void Write(string level, string message)
        {
            lock (_lock)
            {
                File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
