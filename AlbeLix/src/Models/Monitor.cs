using System.Windows;

namespace AlbeLix.Models
{
    /// <summary>
    /// Screen geometry. The edge values are stored as given and are not derived from Bounds or
    /// WorkingArea.
    /// </summary>
    public class Monitor
    {
        public Monitor(Rect bounds, Rect workingArea, string name, bool isPrimary, double left, double right, double top, double bottom)
        {
            Name = name;
            IsPrimary = isPrimary;
            Bounds = bounds;
            WorkingArea = workingArea;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Rect Bounds { get;set; }

        public Rect WorkingArea { get; set; }

        public string Name { get; set; }

        public bool IsPrimary { get; set; }

        public double Left { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }

        public double Bottom { get; set; }
    }
}
