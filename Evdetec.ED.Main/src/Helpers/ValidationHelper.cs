/*
 * Places a validation error on, or removes it from, a bound dependency property so WPF shows or
 * hides its error template. Nothing happens when the property has no binding.
 */
namespace Evdetec.ED.Main.Helpers
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public static class ValidationHelper
    {
        public static void ClearInvalid(DependencyObject control, DependencyProperty dependencyProperty)
        {
            var bindingExpression = BindingOperations.GetBindingExpression(control, dependencyProperty);
            if (bindingExpression != null)
            {
                Validation.ClearInvalid(bindingExpression);
            }
        }

        public static void MarkInvalid(DependencyObject control, DependencyProperty dependencyProperty, string errorContent)
        {
            var bindingExpression = BindingOperations.GetBindingExpression(control, dependencyProperty);
            if (bindingExpression != null)
            {
                // The ExceptionValidationRule only tags the error; errorContent is the text that
                // appears in Validation.Errors.
                Validation.MarkInvalid(bindingExpression, new ValidationError(new ExceptionValidationRule(), bindingExpression, errorContent, null));
            }
        }
    }
}
