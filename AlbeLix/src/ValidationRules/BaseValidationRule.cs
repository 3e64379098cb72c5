using System.Globalization;
using System.Windows.Controls;

namespace AlbeLix.ValidationRules
{
    /// <summary>
    /// Base for binding validation rules: subclasses supply only the test, and the error text comes
    /// from ErrorMessage set in XAML.
    /// </summary>
    public abstract class BaseValidationRule : ValidationRule
    {
        protected abstract bool IsValid(object value, CultureInfo cultureInfo = null);

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The culture passed in is not forwarded, so IsValid sees null.
            if (!IsValid(value))
            {
                return Error;
            }
            return Success;
        }

        protected ValidationResult Error => new ValidationResult(false, ErrorMessage);

        protected ValidationResult Success => new ValidationResult(true, null);

        public string ErrorMessage { get; set; }
    }
}
