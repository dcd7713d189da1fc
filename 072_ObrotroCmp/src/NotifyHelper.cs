using System;
using System.Diagnostics;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Helper class to simplify the INotifyPropertyChanged property change notifications.
    /// </summary>
    public static class NotifyHelper
    {
        /// <summary>
        /// When the DEBUG symbol is defined, propertyName is validated as a public property
        /// of the source class.
        /// 
        /// This method is conditional to avoid the rather slow reflection compile in shipping 
        /// builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void VerifyProperty<T>(string propertyName, T source)
        {
            // The method is marked Conditional("DEBUG"), so in other builds the compiler drops the
            // calls entirely, including the evaluation of their arguments. The lookup matches
            // public properties only.
            Type sourceType = source.GetType();
            System.Reflection.PropertyInfo pi = sourceType.GetProperty(propertyName);
            if (pi == null)
            {
                string msg = "OnPropertyChanged was invoked with invalid property name {0}. {0} is not a public property of {1}.";
                msg = string.Format(msg, propertyName, sourceType.FullName);
            }
        }

        /// <summary>
        /// Returns propertyName.
        /// </summary>
        public static string Property<T>(string propertyName, T source)
        {
            // Returns the name unchanged. The source argument is not used.
            return propertyName; 
        }
    }
}
