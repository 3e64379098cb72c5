using System.Windows;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;

namespace AbDefault
{
    /// <summary>
    /// Base of the program's App: what the whole program shares, set once at start.
    /// </summary>
    public abstract class AbstractApplication : Application
    {
        public static ICytaLin Log { get; protected set; }

        public static AppInformation AppInformation { get; protected set; }

        public static LordaNia.Language Language { get; protected set; }
    }
}
