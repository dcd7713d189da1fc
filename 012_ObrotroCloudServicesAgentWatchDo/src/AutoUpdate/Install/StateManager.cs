/*
 * Base for small state objects stored as JSON in one registry value under a fixed key. Subclasses
 * supply the value name, and SaveState and LoadState are virtual so they can add logging or other
 * sources. Both catch exceptions and report failure as false or null.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public abstract class StateManager<T> : IStateManager<T>
        where T : class
    {
        protected readonly IDataAccess _dataAccess;
        protected readonly ILogContext _logger;
        protected readonly string _propertyName;

        protected StateManager(ILogContext logger, string propertyName, IDataAccess dataAccess = null)
        {
            _logger = logger;
            // When no data access is injected, a DataAccess built with the logger is used.
            _dataAccess = dataAccess ?? new DataAccess(logger);
            _propertyName = propertyName;
        }

        public virtual bool SaveState(T state)
        {
            try
            {
                // Returns true only when the registry write did not throw; errors are logged at
                // Information level and give false.
                var rawData = JsonConvert.SerializeObject(state);
                _dataAccess.SetRegistryValue("SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation", _propertyName, rawData ?? string.Empty);
                return true;
            }
            catch (Exception e)
            {
                _logger.Log.Information("Error saving state: " + e.Message);
            }

            return false;
        }

        public virtual T LoadState()
        {
            try
            {
                var dataStr = _dataAccess.GetRegistryValue("SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation", _propertyName, string.Empty);
                // An empty stored value deserializes to null, and a parse error is logged and also
                // ends as null.
                return JsonConvert.DeserializeObject<T>(dataStr);
            }
            catch (Exception e)
            {
                _logger.Log.Information("Error loading state: " + e.Message);
            }

            return null;
        }
    }
}
