using System.Collections.Generic;

namespace AlbeLix.Interfaces
{
    /// <summary>
    /// Custom validation of one property value; returns its error texts, or null for none.
    /// </summary>
    public delegate List<string> OnValidation(string propertyName, object value);
}
