using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// This class implements the IRegistryProvider contract.
    /// </summary>
    /// <remarks>
    /// This class is a wrapper of the Microsoft.Win32.Registry and Imports the functionality of Microsoft.Win32.Registry to performs system level registry operations
    /// </remarks>
    public sealed class RegistryProvider : IRegistryProvider
    {
        private readonly ILogContext _logContext;
        private readonly IRegistry _registry;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name= "logContext"></param>
        /// <param name= "registryFactory"></param>
        public RegistryProvider(ILogContext logContext, IRegistryFactory registryFactory = null)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _registry = (registryFactory ?? new RegistryFactory()).Create();
        }

        /// <summary>
        /// Creates a new subkey at the specified location or opens it if it already exists.
        /// </summary>
        /// <param name= "hive">hive for the registry key to create</param>
        /// <param name= "subKey">Sub Key where the registry key should be created</param>
        /// <returns>a value indicating how the call succeeded or failed</returns>
        public RegistryProviderResponse CreateRegistryKey(RegistryHive hive, string subKey)
        {
            using (_logContext.Transaction.Start())
            {
                var replyMessage = new RegistryProviderResponse();
                    try
                    {
                        // A leading backslash is removed because CreateSubKey expects a path
                        // relative to the hive root.
                        var trimmedSubKey = subKey.TrimStart('\\');
                        // The existence check gets the untrimmed path, because it trims the path
                        // on its own.
                        if (!RegistrySubKeyExists(hive, subKey))
                        {
                            _logContext.Log.Information($"CreateRegistryKey({hive}, '{trimmedSubKey}') Creating");
                            using (var localMachine = GetRegistryKey(hive))
                            {
                                localMachine.CreateSubKey(trimmedSubKey);
                            }
                        }
                        else
                        {
                            _logContext.Log.Information($"CreateRegistryKey({hive}, '{trimmedSubKey}') NotChanged");
                            replyMessage.Status = RegistryStatus.NotChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        replyMessage.Status = RegistryStatus.Error;
                        replyMessage.ErrorDetail = $"CreateRegistryKey Error: {ex}";
                    }
                    return replyMessage;
            }
        }

        /// <summary>
        /// Sets the specified name/value pair in the specified registry key. If the key does not exist, then it will be created
        /// </summary>
        /// <param name="hive">hive for the registry subKey</param>
        /// <param name="subKey">subKey where the name/value should be set</param>
        /// <param name="valueName">name of the value to set</param>
        /// <param name="valueType">Type of the value</param>
        /// <param name="value">The value to store.</param>
        /// <returns>
        /// Status and an error message if the call failed
        /// </returns>
        public RegistryProviderResponse SetRegistryKeyValue(RegistryHive hive, string subKey, string valueName, Microsoft.Win32.RegistryValueKind valueType, string value)
        {
            using (_logContext.Transaction.Start())
            {
                var replyMessage = new RegistryProviderResponse();
                    try
                    {
                        var trimmedSubKey = subKey.TrimStart('\\');
                        var itemValue = GetItemValue(valueType, value);

                        // Comparing before writing keeps repeated requests idempotent, and
                        // NotChanged tells callers that nothing was written.
                        if (!RegistryValueIsSet(hive, subKey, valueName, valueType, itemValue))
                        {
                            _logContext.Log.Information($"SetRegistryKeyValue({hive}, '{trimmedSubKey}', '{valueName}', '{valueType}', <object>) Setting");

                            using (var localMachine = GetRegistryKey(hive))
                            {
                                // CreateSubKey opens or creates the full path, so missing
                                // intermediate keys are created along with the value.
                                using (var regSubKey = localMachine.CreateSubKey(trimmedSubKey))
                                {
                                    if (regSubKey == null)
                                    {
                                        throw new Exception($"Error Creating SubKey: {trimmedSubKey}");
                                    }

                                    regSubKey.SetValue(valueName, itemValue, valueType);
                                }
                            }
                        }
                        else
                        {
                            _logContext.Log.Information($"SetRegistryKeyValue({hive}, '{trimmedSubKey}', '{valueName}', '{valueType}', <object>) NotChanged");
                            replyMessage.Status = RegistryStatus.NotChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        replyMessage.Status = RegistryStatus.Error;
                        replyMessage.ErrorDetail = $"SetRegistryKeyValue Error: {ex}";
                    }
                    return replyMessage;
            }
        }

        /// <summary>
        /// Deletes the specified subKey and any child subkeys recursively.
        /// </summary>
        /// <param name="hive">hive for the registry subKey to delete</param>
        /// <param name="subKey">Sub Key to be deleted</param>
        /// <returns>
        /// Status and an error message if the call failed
        /// </returns>
        public RegistryProviderResponse DeleteRegistryKey(RegistryHive hive, string subKey)
        {
            using (_logContext.Transaction.Start())
            {
                var replyMessage = new RegistryProviderResponse();
                    try
                    {
                        var trimmedSubKey = subKey.TrimStart('\\');

                        if (RegistrySubKeyExists(hive, subKey))
                        {
                            _logContext.Log.Information($"DeleteRegistryKey({hive}, '{trimmedSubKey}') Deleting");
                            using (var localMachine = GetRegistryKey(hive))
                            {
                                // DeleteSubKeyTree removes all child keys too, not only an empty
                                // key.
                                localMachine.DeleteSubKeyTree(trimmedSubKey);
                            }
                        }
                        else
                        {
                            _logContext.Log.Information($"DeleteRegistryKey({hive}, '{trimmedSubKey}') NotChanged");
                            replyMessage.Status = RegistryStatus.NotChanged;
                        }
                    }
                    catch (Exception ex)
                    {
                        replyMessage.Status = RegistryStatus.Error;
                        replyMessage.ErrorDetail = $"DeleteRegistryKey Error: {ex}";
                    }
                    return replyMessage;
            }
        }

        /// <summary>
        /// Deletes the specified value name pair in the specified registry key.
        /// </summary>
        /// <remarks>
        /// This function works with sub registry keys also.
        /// </remarks>
        /// <param name="hive">hive of the registry</param>
        /// <param name="subKey">subKey where the value name/value pair should be set</param>
        /// <param name="valueName">name of the value to set</param>
        /// <returns>
        /// Status and an error message if the call failed
        /// </returns>
        public RegistryProviderResponse DeleteRegistryValue(RegistryHive hive, string subKey, string valueName)
        {
            using (_logContext.Transaction.Start())
            {
                var replyMessage = new RegistryProviderResponse();
                    try
                    {
                        var trimmedSubKey = subKey.TrimStart('\\');

                        if (RegistryValueExists(hive, subKey, valueName))
                        {
                            _logContext.Log.Information($"DeleteRegistryValue({hive}, '{trimmedSubKey}', '{valueName}') Deleting");
                            using (var localMachine = GetRegistryKey(hive))
                            {
                                // CreateSubKey is used as an open-for-write. The key was just
                                // found to exist, so normally nothing is created.
                                using (var regSubKey = localMachine.CreateSubKey(trimmedSubKey))
                                {
                                    regSubKey?.DeleteValue(valueName);
                                }
                            }
                        }
                        else
                        {
                            _logContext.Log.Information($"DeleteRegistryValue({hive}, '{trimmedSubKey}', '{valueName}') NotChanged");
                            replyMessage.Status = RegistryStatus.NotChanged;
                        }

                    }
                    catch (Exception ex)
                    {
                        replyMessage.Status = RegistryStatus.Error;
                        replyMessage.ErrorDetail = $"DeleteRegistryValue Error: {ex}";
                    }
                    return replyMessage;
            }
        }

        /// <summary>
        /// Check if the value name exists, and the value is correctly set.
        /// </summary>
        /// <param name="hive">hive of the registry</param>
        /// <param name="subKey">subKey to check for the specified value name</param>
        /// <param name="valueName"> name of the value to check</param>
        /// <param name="valueType">Type of the value</param>
        /// <param name="value">The value stored.</param>
        /// <returns>
        /// Whether the value has been set
        /// </returns>
        public bool RegistryValueIsSet(RegistryHive hive, string subKey, string valueName, RegistryValueKind valueType, object value)
        {
            var keys = subKey.TrimStart('\\').TrimEnd('\\').Split('\\');
            var resultKeys = new List<IRegistryKey>(keys.Length + 1);
            try
            {
                resultKeys.Add(GetRegistryKey(hive));
                // Index 0 is the hive already added, so segment i-1 is opened under
                // resultKeys[i-1]. Example: "A\B" gives [hive, A, A\B].
                for (var indx = 0; indx < keys.Length + 1; indx++)
                {
                    if (indx != 0)
                    {
                        // When a parent is null this throws NullReferenceException, and the catch
                        // turns that into false.
                        resultKeys.Add(resultKeys[indx - 1].OpenSubKey(keys[indx - 1]));
                    }
                }

                var resultKey = resultKeys.Last();

                // A null key gives a null kind, which never equals valueType, so a missing key
                // returns false here.
                if (resultKey?.GetValueKind(valueName) != valueType)
                {
                    return false;
                }

                var resultValue = resultKey.GetValue(valueName);

                // String arrays need an element-by-element comparison, because Equals on arrays
                // compares references.
                if (valueType == RegistryValueKind.MultiString)
                {
                    if (!(resultValue is string[] resultValues) || !(value is string[] values) || !resultValues.SequenceEqual(values))
                    {
                        return false;
                    }
                }
                else
                {
                    // For a QWord the stored long must match a long. A DWord comes back from the
                    // registry as an int, which matches what GetItemValue produces.
                    if (resultValue == null || !resultValue.Equals(value))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                foreach (var key in resultKeys)
                {
                    key?.Dispose();
                }
            }
        }

        /// <summary>
        /// Check if the value name exists.
        /// </summary>
        /// <param name="hive">hive of the registry</param>
        /// <param name="subKey">subKey to check for the specified value name</param>
        /// <param name="valueName">name of the value to set</param>
        /// <returns>
        /// Whether the value exists
        /// </returns>
        public bool RegistryValueExists(RegistryHive hive, string subKey, string valueName)
        {
            var keys = subKey.TrimStart('\\').TrimEnd('\\').Split('\\');
            var resultKeys = new List<IRegistryKey>(keys.Length + 1);
            try
            {
                resultKeys.Add(GetRegistryKey(hive));
                for (var indx = 0; indx < keys.Length + 1; indx++)
                {
                    if (indx != 0)
                    {
                        resultKeys.Add(resultKeys[indx - 1].OpenSubKey(keys[indx - 1]));
                    }
                }

                var valueNames = resultKeys.Last()?.GetValueNames();
                // Value names are compared without regard to case, as the registry does.
                if (valueNames == null || !valueNames.Contains(valueName, StringComparer.OrdinalIgnoreCase))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {

                return false;
            }
            finally
            {
                foreach (var key in resultKeys)
                {
                    key?.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks if a subkey exists in a given registry hive
        /// </summary>
        /// <param name="hive">hive to check for the subkey</param>
        /// <param name="subKey">subKey to check for</param>
        /// <returns></returns>
        public bool RegistrySubKeyExists(RegistryHive hive, string subKey)
        {
            var keys = subKey.TrimStart('\\').TrimEnd('\\').Split('\\');
            var resultKeys = new List<IRegistryKey>(keys.Length + 1);
            try
            {
                resultKeys.Add(GetRegistryKey(hive));
                for (var indx = 0; indx < keys.Length + 1; indx++)
                {
                    if (indx != 0)
                    {
                        resultKeys.Add(resultKeys[indx - 1].OpenSubKey(keys[indx - 1]));
                    }
                }

                var registryKey = resultKeys.Last();
                // Name includes the hive prefix, so a substring test is used instead of an
                // equality test.
                if (registryKey != null && registryKey.Name.IndexOf(subKey.Trim('\\'), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {

                return false;
            }
            finally
            {
                foreach (var key in resultKeys)
                {
                    key?.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets the registry key using a given registry hive
        /// </summary>
        /// <param name="registryHive">Registry Hive</param>
        /// <returns>IRegistryKey object for the hive</returns>
        public IRegistryKey GetRegistryKey(RegistryHive registryHive)
        {
            switch (registryHive)
            {
                case RegistryHive.ClassesRoot: { return _registry.ClassesRoot; }
                case RegistryHive.LocalMachine: { return _registry.LocalMachine; }
                case RegistryHive.CurrentConfig: { return _registry.CurrentConfig; }
                case RegistryHive.CurrentUser: { return _registry.CurrentUser; }
                case RegistryHive.Users: { return _registry.Users; }
                default: { throw new ArgumentException($"Invalid RegistryHive: {registryHive}"); }
            }
        }

        #region Private methods

        /// <summary>
        /// Gets the item value for the given value type and value
        /// </summary>
        /// <param name="valueType">Type of the value</param>
        /// <param name="value">value in string format</param>
        /// <returns>item value object</returns>
        private object GetItemValue(RegistryValueKind valueType, string value)
        {
            switch (valueType)
            {
                case RegistryValueKind.DWord:
                    {
                        if (!int.TryParse(value, out var intValue))
                        {
                            throw new ArgumentException($"Bad {valueType} sent for the Item Value {value}");
                        }
                        return intValue;
                    }
                case RegistryValueKind.QWord:
                    {
                        if (!long.TryParse(value, out var longValue))
                        {
                            throw new ArgumentException($"Bad {valueType} sent for the Item Value {value}");
                        }
                        return longValue;
                    }
                case RegistryValueKind.MultiString:
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            try
                            {
                                // A JSON "null" deserialises to null and is rejected. Any parse
                                // error is rethrown as ArgumentException.
                                var values = JsonConvert.DeserializeObject<List<string>>(value);
                                if (values == null)
                                {
                                    throw new ArgumentException($"Bad {valueType} sent for the Item Value {value}");
                                }

                                return values.ToArray();
                            }
                            catch (Exception)
                            {
                                throw new ArgumentException($"Bad {valueType} sent for the Item Value {value}");
                            }
                        }
                        else
                        {
                            return Array.Empty<string>();
                        }
                    }
                case RegistryValueKind.Binary:
                    {
                        // Invalid base64 throws FormatException, which the callers report as
                        // Failed.
                        return Convert.FromBase64String(value);
                    }
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    {
                        return value;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
    }
}
