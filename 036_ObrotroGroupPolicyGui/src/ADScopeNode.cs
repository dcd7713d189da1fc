using System.Collections.Generic;
using System.Management;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.ServiceModel;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Utilities.ActiveDirectory;
using Microsoft.ManagementConsole;
using Unity;
using InteropSnapin = Obrotro.GroupPolicy.Gui.InteropSnapin;
using ResourceStrings = Obrotro.GroupPolicy.Gui.Resources.Strings;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// Scope node for a policy object being edited. Its services are registered in its own
    /// container on expand, not at construction.
    /// </summary>
    public class ADScopeNode : ScopeNode
    {
        /// <summary>
        /// Gets or sets the phase of the policy.
        /// </summary>
        private Utilities.Phase PolicyPhase { get; set; }

        /// <summary>
        /// Gets or sets the unity container.
        /// </summary>
        private IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the scope context.
        /// </summary>
        private Scope Scope { get; set; }

        /// <summary>
        /// Gets templateScope 
        /// </summary>
        private TemplateScope TemplateScope { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADScopeNode" /> class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="policyPhase"></param>
        public ADScopeNode(IUnityContainer container, Utilities.Phase policyPhase) : base(true)
        {
            Container = container;
            PolicyPhase = policyPhase;

            System.Diagnostics.Trace.WriteLine("ADScopeNode:ADScopeNode() created.");

            DisplayName = ResourceStrings.ADScopeNode_DisplayName;

            // Named registration, so other types can ask for this shared dictionary by the name
            // "hostContext".
            Container.RegisterInstance<IDictionary<string, object>>("hostContext", new Dictionary<string, object>());
            Container.RegisterInstance(new HostResources
                                            {
                                                ShowPoliciesControlBorder = true,
                                                ShowTemplateFunctionality = true
                                            });

            RegisterFormViewDescriptions();
        }

        /// <summary>
        /// Registration of the FormViewDescriptions
        /// </summary>
        private void RegisterFormViewDescriptions()
        {
            // The form view host looks up the control it shows through this named type
            // registration, so the name must stay in step with it.
            Container.RegisterInstance("HostedUserControlType", typeof(Views.ADScopeView));

            FormViewDescription formView = new FormViewDescription
            {
                ControlType = typeof(MmcFormViewHostControl),
                DisplayName = ResourceStrings.ADScopeNode_DisplayName,
                ViewType = typeof(FormView),
                Tag = Container
            };

            ViewDescriptions = new ViewDescriptionCollection { formView };
        }

        /// <summary>
        /// Registers the unity instances with the container.
        /// </summary>
        protected override void OnExpand(AsyncStatus status)
        {
            System.Diagnostics.Trace.WriteLine("ADScopeNode:OnExpand()");

            try
            {

                // Retrieve GPE information over named pipe.
                GpeInformation gpeInformation = GetGpeInformation();
                System.Diagnostics.Trace.WriteLine(gpeInformation);

                //Fill the worker object with the scopecontext
                ScopeContext workerObject = Container.Resolve<ScopeContext>();
                workerObject.IsWritable = true;
                // Limits visible versions to the pattern "P=*;S=AD", passed as it stands to the
                // scope context.
                workerObject.VisibleVersions = "P=*;S=AD";
                workerObject.IsRunningInGPEdit = true;
                workerObject.Phase = PolicyPhase;

                //Register instances.
                Container.RegisterInstance<IScopeContext>(workerObject);


                // Only Active Directory objects carry a directory root path; local and other
                // objects get an empty path.
                Scope = new Scope(
                    MapInteropGpoTypeToGpoType(gpeInformation.GpoType),
                    gpeInformation.GpoType == InteropSnapin.GpoType.ActiveDirectory ? gpeInformation.DSPathRoot : string.Empty,
                    PolicyPhase,
                    false)
                {
                    Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher
                };
                TemplateScope = TemplateManager.LoadTemplates();
                Container.RegisterInstance(Scope);
                Container.RegisterInstance(TemplateScope);
                Container.RegisterInstance<IScope>(Scope);
                // Also registered under a name chosen by phase: "computerScope" for Machine,
                // "userScope" otherwise.
                Container.RegisterInstance(Scope.Phase == Utilities.Phase.Machine ? "computerScope" : "userScope", Scope);
                // One ActionBridge is resolved and registered as an instance, so OnRefresh and the
                // views share the same object and its Refresh event.
                Container.RegisterInstance(Container.Resolve<ActionBridge>());
                Container.RegisterInstance<IActiveDirectoryService>(new LocalActiveDirectoryService());

                // Refresh is offered only after a successful expand, once the ActionBridge is
                // registered.
                EnabledStandardVerbs = StandardVerbs.Refresh;
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                throw;
            }

            base.OnExpand(status);
        }

        /// <summary>
        /// InteropSnapin.GpoType don't match DataModel.GpoType values
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static GpoType MapInteropGpoTypeToGpoType(InteropSnapin.GpoType type)
        {
            // The two enums use different values, so they are mapped case by case. Local becomes
            // both local flags together, and any value not listed is treated as a foreign domain
            // object.
            switch (type)
            {
                case InteropSnapin.GpoType.ActiveDirectory:
                    return GpoType.ActiveDirectory;

                case InteropSnapin.GpoType.Local:
                    return GpoType.ComputerLocalGpo | GpoType.UserLocalGpo;

                default:
                    return GpoType.ForeignDomainActiveDirectory;
            }
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            // If the node was never expanded, no ActionBridge instance is registered, so this
            // resolves a new one with no handlers and nothing happens.
            Container.Resolve<ActionBridge>().ExecuteRefresh();
        }

        /// <summary>
        /// Cached channel factory used to create named pipe communication channels.
        /// </summary>
        private static readonly ChannelFactory<IGpeInfoPipe> GpeInfoPipeChannelFactory =
            new ChannelFactory<IGpeInfoPipe>(new NetNamedPipeBinding(), new EndpointAddress(GpeInformation.Uri));

        /// <summary>
        /// Container for the local/remote identifier.
        /// </summary>
        private static int NextGpeInfoId;

        /// <summary>
        /// Each call opens a new channel and closes it afterwards. A faulted channel is aborted,
        /// because closing a faulted channel throws.
        /// </summary>
        private static GpeInformation GetGpeInformation()
        {
            IGpeInfoPipe channel = null;

            try
            {
                channel = GpeInfoPipeChannelFactory.CreateChannel();

                // Keep 'getting' within locking to address threaded singleton identifier.
                lock (GpeInfoPipeChannelFactory)
                {
                    // The lock keeps the read and increment of the shared id together, so two
                    // nodes never send the same id.
                    return channel.GetInformation(NextGpeInfoId++);
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
                throw;
            }
            finally
            {
                if (channel != null)
                {
                    if (((ICommunicationObject)channel).State == CommunicationState.Faulted)
                    {
                        try
                        {
                            ((ICommunicationObject)channel).Abort();
                        }
                        catch (System.Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine(e);
                        }
                    }
                    else
                    {
                        try
                        {
                            ((ICommunicationObject)channel).Close();
                        }
                        catch (System.Exception)
                        {
                            // If a graceful close fails, the channel is aborted so that its
                            // resources are still released.
                            ((ICommunicationObject)channel).Abort();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Type-safe mapping of ADSI GPO model.
    /// </summary>
    [DataContract]
    internal class GpeInformation
    {
        // Common name of the policy object.
        [DataMember]
        public string Name { get; set; }

        // Display name of the policy object.
        [DataMember]
        public string DisplayName { get; set; }

        // LDAP directory services path containing both user and machine components.
        [DataMember]
        public string DSPathRoot { get; set; }

        // LDAP path to the user component.
        [DataMember]
        public string DSPathUser { get; set; }

        // LDAP path to the machine component.
        [DataMember]
        public string DSPathMachine { get; set; }

        // Share path containing both user and machine components.
        [DataMember]
        public string FileSysPathRoot { get; set; }

        // Share path to the user component.
        [DataMember]
        public string FileSysPathUser { get; set; }

        // Share path to the machine component.
        [DataMember]
        public string FileSysPathMachine { get; set; }

        // Policy type.
        [DataMember]
        public InteropSnapin.GpoType GpoType { get; set; }

        // Policy type hint.
        [DataMember]
        public InteropSnapin.GroupPolicyHintType Hint { get; set; }

        /// <summary>
        /// Gets the GPE information URI
        /// </summary>
        public static readonly string Uri = "net.pipe://localhost/obrotro.interop/" + System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpeInformation" /> class.
        /// </summary>
        public GpeInformation() { }

        /// <summary>
        /// One "label: value" line per member, used for trace output.
        /// </summary>
        public override string ToString()
        {
            return new System.Text.StringBuilder()
                .Append("Name              : ").Append(Name).Append("\n")
                .Append("DisplayName       : ").Append(DisplayName).Append("\n")
                .Append("DSPathRoot        : ").Append(DSPathRoot).Append("\n")
                .Append("DSPathUser        : ").Append(DSPathUser).Append("\n")
                .Append("DSPathMachine     : ").Append(DSPathMachine).Append("\n")
                .Append("FileSysPathRoot   : ").Append(FileSysPathRoot).Append("\n")
                .Append("FileSysPathUser   : ").Append(FileSysPathUser).Append("\n")
                .Append("FileSysPathMachine: ").Append(FileSysPathMachine).Append("\n")
                .Append("GpoType           : ").Append(GpoType).Append("\n")
                .Append("Hint              : ").Append(Hint).Append("\n")
                .ToString();
        }
    }
}
