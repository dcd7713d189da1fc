using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.CloudServices.Agent
{
    /// <summary>
    /// Named settings gathered from the configuration sources. Names ignore case; values keep the
    /// type they were stored with and are converted when read as another type.
    /// </summary>
    public sealed class AgentConfiguration : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly ConcurrentDictionary<string, object> _settings = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Set<T>(string name, T value)
        {
            _settings[name] = value;
        }

        /// <summary>
        /// With overwrite false, settings already present keep their value and only new names are
        /// added.
        /// </summary>
        public void Merge(IDictionary<string, object> settings, bool overwrite)
        {
            if (settings == null)
            {
                return;
            }

            foreach (var setting in settings)
            {
                if (overwrite)
                {
                    _settings[setting.Key] = setting.Value;
                }
                else
                {
                    _settings.TryAdd(setting.Key, setting.Value);
                }
            }
        }

        public bool HasSetting(string name)
        {
            return _settings.TryGetValue(name, out var value) && value != null;
        }

        /// <summary>
        /// False when the setting is missing or its value cannot be converted to T.
        /// </summary>
        public bool TryGetSetting<T>(string name, out T value)
        {
            value = default(T);
            if (!_settings.TryGetValue(name, out var stored) || stored == null)
            {
                return false;
            }

            if (stored is T typed)
            {
                value = typed;
                return true;
            }

            try
            {
                value = (T)Convert.ChangeType(stored, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _settings.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
