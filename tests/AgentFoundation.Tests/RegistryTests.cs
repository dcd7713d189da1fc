/*
 * Writes, reads and deletes values through RegistryHelper in the registry store under
 * OBROTRO_REGISTRY_ROOT, which TestEnvironment points at a per-run folder. It checks that a
 * missing key and a value that cannot be converted come back as result codes rather than
 * exceptions. It also checks that Settings keeps its values under the product key.
 */
using Microsoft.Win32;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Xunit;

namespace AgentFoundation.Tests
{
    /// <summary>Registry settings through the agent's helpers, over the file-backed registry.</summary>
    public class RegistryTests
    {
        private const string Key = @"SOFTWARE\Obrotro\CloudServices\Tests\RegistryHelper";

        [Fact]
        public void RegistryHelper_SetGetDelete_RoundTrip()
        {
            // The DWord value is given as the string "8080", and the read below expects it back as
            // the integer 8080.
            Assert.Equal(RegistryOperationResult.Success, RegistryHelper.SetValue(RegistryHive.LocalMachine, Key, "Port", RegistryValueKind.DWord, "8080").OperationResult);

            // This overload takes the hive as its name "LocalMachine" instead of the enum.
            var read = RegistryHelper.GetValue("LocalMachine", Key, "Port");
            Assert.Equal(RegistryOperationResult.Success, read.OperationResult);
            Assert.Equal(8080, read.Value);

            Assert.Equal(RegistryOperationResult.Success, RegistryHelper.DeleteValue(RegistryHive.LocalMachine, Key, "Port").OperationResult);
            // The key is still there after the delete, so the result is ValueNotFound, not
            // KeyNotFound.
            Assert.Equal(RegistryOperationResult.ValueNotFound, RegistryHelper.GetValue(RegistryHive.LocalMachine, Key, "Port").OperationResult);
        }

        [Fact]
        public void RegistryHelper_MissingKeyAndBadKind_AreReportedNotThrown()
        {
            Assert.Equal(RegistryOperationResult.KeyNotFound, RegistryHelper.GetValue(RegistryHive.LocalMachine, Key + @"\Missing", "Port").OperationResult);
            // "not a number" cannot become a DWord, and the test expects Error rather than an
            // exception.
            Assert.Equal(RegistryOperationResult.Error, RegistryHelper.SetValue(RegistryHive.LocalMachine, Key, "Port", RegistryValueKind.DWord, "not a number").OperationResult);
        }

        [Fact]
        public void Settings_WritesAndReadsValuesUnderAgentFoundationKey()
        {
            // The installer creates the product key; Settings then keeps its values there.
            RegistryHelper.SetValue(RegistryHive.LocalMachine, RegistryHelper.AgentFoundationRegistry, "Installed", RegistryValueKind.String, "yes");
            var settings = new Settings(new TestLogContext());

            settings.EncryptedSerializedSettings = "cipher-text";

            // A new Settings object without a log context reads the same value, so the value lives
            // in the registry and not in the instance.
            Assert.Equal("cipher-text", new Settings().EncryptedSerializedSettings);
            Assert.Equal("cipher-text", RegistryHelper.GetValue(RegistryHive.LocalMachine, RegistryHelper.AgentFoundationRegistry, "EncryptedSerializedSettings").Value);
        }
    }
}
