/*
 * Builds a summary view over both the computer and the user policy documents. Each stream becomes
 * a Scope, and the scopes, host services and per-document double-click callbacks are registered by
 * name in a private Unity container, from which a SummaryView is resolved. No default Scope or
 * IScope is registered here, so the named registrations are the only source of scopes. The context
 * is flagged as a summary view, and ActionBridge and the view are resolved only after every
 * registration is in place; Refresh later reuses that bridge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Diagnostics;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui
{
    public class FarmSummaryNode : IDisposable
    {
        private readonly IUnityContainer _container = new UnityContainer();

        private readonly Scope _computerScope;
        private readonly Scope _userScope;
        
        private readonly UserControl _userControl;

        /// <summary>
        /// Both streams are required, while the save and double-click callbacks are optional.
        /// </summary>
        public FarmSummaryNode(
            IDialogHost dialogHost,
            string visibleVersions,
            IDictionary<string, object> hostContext, HostResources hostResources,
            bool useXml,
            Stream computerDocument, Action computerDocumentSaveAction, Action computerDoubleClickAction,
            Stream userDocument, Action userDocumentSaveAction, Action userDoubleClickAction)
        {
            if (dialogHost == null)
                throw new ArgumentNullException("dialogHost");
            if (visibleVersions == null)
                throw new ArgumentNullException("visibleVersions");
            if (hostContext == null)
                throw new ArgumentNullException("hostContext");
            if (hostResources == null)
                throw new ArgumentNullException("hostResources");
            if (computerDocument == null)
                throw new ArgumentNullException("computerDocument");
            if (userDocument == null)
                throw new ArgumentNullException("userDocument");
            Trace.WriteLine("useXml is set to: " + useXml);

            var scopeContext = new ScopeContext
                                   {
                                       IsSummaryView = true,
                                       IsWritable = computerDocumentSaveAction != null && userDocumentSaveAction != null,
                                       VisibleVersions = visibleVersions
                                   };

            _container.RegisterInstance<IScopeContext>(scopeContext);

            _computerScope = new Scope(computerDocument, Phase.Machine, useXml, computerDocumentSaveAction);
            _userScope = new Scope(userDocument, Phase.User, useXml, userDocumentSaveAction);
            
            _container.RegisterInstance(dialogHost);

            _container.RegisterInstance("computerScope", _computerScope);
            // A null callback is replaced by an empty lambda, so the registered Action is never
            // null and invoking it does nothing.
            _container.RegisterInstance("computerDoubleClickAction", computerDoubleClickAction ?? (() => { }));

            _container.RegisterInstance("userScope", _userScope);
            _container.RegisterInstance("userDoubleClickAction", userDoubleClickAction ?? (() => { }));

            // Created after all named registrations so its dependencies can come from them, and
            // stored as an instance so Refresh resolves the same object.
            _container.RegisterInstance(_container.Resolve<ActionBridge>());
            _container.RegisterInstance("hostContext", hostContext);
            _container.RegisterInstance(hostResources);

            _userControl = _container.Resolve<SummaryView>();
        }

        public UserControl UserControl
        {
            get { return _userControl; }
        }

        public void Refresh()
        {
            var actionBridge = _container.Resolve<ActionBridge>();
            actionBridge.ExecuteRefresh();
        }

        /// <summary>
        /// Only the disposing path releases the container; the finalizer path does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _container.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FarmSummaryNode()
        {
            Dispose(false);
        }
    }
}
