using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// This class enables direct catching of errors on ValidationRules
    /// ValidationRules will catch the errors before the ValidationError is applied, and a quicker
    /// approach is to simply insert this class when binding the UIElement
    /// </summary>
    public class BindingValidation
    {
        /// <summary>
        /// Collection of validation errors.
        /// </summary>
        private readonly ObservableCollection<ValidationError> _validationErrorCollection
            = new ObservableCollection<ValidationError>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingValidation" /> class.
        /// Sets the binding validation on controls.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        public BindingValidation(DependencyObject dependencyObject)
        {
            SetBindingValidationOnControl(dependencyObject);
        }

        /// <summary>
        /// Returns number of errors.
        /// </summary>
        public int ValidationErrorCount
        {
            get { return _validationErrorCollection.Count; }
        }

        /// <summary>
        /// Adds/removes an error to the collection
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event parameter.</param>
        private void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e)
        {
            // Every action other than Added is treated as a removal.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                _validationErrorCollection.Add(e.Error);
            }
            else
            {
                _validationErrorCollection.Remove(e.Error);
            }
        }

        /// <summary>
        /// Recursively set a binding on all dependency properties in the tree, using the properties
        /// original binding, and swapping with validation
        /// </summary>
        /// <param name="parent">The parent DependencyObject.</param>
        private void SetBindingValidationOnControl(DependencyObject parent)
        {
            // Only bindings set locally on each element are rebound; inherited and style values
            // are not enumerated.
            LocalValueEnumerator localValues = parent.GetLocalValueEnumerator();

            while (localValues.MoveNext())
            {
                LocalValueEntry entry = localValues.Current;
                Binding currentBinding = BindingOperations.GetBinding(parent, entry.Property);

                if (currentBinding != null)
                {
                    // The binding is rebuilt because a binding in use cannot be changed. Settings
                    // not copied here, such as fallback values and delays, are lost.
                    Binding newBinding = new Binding
                    {
                        Path = currentBinding.Path,
                        UpdateSourceTrigger = currentBinding.UpdateSourceTrigger,
                        Mode = currentBinding.Mode,
                        ValidatesOnDataErrors = true,
                        ValidatesOnExceptions = true,
                        StringFormat = currentBinding.StringFormat,
                        NotifyOnValidationError = true,
                        Converter = currentBinding.Converter,
                        ConverterParameter = currentBinding.ConverterParameter
                    };

                    // Only one source form is copied when it is set, because a binding allows just
                    // one of Source, RelativeSource and ElementName.
                    if (currentBinding.Source != null)
                    {
                        newBinding.Source = currentBinding.Source;
                    }

                    if (currentBinding.RelativeSource != null)
                    {
                        newBinding.RelativeSource = currentBinding.RelativeSource;
                    }

                    if (currentBinding.ElementName != null)
                    {
                        newBinding.ElementName = currentBinding.ElementName;
                    }

                    newBinding.UpdateSourceExceptionFilter += BindingExceptionHandler;

                    BindingOperations.SetBinding(parent, entry.Property, newBinding);

                    // Added once per bound property, so an element with several bindings gets the
                    // handler more than once and each error is added more than once.
                    Validation.AddErrorHandler(parent, ValidationErrorEventHandler);
                }
            }

            // process the children of the visual tree
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                SetBindingValidationOnControl(VisualTreeHelper.GetChild(parent, i));
            }
        }

        /// <summary>
        /// Handles binding exceptions.
        /// </summary>
        /// <param name="bindingExpression">The binding expression.</param>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        private static object BindingExceptionHandler(object bindingExpression, Exception exception)
        {
            // Exceptions raised through reflection are unwrapped, so the message shows the
            // setter's own error.
            return exception is System.Reflection.TargetInvocationException ? exception.InnerException.Message : exception.Message;
        }
    }
}
