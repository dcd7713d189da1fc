using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// AppIconModel
    /// </summary>
    /// <exclude/>
    internal class AppIconModel : TraceModel<XAApplicationIcon>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="msg">Trace message</param>
        public AppIconModel(string msg) : base(msg) { }

        /// <summary>
        /// Get GetAppIconResults object that will send to front end
        /// </summary>
        public GetAppIconResults GetAppIconResults
        {
            // Builds a new result on each read from the current items and errors, so errors from
            // names that failed stay beside the icons that were found.
            get { return new GetAppIconResults() { Icons = Items, ErrorItems = Handler.Errors }; }
        }

        /// <summary>
        /// Get application icons
        /// </summary>
        /// <param name="names">Array of application icons</param>
        internal void GetAppIcons(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Every name gives one entry in order. A name that cannot be resolved adds null, and
            // its error, if any, comes from the handler.
            AddRange(names.Select(name => GetAppIconByName(name)));
        }

        /// <summary>
        /// Get appllication icon by name
        /// </summary>
        /// <param name="name">Application name</param>
        /// <returns></returns>
        internal XAApplicationIcon GetAppIconByName(string name)
        {
            ImaCommonAppDetailsV1 commonApp = AppConverter.GetCommonApp(name, Handler);
            // No error is added here; whatever GetCommonApp reported through the handler is all
            // that is recorded for a missing application.
            if (commonApp == null) return null;
            return GetXAApplicationIcon(commonApp.App);
        }

        /// <summary>
        /// Get application icon
        /// </summary>
        /// <param name="imaApp">IMA application</param>
        /// <returns></returns>
        internal XAApplicationIcon GetXAApplicationIcon(Obrotro.IMA.ImaCommonAppDetails imaApp)
        {
            if (imaApp == null) return null;
            return MiscConverter.ToXAApplicationIcon(imaApp.BrowserName, AppConverter.GetIconStream(imaApp, Handler));
        }
    }
}
