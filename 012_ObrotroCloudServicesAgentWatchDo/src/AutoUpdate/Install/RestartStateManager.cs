/*
 * Persists a restart command and its time between runs, logging each save and reading the state
 * back once. Saving goes through the base class as JSON in a registry value named RestartState.
 * Loading tries that registry value first and clears it, then falls back to an XML file in the
 * temp folder, which is deleted after reading.
 */
using System;
using System.IO;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public sealed class RestartStateManager : StateManager<RestartState>
    {
        const string RestartStateFileName = "AgentWatchDogRestartState.xml";

        /// <summary>
        /// The property name passed to the base is the registry value name that both save and load
        /// use.
        /// </summary>
        public RestartStateManager(ILogContext logger, IDataAccess dataAccess = null) : base(logger, "RestartState", dataAccess)
        {
        }

        public override bool SaveState(RestartState state)
        {
            _logger.Log.Information($"Restart State: {state.Command}:{state.DateTime}");

            return base.SaveState(state);
        }

        public override RestartState LoadState()
        {
            try
            {
                // Clearing runs only after deserialization succeeds, so a value that fails to
                // parse stays in place while the file fallback is tried.
                string jsonString = _dataAccess.GetRegistryValue<string>("SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation", _propertyName, string.Empty);
                var state = JsonConvert.DeserializeObject<RestartState>(jsonString);
                _dataAccess.SetRegistryValue("SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation", _propertyName, string.Empty);
                // A null result, for example from an empty value, falls through to the temp file.
                if (state != null)
                    return state;
            }
            catch (Exception e)
            {
                _logger.Log.Information("Error loading state: " + e.Message);
            }

            try
            {
                // Try to load state from the temp directory
                string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), RestartStateFileName);
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(RestartState));
                var sr = new StreamReader(filePath);

                RestartState state = (RestartState)serializer.Deserialize(sr);
                sr.Close();

                _logger.Log.Information("Delete State File " + filePath);
                // The file is deleted after a successful read, so the state is consumed once.
                File.Delete(filePath);
                return state;
            }
            catch (Exception e)
            {
                // A missing or unreadable file ends as null, logged at Information level.
                _logger.Log.Information("Error loading state: " + e.Message);
                return null;
            }
        }
    }
}
