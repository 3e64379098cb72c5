using System.Globalization;

namespace AlbeLix.ValidationRules
{
    public class IsNotTrueRule : BaseValidationRule
    {
        /// <summary>
        /// Valid only when the value is true. Null or non-bool input throws on the cast.
        /// </summary>
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            return (bool)value;
        }
    }
}
