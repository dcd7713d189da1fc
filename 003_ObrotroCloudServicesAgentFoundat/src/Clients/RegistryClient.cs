/*
 * Turns colon-separated registry paths into calls on the registry provider over a local named-pipe
 * WCF channel. Each public method splits the path into a hive and subkey with
 * GetRegistryHiveFromPath, then forwards them. Value types are mapped through
 * ConvertToRegistryValueKind where needed. The constructor builds one channel factory and proxy
 * that every call shares, and Dispose closes both.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    public sealed class RegistryClient : IRegistryClient, IDisposable
    {
        /// <summary>
        /// Client and service must agree on this local pipe address.
        /// </summary>
        private const string EndpointPath = "net.pipe://localhost/AgentSystem/Registry";
        private readonly ChannelFactory<IRegistryProvider> _channelFactory;
        private readonly IRegistryProvider _registryProvider;

        public RegistryClient(ILogContext logContext)
        {
            // Uses transport security on the pipe. Send and receive timeouts are both five
            // minutes, so a registry call that runs longer fails with a timeout.
            NetNamedPipeBinding netNamedPipeBinding =
                new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
                {
                    SendTimeout = TimeSpan.FromMinutes(5),
                    ReceiveTimeout = TimeSpan.FromMinutes(5)
                };

            _channelFactory = new ChannelFactory<IRegistryProvider>(netNamedPipeBinding, new EndpointAddress(EndpointPath));
            // The behaviour carrying the log context has to be added before CreateChannel opens
            // the factory, or it cannot be attached to this endpoint.
            _channelFactory.Endpoint.EndpointBehaviors.Add(new TransactionEndpointBehavior(logContext));
            _registryProvider =
                _channelFactory.CreateChannel();
        }

        public CommunicationState CommunicationState => _channelFactory.State;

        /// <summary>
        /// Path errors throw ArgumentException here, as they do in both delete methods. Only
        /// SetRegistryKeyValue converts failures into a response.
        /// </summary>
        public RegistryProviderResponse CreateRegistryKey(string path)
        {
            string subKey;
            Microsoft.Win32.RegistryHive hive = GetRegistryHiveFromPath(path, out subKey);
            return _registryProvider.CreateRegistryKey(hive, subKey);
        }

        public RegistryProviderResponse SetRegistryKeyValue(string path, string valueName, RegistryValueType valueType, string value)
        {
            // Any exception, whether from path parsing or from the remote call, becomes an Error
            // response holding the full exception text. Callers therefore check Status rather than
            // catching.
            try
            {
                string subKey;
                Microsoft.Win32.RegistryHive hive = GetRegistryHiveFromPath(path, out subKey);
                Microsoft.Win32.RegistryValueKind registryValueType = ConvertToRegistryValueKind(valueType);
                return _registryProvider.SetRegistryKeyValue(hive, subKey, valueName, registryValueType, value);
            }
            catch (Exception exception)
            {
                return new RegistryProviderResponse
                {
                    Status = RegistryStatus.Error,
                    ErrorDetail = exception.ToString()
                };
            }

        }
        
        public RegistryProviderResponse DeleteRegistryKey(string path)
        {
            string subKey;
            Microsoft.Win32.RegistryHive hive = GetRegistryHiveFromPath(path, out subKey);
            return _registryProvider.DeleteRegistryKey(hive, subKey);
        }

        public RegistryProviderResponse DeleteRegistryValue(string path, string valueName)
        {
            string subKey;
            Microsoft.Win32.RegistryHive hive = GetRegistryHiveFromPath(path, out subKey);
            return _registryProvider.DeleteRegistryValue(hive, subKey, valueName);
        }

        /// <summary>
        /// Splits the path on colons: the first part names the hive, and each later part is
        /// appended with a leading backslash. For example, "HKLM:SOFTWARE:App" gives LocalMachine
        /// and "\SOFTWARE\App", while "HKLM" alone gives an empty subkey. A null or empty path, or
        /// an unknown hive name, throws ArgumentException.
        /// </summary>
        private Microsoft.Win32.RegistryHive GetRegistryHiveFromPath(string path, out string subKeyInfo)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new System.ArgumentException("Path must contain a value");
            }

            var pathParts = path.Split(@":".ToCharArray());

            if (pathParts.Length == 0)
            {
                throw new System.ArgumentException(@"Path must have hive:\key...");
            }

            string hiveString = pathParts[0];

            subKeyInfo = String.Empty;

            for (int i = 1; i < pathParts.Length; i++)
            {
                subKeyInfo += @"\" + pathParts[i];
            }

            // Matching ignores case. Each hive accepts a short alias, its HKEY_ name and a plain
            // word, so "HKCU", "hkey_current_user" and "CurrentUser" all give CurrentUser.
            switch (hiveString.ToLower())
            {
                case "classesroot":
                case "hkcr":
                case "hkey_classes_root":
                    return Microsoft.Win32.RegistryHive.ClassesRoot;


                case "hkcc":
                case "currentconfig":
                case "hkey_current_config":
                    return Microsoft.Win32.RegistryHive.CurrentConfig;


                case "currentuser":
                case "hkcu":
                case "hkey_current_user":
                    return Microsoft.Win32.RegistryHive.CurrentUser;


                case "hklm":
                case "localmachine":
                case "hkey_local_machine":
                    return Microsoft.Win32.RegistryHive.LocalMachine;


                case "users":
                case "hku":
                case "hkey_users":
                    return Microsoft.Win32.RegistryHive.Users;

                // Hives outside these five, such as PerformanceData, are rejected.
                default:
                    throw new System.ArgumentException("Unsupported Hive: " + hiveString);
            }
        }


        /// <summary>
        /// Maps one-to-one onto Win32 value kinds; a value outside the six defined members becomes
        /// Unknown instead of throwing.
        /// </summary>
        private Microsoft.Win32.RegistryValueKind ConvertToRegistryValueKind(RegistryValueType valueType)
        {
            Microsoft.Win32.RegistryValueKind ret;
            switch (valueType)
            {
                case RegistryValueType.Binary:
                    ret = Microsoft.Win32.RegistryValueKind.Binary;
                    break;
                case RegistryValueType.Dword:
                    ret = Microsoft.Win32.RegistryValueKind.DWord;
                    break;
                case RegistryValueType.ExpandedString:
                    ret = Microsoft.Win32.RegistryValueKind.ExpandString;
                    break;
                case RegistryValueType.MultiString:
                    ret = Microsoft.Win32.RegistryValueKind.MultiString;
                    break;
                case RegistryValueType.Qword:
                    ret = Microsoft.Win32.RegistryValueKind.QWord;
                    break;
                case RegistryValueType.String:
                    ret = Microsoft.Win32.RegistryValueKind.String;
                    break;
                default:
                    ret = Microsoft.Win32.RegistryValueKind.Unknown;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Disposes the proxy before closing the factory. Close throws on a faulted factory, and
        /// Abort then tears it down without the graceful close.
        /// </summary>
        public void Dispose()
        {
            _registryProvider.DisposeEx();
            if (_channelFactory != null
                && _channelFactory.State != CommunicationState.Closed)
            {
                try
                {
                    _channelFactory.Close();
                }
                catch (Exception)
                {
                    _channelFactory.Abort();
                }
            }
        }
    }


}
