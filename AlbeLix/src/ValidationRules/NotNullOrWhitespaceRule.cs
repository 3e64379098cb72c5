using System.Globalization;

namespace AlbeLix.ValidationRules
{
    public class NotNullOrWhitespaceRule : BaseValidationRule
    {
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            // Non-string input, including null, fails rather than throwing.
            if (!(value is string))
            {
                return false;
            }
            return !string.IsNullOrWhiteSpace((string)value);
        }
    }
}
