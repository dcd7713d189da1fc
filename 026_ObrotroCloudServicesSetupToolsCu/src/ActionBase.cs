/*
 * Resolves a command-line action name to a subclass in the Actions namespace, builds it by
 * reflection, gives it the running context and lets the caller execute it. Subclasses share
 * helpers that load and save shared properties through a manager keyed by the ApplicationId
 * property, build request settings that carry a service signing key, and record configuration
 * failures. The signing key is read from the shared properties when present; otherwise it is
 * fetched from cloud configuration after starting a watchdog service, then saved back. Context
 * must be set, as Create does, before any helper runs.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;
  using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
  using Obrotro.CloudServices.ServiceRuntime.ApiClient;
  using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
  using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
  using static Obrotro.CloudServices.SetupTools.SharedPropertyExtensions;

    /// <summary>
    ///   Base class for actions.
    /// </summary>
    public abstract class ActionBase
    {
        private const string AuthenticationPrivateKeyParameter = "AuthenticationPrivateKey";
        private const string PrivateKeyName = "EdgeService";

        protected const int MinimumSecondsBeforeRetry = 1;

        /// <summary>
        /// Attempt cap for fetching the signing key, open to subclasses as a protected field; each
        /// failed query is followed by a wait of MinimumSecondsBeforeRetry seconds, so 50 failed
        /// queries add about 50 seconds of waiting.
        /// </summary>
        protected int MaximumBootstrapRetries = 50;

        protected ActionBase()
        {
            // The runtime subclass name, so an action made by Create for Action=Foo reports "Foo".
            Name = GetType().Name;
        }

        public string Name { get; }

        public static void Invoke(Context context)
        {
            Create(context).Execute();
        }

        public static ActionBase Create(Context context)
        {
            context.Log.Write(Common.LogEntryType.Information, "Invoking action: {0}", context.Action);

            // For Action=Foo this looks up
            // Obrotro.CloudServices.SetupTools.CustomActions.Actions.Foo by a case-sensitive name;
            // passing true makes a missing type throw here rather than return null.
            var actionType = Type.GetType(typeof(ActionBase).Namespace + ".Actions." + context.Action, true);

            if (actionType == null)
            {
                throw new Exception("The specified action cannot be found.");
            }

            // Needs a public parameterless constructor; a type that is found but does not derive
            // from ActionBase ends in the same exception.
            if (!(Activator.CreateInstance(actionType) is ActionBase action))
            {
                throw new Exception("The specified action cannot be found.");
            }

            // Context is assigned only after construction, so subclass constructors cannot use it;
            // Execute and later calls can.
            action.Context = context;

            return action;
        }


        /// <summary>
        ///   Executes the action.
        /// </summary>
        public abstract void Execute();

        protected IContext Context { get; set; }

        /// <summary>
        /// Factory for various helper classes
        /// </summary>
        protected IManagerFactory ManagerFactory { get; set; }

        /// <summary>
        /// Factory for getting cloud configuration
        /// </summary>
        protected ICloudConfigurationFactory CloudConfigurationFactory { get; set; }

        /// <summary>
        /// Loads the properties from agent foundation manager (via named pipes)
        /// </summary>
        protected IDictionary<string, string> LoadSharedProperties()
        {
            // The factory is created on first use unless one was already assigned, in which case
            // that one is used; each call makes a fresh shared-property manager for the current
            // ApplicationId.
            ManagerFactory = ManagerFactory ?? new ManagerFactory();
            return ManagerFactory.CreateSharedPropertyManager(Context.GetProperty("ApplicationId")).Load();
        }

        /// <summary>
        /// Saves the properties via agent foundation manager (via named pipes)
        /// </summary>
        protected void SaveSharedProperties(IDictionary<string, string> properties)
        {
            ManagerFactory = ManagerFactory ?? new ManagerFactory();
            ManagerFactory.CreateSharedPropertyManager(Context.GetProperty("ApplicationId")).Save(properties);
        }

        /// <summary>
        /// Bundles the EdgeServerId shared property, the fixed EdgeService name and the signing key
        /// into request settings; this can block while the key is fetched.
        /// </summary>
        protected RequestSettings GetPrivateKeyRequestSettings(IDictionary<string, string> properties)
        {
            return new RequestSettings
            {
                RetryInterval = 30000,
                ServiceKeyParameters = new ServiceKeyParameters
                {
                    InstanceId = properties.GetSharedProperty("EdgeServerId"),
                    ServiceName = PrivateKeyName,
                    SigningKey = GetAuthenticationPrivateKey(properties),
                }
            };
        }

        private string GetAuthenticationPrivateKey(IDictionary<string, string> properties)
        {
            // A key already in the properties skips the service start and query below.
            if (properties.ContainsKey(AuthenticationPrivateKeyParameter))
            {
                return properties.GetSharedProperty(AuthenticationPrivateKeyParameter);
            }

            ManagerFactory = ManagerFactory ?? new ManagerFactory();
            var serviceManager = ManagerFactory.CreateServiceManager(Context.Log);

            for (var attempt = 0; attempt < MaximumBootstrapRetries; attempt++)
            {
                // The key is queried only after the watchdog service reports started; the
                // one-second wait below follows a failed query.
                if (serviceManager.Start("ObrotroWorkspaceCloudAgentWatchDog"))
                {
                    try
                    {
                        Context.Log.Write(Common.LogEntryType.Information, "Querying AgentWatchDog for ServiceKey.");

                        CloudConfigurationFactory = CloudConfigurationFactory ?? new CloudConfigurationFactory();
                        using (ICloudConfiguration cloudConfig = CloudConfigurationFactory.CreateCloudConfiguration())
                        {
                            var value = cloudConfig.GetSigningKey();
                            // Grab the key to store it in the AgentPropertyStore registry for future use
                            properties[AuthenticationPrivateKeyParameter] = value;
                            // Saving before returning lets a later call with the loaded properties
                            // find the key at the check above.
                            SaveSharedProperties(properties);
                            Context.Log.Write(Common.LogEntryType.Information, "ServiceKey retrieved.");
                            return value;
                        }
                    }
                    catch (Exception ex)
                    {
                        Context.Log.Write(Common.LogEntryType.Warning, "Unable to contact AgentWatchDog : {0}", ex.Message);
                    }

                    // Wait a little bit before retrying
                    Task.Delay(TimeSpan.FromSeconds(MinimumSecondsBeforeRetry)).Wait();
                }
            }

            // Reached when every attempt fails; the message carries the attempt count, for example
            // 50.
            throw new Exception($"Unable to retrieve ServiceKey after {MaximumBootstrapRetries} attempts");
        }

        protected void LogErrorAndPrepareConfigurationFailedResponse(string error, IDictionary<string, string> properties)
        {
            Context.Log.Write(Common.LogEntryType.Error, error);
            // With null properties only the log entry and the exit code change.
            if (properties != null)
            {
                properties["ConfigurationFailedDescription"] = error;
                // this will allow the controller to modify the installation status
                SaveSharedProperties(properties);
            }
            // Set in every case; Main returns this value as the process exit code.
            Context.ExitCode = 1729;
        }

    }
}
