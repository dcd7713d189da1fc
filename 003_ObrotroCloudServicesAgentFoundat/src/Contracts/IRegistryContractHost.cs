/*
 * Service side of RegistryClient. Operations take an already-parsed RegistryHive and subkey, plus
 * Win32's RegistryValueKind. All four return a RegistryProviderResponse whose Status is a
 * RegistryStatus value.
 */
using System.ServiceModel;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    [ServiceContract]
    public interface IRegistryProvider
    {
        [OperationContract]
        RegistryProviderResponse CreateRegistryKey(RegistryHive hive, string subKey);

        [OperationContract]
        RegistryProviderResponse SetRegistryKeyValue(RegistryHive hive, string subKey, string valueName, RegistryValueKind valueType, string value);

        [OperationContract]
        RegistryProviderResponse DeleteRegistryKey(RegistryHive hive, string subKey);

        [OperationContract]
        RegistryProviderResponse DeleteRegistryValue(RegistryHive hive, string subKey, string valueName);
    }

    public enum RegistryStatus
    {
        Error,
        Changed,
        NotChanged
    }
}
