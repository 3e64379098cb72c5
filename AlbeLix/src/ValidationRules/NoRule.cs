using System.Globalization;

namespace AlbeLix.ValidationRules
{
    /// <summary>
    /// Always passes; useful where a rule slot must be filled.
    /// </summary>
    public class NoRule : BaseValidationRule
    {
        protected override bool IsValid(object value, CultureInfo cultureInfo = null)
        {
            return true;
        }
    }
}
