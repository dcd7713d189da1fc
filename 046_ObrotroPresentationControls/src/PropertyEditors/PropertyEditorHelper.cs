using System;
using System.Threading.Tasks;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// Property Editor helper methods.
    /// </summary>
    internal static class PropertyEditorHelper
    {
        /// <summary>
        /// Gets the effective Boolean value (i.e. owner + page).
        /// </summary>
        /// <param name="ownerValue">The owner value.</param>
        /// <param name="pageValue">The page value.</param>
        /// <returns>The effective Boolean value.</returns>
        public static Boolean GetEffectiveBooleanValue(Boolean ownerValue, Boolean? pageValue)
        {
            // A page value overrides the owner value whenever it is set, even when it is false.
            // For example, owner true with page false gives false, and owner false with page null
            // gives false.
            return pageValue ?? ownerValue;
        }

        /// <summary>
        /// Gets the effective button enabled value (i.e. owner + page).
        /// </summary>
        /// <param name="ownerAllowedValue">The owner allowed value.</param>
        /// <param name="ownerEnabledValue">The owner enabled value.</param>
        /// <param name="ownerVisibleValue">The owner visible value.</param>
        /// <param name="pageEnabledValue">The page enabled value.</param>
        /// <param name="pageVisibleValue">The page visible value.</param>
        /// <returns>The effective button enabled value.</returns>
        public static Boolean GetEffectiveButtonEnabledValue(Boolean ownerAllowedValue, Boolean ownerEnabledValue, Boolean ownerVisibleValue, Boolean? pageEnabledValue, Boolean? pageVisibleValue)
        {
            // If the owner disallows the button, it is disabled regardless of page settings. A
            // button that is effectively hidden also counts as disabled. For example, allowed
            // true, enabled true, owner visible true and page visible false gives false.
            if (!ownerAllowedValue)
            {
                return false;
            }

            Boolean enabled = GetEffectiveBooleanValue(ownerEnabledValue, pageEnabledValue);
            Boolean visible = GetEffectiveBooleanValue(ownerVisibleValue, pageVisibleValue);

            return enabled && visible;
        }

        /// <summary>
        /// Gets the effective button visible value (i.e. owner + page).
        /// </summary>
        /// <param name="ownerValue">The owner value.</param>
        /// <param name="pageValue">The page value.</param>
        /// <returns>The effective button visible value.</returns>
        public static Boolean GetEffectiveButtonVisibleValue(Boolean ownerValue, Boolean? pageValue)
        {
            return GetEffectiveBooleanValue(ownerValue, pageValue);
        }

        /// <summary>
        /// Gets the effective button text value (i.e. default + owner + page).
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="ownerValue">The owner value.</param>
        /// <param name="pageValue">The page value.</param>
        /// <returns>The effective button text value.</returns>
        public static String GetEffectiveButtonTextValue(String defaultValue, String ownerValue, String pageValue)
        {
            // An empty string counts as unset, so a page or owner can fall back to the next level
            // by giving "" as well as null. The default is returned as it is, even if it is null
            // or empty.
            if (!String.IsNullOrEmpty(pageValue))
            {
                return pageValue;
            }

            if (!String.IsNullOrEmpty(ownerValue))
            {
                return ownerValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Invokes the specified Action (optional).
        /// </summary>
        /// <typeparam name="TParameter">The type of the parameter.</typeparam>
        /// <param name="action">The action.</param>
        /// <param name="parameter">The parameter.</param>
        public static void InvokeCallback<TParameter>(Action<TParameter> action, TParameter parameter)
        {
            action?.Invoke(parameter);
        }

        /// <summary>
        /// Invokes the specified Func (optional).
        /// </summary>
        /// <typeparam name="TParameter">The type of the parameter.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="func">The func.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The result, else the default value.</returns>
        public static TResult InvokeCallback<TParameter, TResult>(Func<TParameter, TResult> func, TParameter parameter, TResult defaultValue)
        {
            // When there is no func, the func is not called and defaultValue is returned, so a
            // caller cannot tell this apart from a func that returned the same value.
            return func != null ? func(parameter) : defaultValue;
        }

        /// <summary>
        /// Invokes the specified Func (optional).
        /// </summary>
        /// <typeparam name="TParameter">The type of the parameter.</typeparam>
        /// <param name="action">The action.</param>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The await.</returns>
        public static Task InvokeCallbackAsync<TParameter>(Func<TParameter, Task> action, TParameter parameter)
        {
            // When there is no action, an already-completed task is returned, so callers can
            // always await the result without a null check.
            return action != null ? action(parameter) : Task.FromResult(false);
        }

        /// <summary>
        /// Invokes the specified Func (optional).
        /// </summary>
        /// <typeparam name="TParameter">The type of the parameter.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="func">The func.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The await.</returns>
        public static Task<TResult> InvokeCallbackAsync<TParameter, TResult>(Func<TParameter, Task<TResult>> func, TParameter parameter, TResult defaultValue)
        {
            return func != null ? func(parameter) : Task.FromResult(defaultValue);
        }
    }
}
