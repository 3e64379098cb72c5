using System;
using System.Collections.Concurrent;
using CytaLin.Commons.Interfaces;

namespace Tests
{
    /// <summary>
    /// Keeps every logged line so a test can see what was logged.
    /// </summary>
    public class RecordingLog : ICytaLin
    {
        public ConcurrentQueue<string> Lines { get; } = new ConcurrentQueue<string>();

        public ConcurrentQueue<Exception> Exceptions { get; } = new ConcurrentQueue<Exception>();

        public void Error(string message) => Lines.Enqueue(message);

        public void Error(Exception exception) => Exceptions.Enqueue(exception);

        public void Error(string message, Exception exception) => Exceptions.Enqueue(exception);

        public void Warn(string message) => Lines.Enqueue(message);

        public void Info(string message) => Lines.Enqueue(message);

        public void Debug(string message) => Lines.Enqueue(message);
    }
}
