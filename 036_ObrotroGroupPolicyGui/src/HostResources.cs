namespace Obrotro.GroupPolicy.Gui {
    using System;
    using System.Collections.Generic;
    using System.Windows;

    using Obrotro.GroupPolicy.Gui.Resources;

    using Unity;

    /// <summary>
    /// Holds resources and properties that can be modified by the host of a GPM, including MMC.
    /// </summary>
    public sealed class HostResources {
        /// <summary>
        /// Initializes a new instance of the <see cref="HostResources"/> class.
        /// </summary>
        public HostResources() : this(null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostResources"/> class.
        /// </summary>
        /// <param name="hostResources">Resources supplied by the host, keyed by resource name.</param>
        public HostResources(IDictionary<string, object> hostResources) {
            // Every entry falls back to its built-in default when the dictionary is null, the key
            // is missing or the value has the wrong type. For strings, an empty value also falls
            // back.
            ComputerPoliciesHeader = GetString(hostResources, "computerPoliciesHeader", Strings.Policies_ComputerPoliciesHeader);
            ComputerPoliciesSearchHint = GetString(hostResources, "computerPoliciesSearchHint", Strings.Policies_ComputerPoliciesSearchHint);
            ComputerPoliciesModelingResultsHeader = GetString(hostResources, "computerPoliciesModelingResultsHeader", Strings.ModelingResults_ComputerPoliciesHeader);

            UserPoliciesHeader = GetString(hostResources, "userPoliciesHeader", Strings.Policies_UserPoliciesHeader);
            UserPoliciesSearchHint = GetString(hostResources, "userPoliciesSearchHint", Strings.Policies_UserPoliciesSearchHint);
            UserPoliciesModelingResultsHeader = GetString(hostResources, "userPoliciesModelingResultsHeader", Strings.ModelingResults_UserPoliciesHeader);

            PolicyTemplateHeader = GetString(hostResources, "templatesHeader", Strings.TemplatesList_Header);

            ShowPoliciesControlBorder = GetBoolean(hostResources, "showPoliciesControlBorder", false);
            ShowTemplateFunctionality = GetBoolean(hostResources, "showTemplateFunctionality", false);

            ComputerPhaseText = GetString(hostResources, "computerPhaseText", Strings.Templates_ComputerType);
            ComputerPhaseTextShort = GetString(hostResources, "computerPhaseTextShort", Strings.TemplatesCompare_ComputerPhase);

            // Null by default, which makes ApplyResourceDictionary leave elements untouched.
            ResourceDictionary = GetObject(hostResources, "resourceDictionary", (ResourceDictionary)null);
            // Null by default. Consumers must treat null as "no replacement commands".
            CommandDictionary = GetObject(hostResources, "commandDictionary", (Dictionary<string, object>)null);
            IsRunningInStudio = GetBoolean(hostResources, "isRunningInStudio", false);
        }
        /// <summary>
        /// Gets or sets the computer policy headers.
        /// </summary>
        public string ComputerPoliciesHeader { get; set; }
        /// <summary>
        /// Gets or sets the computer policies search hint.
        /// </summary>
        public string ComputerPoliciesSearchHint { get; set; }
        /// <summary>
        /// Gets or sets the computer policies modeling results header.
        /// </summary>
        public string ComputerPoliciesModelingResultsHeader { get; set; }
        /// <summary>
        /// Gets or sets the user policy headers.
        /// </summary>
        public string UserPoliciesHeader { get; set; }
        /// <summary>
        /// Gets or sets the user policies search hint.
        /// </summary>
        public string UserPoliciesSearchHint { get; set; }
        /// <summary>
        /// Gets or sets the user policies modeling results header.
        /// </summary>
        public string UserPoliciesModelingResultsHeader { get; set; }
        /// <summary>
        /// Gets or sets the policy template headers.
        /// </summary>
        public string PolicyTemplateHeader { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the GPO editor should display a
        /// border to differentiate between the decorator text and the policies tab
        /// content.
        /// </summary>
        public bool ShowPoliciesControlBorder { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the GPO editor should display
        /// template functionality.
        /// </summary>
        public bool ShowTemplateFunctionality { get; set; }
        /// <summary>
        /// Gets or sets the GPO type descriptive string, usually "Computer".
        /// </summary>
        public string ComputerPhaseText { get; set; }
        /// <summary>
        /// Gets or sets the GPO type string, usually "Computer" or "Computer (PC)".
        /// </summary>
        public string ComputerPhaseTextShort { get; set; }
        /// <summary>
        /// Gets or sets a resource dictionary which is injected into some user
        /// controls.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }
        /// <summary>
        /// Gets or sets a dictionary which can be used to replace the command used for
        /// a GPM command.
        /// </summary>
        public Dictionary<string, object> CommandDictionary { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is running in a GPO 
        /// Editor, console, or studio.
        /// </summary>
        public bool IsRunningInStudio { get; set; }

        /// <summary>
        /// Adds the host dictionary to the element's merged dictionaries, so host styles override
        /// lookups made from that element. Without a host dictionary the element is left unchanged.
        /// </summary>
        internal void ApplyResourceDictionary(FrameworkElement frameworkElement) {
            ResourceDictionary dictionary = ResourceDictionary;

            if (dictionary == null) {
                return;
            }

            frameworkElement.Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// Applies whichever HostResources instance the container resolves, so the host's
        /// registration decides which dictionary is merged.
        /// </summary>
        internal static void ApplyResourceDictionary(IUnityContainer container, FrameworkElement frameworkElement) {
            HostResources hostResources = container.Resolve<HostResources>();

            hostResources.ApplyResourceDictionary(frameworkElement);
        }

        /// <summary>
        /// The "as" cast returns null for a value of the wrong type rather than throwing. A stored
        /// null or a mistyped value therefore yields the default.
        /// </summary>
        private static T GetObject<T>(IDictionary<string, object> hostResources, string resourceName, T defaultValue) where T : class {
            if (hostResources == null) {
                return defaultValue;
            }
            
            object value;

            if (!hostResources.TryGetValue(resourceName, out value)) {
                return defaultValue;
            }

            T result = value as T;

            if (result == null) {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Unboxing needs the exact type. A boxed int 1 or the string "true" stored for a bool key
        /// throws InvalidCastException, which is caught here, and the default is returned.
        /// </summary>
        private static T GetValue<T>(IDictionary<string, object> hostResources, string resourceName, T defaultValue) where T : struct {
            if (hostResources == null) {
                return defaultValue;
            }

            object value;

            if (!hostResources.TryGetValue(resourceName, out value)) {
                return defaultValue;
            }

            if (value == null) {
                return defaultValue;
            }

            try {
                return (T)value;
            }
            catch (InvalidCastException) {
            }

            return defaultValue;
        }

        private static bool GetBoolean(IDictionary<string, object> hostResources, string resourceName, bool defaultValue) {
            return GetValue(hostResources, resourceName, defaultValue);
        }

        /// <summary>
        /// An empty string counts as missing, so a host cannot blank out a header or hint. It
        /// always gets the built-in text instead.
        /// </summary>
        private static string GetString(IDictionary<string, object> hostResources, string resourceName, string defaultValue) {
            string value = GetObject<string>(hostResources, resourceName, defaultValue);

            if (String.IsNullOrEmpty(value)) {
                return defaultValue;
            }

            return value;
        }
    }
}
