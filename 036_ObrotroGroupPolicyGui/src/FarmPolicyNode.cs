/*
 * Builds a private Unity container for one policy document, loads the document into a Scope,
 * registers that scope with the host services, and resolves a ScopeView from the container as the
 * control the host displays. All registrations come before ActionBridge and the view are resolved,
 * because both draw their dependencies from this container. Refresh reuses the bridge registered
 * during construction, and Dispose tears the container down.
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
    /// <summary>
    /// Hosts one farm policy document, either the computer or the user one, and supplies its
    /// editing view. Passing computerPolicy as true selects Phase.Machine, and false selects
    /// Phase.User.
    /// </summary>
    public class FarmPolicyNode : IDisposable
    {
        /// <summary>
        /// Each node creates its own container, so registrations made here never mix with those of
        /// another node.
        /// </summary>
        private readonly IUnityContainer _container = new UnityContainer();

        private readonly Phase _phase;
        private readonly Scope _scope;
        
        private readonly UserControl _userControl;

        public FarmPolicyNode(IDialogHost dialogHost, string visibleVersions,
            IDictionary<string, object> hostContext, HostResources hostResources,
            bool computerPolicy, bool useXml, Stream document, Action saveDocumentAction)
        {
            if (dialogHost == null)
                throw new ArgumentNullException("dialogHost");
            if (visibleVersions == null)
                throw new ArgumentNullException("visibleVersions");
            if (hostContext == null)
                throw new ArgumentNullException("hostContext");
            if (hostResources == null)
                throw new ArgumentNullException("hostResources");
            if (document == null)
                throw new ArgumentNullException("document");
            Trace.WriteLine("useXml is set to: " + useXml);
            _container.RegisterInstance(dialogHost);

            _phase = computerPolicy ? Phase.Machine : Phase.User;
            _scope = new Scope(document, _phase, useXml, saveDocumentAction);

            // Writability depends only on whether a save callback was supplied; saveDocumentAction
            // is not null-checked, and passing null gives IsWritable false.
            var scopeContext = new ScopeContext
                                   {
                                       IsWritable = saveDocumentAction != null,
                                       VisibleVersions = visibleVersions
                                   };

            _container.RegisterInstance<IScopeContext>(scopeContext);
            _container.RegisterInstance(_scope);
            _container.RegisterInstance<IScope>(_scope);
            // The name is picked by phase, so this scope is found under "computerScope" or
            // "userScope" only when it matches its own phase; the other name stays unregistered in
            // this container.
            _container.RegisterInstance(_phase == Phase.Machine ? "computerScope" : "userScope", _scope);
            // The bridge is resolved after the registrations above and then registered as an
            // instance, so Refresh resolves this same object rather than building a new one.
            _container.RegisterInstance(_container.Resolve<ActionBridge>());
            _container.RegisterInstance("hostContext", hostContext);
            _container.RegisterInstance(hostResources);

            _userControl = _container.Resolve<ScopeView>();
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
        /// Only the explicit Dispose path releases the container; the finalizer passes false and
        /// releases nothing.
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

        ~FarmPolicyNode()
        {
            Dispose(false);
        }
    }
}
