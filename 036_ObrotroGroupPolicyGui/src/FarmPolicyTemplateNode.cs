/*
 * Sets up the template editing view: the template definitions, a computer policy document and a
 * user policy document are loaded into scopes, registered in a private Unity container, and a
 * TemplatesView is resolved from it. The template scope is the default Scope and IScope
 * registration, while the two document scopes can be reached only by the names "computerScope" and
 * "userScope". Every registration precedes the resolution of ActionBridge and the view, which draw
 * their dependencies from this container; Refresh reuses the registered bridge and Dispose
 * releases the container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Diagnostics;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Windows;
using Unity;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// Both document streams are required, while either save callback may be null.
    /// </summary>
    public class FarmPolicyTemplateNode : IDisposable
    {
        private readonly IUnityContainer _container = new UnityContainer();

        private readonly TemplateScope _scope;
        private readonly Scope _computerScope;
        private readonly Scope _userScope;
        
        private readonly UserControl _userControl;

        public FarmPolicyTemplateNode(IDialogHost dialogHost, string visibleVersions,
            IDictionary<string, object> hostContext, HostResources hostResources, bool useXml,
            Stream computerDocument, Action computerDocumentSaveAction,
            Stream userDocument, Action userDocumentSaveAction)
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
            _container.RegisterInstance(dialogHost);

            // The template scope is loaded by TemplateManager without either stream, so it is
            // separate from the two documents passed in.
            _scope = TemplateManager.LoadTemplates();
            _computerScope = new Scope(computerDocument, Phase.Machine, useXml, computerDocumentSaveAction);
            _userScope = new Scope(userDocument, Phase.User, useXml, userDocumentSaveAction);

            // Writable if at least one save callback is supplied; with only
            // computerDocumentSaveAction set, IsWritable is true even though the user scope
            // received a null action.
            var scopeContext = new ScopeContext
                                   {
                                       IsWritable = computerDocumentSaveAction != null || userDocumentSaveAction != null,
                                       VisibleVersions = visibleVersions
                                   };

            _container.RegisterInstance<IScopeContext>(scopeContext);
            _container.RegisterInstance(_scope);
            _container.RegisterInstance<IScope>(_scope);
            _container.RegisterInstance("computerScope", _computerScope);
            _container.RegisterInstance("userScope", _userScope);
            // Resolved after the scopes and context are registered, then registered as an instance
            // so Refresh resolves this same bridge.
            _container.RegisterInstance(_container.Resolve<ActionBridge>());
            _container.RegisterInstance("hostContext", hostContext);
            _container.RegisterInstance(hostResources);

            _userControl = _container.Resolve<TemplatesView>();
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
        /// The finalizer calls this with false, and on that path the container is left alone.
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

        ~FarmPolicyTemplateNode()
        {
            Dispose(false);
        }
    }
}
