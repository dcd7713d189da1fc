namespace Obrotro.XenApp.Commands {
    // The strings the commands read that the generated LocalizedStrings.Designer.cs of this part lacks; the data types'
    // copy of the class (048) holds them too. Their text is in LocalizedStrings.resx beside the others.
    internal partial class LocalizedStrings {
        
        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Preference entry &apos;{0}&apos; is invalid.
        /// </summary>
        internal static string ErrorInvalidPreferenceEntry(string entry) {
            return Format(Raw.ErrorInvalidPreferenceEntry, entry);
        }
        
        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Cannot remove built-in load evaluator &apos;{0}&apos;.
        /// </summary>
        internal static string CannotRemoveBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotRemoveBuiltInLoadEvaluator, loadEvaluatorName);
        }
        
        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Invalid access condition. {0}.
        /// </summary>
        internal static string ErrorInvalidAccessCondition(string condition) {
            return Format(Raw.ErrorInvalidAccessCondition, condition);
        }
        
        /// <summary>
        ///   The error ids of the steps that report errors.
        /// </summary>
        internal static class OperationStep {
            
            internal const string ImportApp = "ImportApp";
        }
        
        internal partial class Raw {
            
            internal static string ErrorInvalidPreferenceEntry {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidPreferenceEntry", LocalizedStrings.Culture);
                }
            }
            
            internal static string CannotRemoveBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotRemoveBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidAccessCondition {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidAccessCondition", LocalizedStrings.Culture);
                }
            }
        }
    }
}
