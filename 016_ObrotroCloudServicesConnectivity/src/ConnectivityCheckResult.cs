/*
 * Holds the outcome of one connectivity check. The short Success and Failure overloads fill in a
 * fixed provider string, a null version and the label as the description. The long overloads let
 * callers set every field and attach localized content. Success is never stored directly:
 * IsSuccess is derived from whether the cause equals Cause.Success. Target, Label, IsSuccess and
 * Explanation are fixed after construction, while Provider, Version, Name, Description and Content
 * stay settable.
 */
using System;
using System.Collections.Generic;

using Obrotro.CloudServices.ConnectivityCheck.Causes;
using Obrotro.CloudServices.ConnectivityCheck.Properties;

namespace Obrotro.CloudServices.ConnectivityCheck
{
    /// <summary>
    /// Represents the result of performing a connectivity check.
    /// </summary>
    public class ConnectivityCheckResult 
    {
        /// <summary>
        /// Used by checks such as ActiveDirectoryConfigCheck. Because the description copies the
        /// label, a label of "AD Misconfig" yields that same text as the description.
        /// </summary>
        public static ConnectivityCheckResult Success(string target, string label, string name)
                                => new ConnectivityCheckResult("ObrotroCsgAgentWatchDog_x64", null, name, target, label, label, Cause.Success);

        public static ConnectivityCheckResult Success(
            string provider, string version, string name, string target, string label, string description, IList<ConnectivityCheckContent> content = null)
                                => new ConnectivityCheckResult(provider, version, name, target, label, description, Cause.Success, content);

        /// <summary>
        /// Mirrors the short Success overload but records the supplied cause. The cause should not
        /// equal Cause.Success, or IsSuccess would be true despite the factory's name.
        /// </summary>
        public static ConnectivityCheckResult Failure(string target, string label, string name, Cause cause)
                                 => new ConnectivityCheckResult("ObrotroCsgAgentWatchDog_x64", null, name, target, label, label, cause);

        public static ConnectivityCheckResult Failure(
            string provider, string version, string name, string target, string label, string description, Cause cause, IList<ConnectivityCheckContent> content = null)
                                 => new ConnectivityCheckResult(provider, version, name, target, label, description, cause, content);

        internal ConnectivityCheckResult(string provider, string version, string name, string target, string label, string description, Cause cause, IList<ConnectivityCheckContent> content = null)
        {
            Provider = provider;
            Version = version;
            Name = name;
            Target = target;
            Label = label;
            Description = description;
            Explanation = cause;
            // Deriving the flag from the cause keeps IsSuccess and Explanation consistent for
            // every factory.
            IsSuccess = cause == Cause.Success;
            Content = content;
        }
        public string Provider { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Captured once, when the object is created, in UTC.
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.UtcNow;
        public string Target { get; }
        public string Label { get; }
        public bool IsSuccess { get; }
        public string Description { get; set; }

        public Cause Explanation { get; }
        public IList<ConnectivityCheckContent> Content { get; set; }
    }

    /// <summary>
    /// Pairs a language tag with a message so a result can carry the same text in several
    /// languages.
    /// </summary>
    public class ConnectivityCheckContent
    {
        public string LanguageTag { get; set; }

        public string Message { get; set; }
    }
}
