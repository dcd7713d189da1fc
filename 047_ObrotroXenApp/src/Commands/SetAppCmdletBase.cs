using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for commands that create or change applications from the template in
    /// InputParam.AppTemplate. IsAddCmdlet selects create instead of change.
    /// </summary>
    public abstract class SetAppCmdletBase : GetAppCmdletBase
    {
        protected SetAppCmdletBase()
        {
            InputParam = new AppTaskParams();
            InputParam.AppTemplate = new XAApplication();
        }

        #region Virtual properties
        protected virtual bool IsAddCmdlet { get { return false; } }
        #endregion

        #region Properties to hold data from cmdlet parameters
        /// <summary>
        /// The template and the lists (servers, accounts, file types, ...) sent with the change.
        /// </summary>
        protected AppTaskParams InputParam { get; private set; }

        protected string[] InputName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        protected XAApplication[] InputApp
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        protected bool InputPassThru { get; set; }

        /// <summary>
        /// The names of the confirmed applications, filled by PreprocessApp.
        /// </summary>
        protected string[] AppName { get; private set; }

        private XAApplication[] ResolvedApps { get; set; }
        #endregion

        #region Protected helper methods
        /// <summary>
        /// Resolves and confirms the applications to work on. False means there is nothing to do,
        /// which includes WhatIf.
        /// </summary>
        protected bool PreprocessApp()
        {
            if (IsAddCmdlet)
            {
                XAApplication template = InputParam.AppTemplate;
                string name = template.BrowserName ?? template.DisplayName;
                if (name == null)
                {
                    ThrowArgumentError(LocalizedStrings.DisplayNameOrBrowserNameMustBeSpecified, "BrowserName", null);
                }
                ResolvedApps = new XAApplication[] { template };
                CheckAppProperties();
                AppName = new string[] { name };
                WriteVerbose(LocalizedStrings.ProcessingNewAppName(name));
                return ShouldProcess(name);
            }

            // The application types are needed for the checks, so names are always looked up.
            IEnumerable<XAApplication> apps = ParameterSetName == "ByObject" ? InputApp : EnumApps(this, ParameterSetName);
            ResolvedApps = (apps ?? new XAApplication[0]).ToArray();
            CheckAppProperties();
            var confirmed = new List<XAApplication>();
            foreach (XAApplication app in ResolvedApps)
            {
                if (ShouldProcess(app.BrowserName ?? app.DisplayName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingAppName(app.BrowserName ?? app.DisplayName));
                    confirmed.Add(app);
                }
            }
            ResolvedApps = confirmed.ToArray();
            AppName = confirmed.Select(app => app.BrowserName).ToArray();
            return AppName.Length > 0;
        }

        /// <summary>
        /// True when every application being worked on is of one of the given types.
        /// </summary>
        protected bool AllTypesSupported(params ApplicationType[] types)
        {
            if (ResolvedApps == null || types == null)
            {
                return true;
            }
            return ResolvedApps.All(app => app.ApplicationType.HasValue && types.Contains(app.ApplicationType.Value));
        }

        protected void ThrowInvalidParameterError(string message)
        {
            ThrowArgumentError(message, "InvalidParameter", null);
        }

        /// <summary>
        /// A window type is a size such as "1024x768" or a share of the screen such as "75%".
        /// </summary>
        protected string ValidateWindowType(string windowType)
        {
            if (windowType == null)
            {
                return null;
            }
            byte scale;
            uint size;
            string[] split = windowType.Split(new char[] { 'x', 'X' });
            bool valid = windowType.EndsWith("%", StringComparison.Ordinal)
                ? byte.TryParse(windowType.Substring(0, windowType.Length - 1), NumberStyles.None, CultureInfo.InvariantCulture, out scale) && scale > 0 && scale <= 100
                : split.Length == 2 && split.All(s => uint.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out size));
            if (!valid)
            {
                throw new ArgumentException(LocalizedStrings.ErrorParameterIsInvalid("WindowType"));
            }
            return windowType;
        }

        /// <summary>
        /// An access condition names an Access Gateway farm and one of its filters: "Farm:Filter".
        /// </summary>
        protected string[] ValidateAccessSessionConditions(string[] conditions)
        {
            if (conditions == null)
            {
                return null;
            }
            foreach (string condition in conditions)
            {
                string[] parts = (condition ?? string.Empty).Split(':');
                if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0)
                {
                    throw new ArgumentException(LocalizedStrings.ErrorInvalidAccessCondition(condition));
                }
            }
            return conditions;
        }

        /// <summary>
        /// The parameters marked with AppProperty belong to pages that only some application types
        /// have: a parameter given for another type is refused. A new application must also get
        /// the mandatory parameters of its type.
        /// </summary>
        private void CheckAppProperties()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = (AppPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(AppPropertyAttribute), true);
                if (attribute == null)
                {
                    continue;
                }
                bool bound = MyInvocation.BoundParameters.ContainsKey(property.Name);
                if (bound && !AllTypesSupported(attribute.AppTypes))
                {
                    ThrowInvalidParameterError(LocalizedStrings.ErrorOperationNotSupportedByAppType);
                }
                if (IsAddCmdlet && attribute.Mandatory && !bound && AllTypesSupported(attribute.AppTypes))
                {
                    ThrowArgumentError(LocalizedStrings.ErrorParameterIsMandatory(property.Name), "ParameterIsMandatory", property.Name);
                }
            }
        }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            if (PreprocessApp())
            {
                IAppTasks conn = GetService<IAppTasks>();
                string[] passthruApps = SetApp(AppName, InputParam, IsAddCmdlet, conn, this);
                if (passthruApps != null && InputPassThru)
                {
                    WriteObject(GetAppByName(passthruApps, conn, this), true);
                }
            }
        }
        #endregion

        #region Static helper methods
        /// <summary>
        /// Creates or changes the named applications from the template. A new application without
        /// names is named by its template. Null means errors were reported.
        /// </summary>
        internal static string[] SetApp(string[] names, AppTaskParams input, bool isNewApp, IAppTasks conn, IErrorHandler handler)
        {
            input.Apps = names ?? new string[] { input.AppTemplate.BrowserName ?? input.AppTemplate.DisplayName };

            TaskResults results = isNewApp ? conn.NewApp(input) : conn.SetApp(input);
            if (!handler.CheckImaError(results.ErrorItems))
            {
                return null;
            }
            return results.PassthruItems;
        }

        /// <summary>
        /// Copies the settings the template holds onto the application; with overwrite false only
        /// the settings the application lacks.
        /// </summary>
        internal static void ApplyTemplateApp(XAApplication app, XAApplication template, bool overwrite, IErrorHandler handler)
        {
            if (app == null || template == null)
            {
                return;
            }
            handler.WriteVerbose(LocalizedStrings.ApplyingTemplateApp);
            foreach (PropertyInfo property in typeof(XAApplication).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                MethodInfo setter = property.GetSetMethod(true);
                if (setter == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object value = property.GetValue(template, null);
                if (value != null && (overwrite || property.GetValue(app, null) == null))
                {
                    setter.Invoke(app, new object[] { value });
                }
            }
        }
        #endregion
    }
}
