/*
 * Checks AgentConfiguration.Merge. Without overwriting, a key already set keeps its value and new
 * keys are added. With overwriting, a present key is replaced, and TryGetSetting succeeds only
 * when the stored value can be read as the requested type.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Agent;
using Xunit;

namespace SignalBus.Tests
{
    public class AgentConfigurationTests
    {
        [Fact]
        public void MergeKeepsPresentSettingsUnlessOverwritingAndReadsConvertibleValuesOnly()
        {
            var configuration = new AgentConfiguration();
            configuration.Set("PollingIntervalInMinutes", 5);
            // With overwrite false, the string "7" does not replace the 5 already set, but
            // "customer" is new and so is added.
            configuration.Merge(new Dictionary<string, object> { ["PollingIntervalInMinutes"] = "7", ["customer"] = "c1" }, false);

            Assert.True(configuration.TryGetSetting("PollingIntervalInMinutes", out int kept));
            Assert.Equal(5, kept);
            Assert.True(configuration.HasSetting("customer"));

            // With overwrite true, "7" replaces 5 and is then read back as the int 7.
            configuration.Merge(new Dictionary<string, object> { ["PollingIntervalInMinutes"] = "7", ["ReconnectExtraJitterInSeconds"] = "soon" }, true);

            Assert.True(configuration.TryGetSetting("PollingIntervalInMinutes", out int replaced));
            Assert.Equal(7, replaced);
            // "soon" cannot be read as an int, so TryGetSetting reports false.
            Assert.False(configuration.TryGetSetting("ReconnectExtraJitterInSeconds", out int _));
        }
    }
}
