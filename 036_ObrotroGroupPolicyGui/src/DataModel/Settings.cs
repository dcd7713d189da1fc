using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>The state of a setting in a policy.</summary>
    public enum State
    {
        /// <summary>Left out of the policy, e.g. as not applicable to the product versions it is for.</summary>
        NotConfigured,
        /// <summary>Not given a value by the policy: it takes the inherited one. New settings start here.</summary>
        Inherit,
        Enabled,
        Disabled
    }

    /// <summary>The value of a setting, as its edit control binds it.</summary>
    public sealed class SettingValue : INotifyPropertyChanged
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                {
                    return;
                }
                var old = _value;
                _value = value;
                Transaction.Record(() => Value = old);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// One setting a policy can hold: its name, the category it is listed under, the phase it belongs to, its default
    /// value and the type and edit control of its value. Definitions are known by name; a policy document names the
    /// settings it holds.
    /// </summary>
    public sealed class SettingDefinition
    {
        private static readonly Dictionary<string, SettingDefinition> Catalog = new Dictionary<string, SettingDefinition>(StringComparer.OrdinalIgnoreCase);

        private SettingDefinition(string name, Phase phase)
        {
            Name = name;
            DisplayName = name;
            Phase = phase;
            Category = string.Empty;
            Metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            StringTables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            SupportedVersions = VersionToken.Parse("P=*");
        }

        /// <summary>The definition of the named setting, created on first use.</summary>
        public static SettingDefinition Get(string name, Phase phase)
        {
            lock (Catalog)
            {
                SettingDefinition definition;
                if (!Catalog.TryGetValue(name, out definition))
                {
                    definition = new SettingDefinition(name, phase);
                    Catalog.Add(name, definition);
                }
                return definition;
            }
        }

        /// <summary>The definitions known so far.</summary>
        public static IList<SettingDefinition> Known
        {
            get
            {
                lock (Catalog)
                {
                    return new List<SettingDefinition>(Catalog.Values);
                }
            }
        }

        public string Name { get; }

        public string DisplayName { get; set; }

        /// <summary>The category path, parts separated by backslashes.</summary>
        public string Category { get; set; }

        public Phase Phase { get; }

        /// <summary>Extra facts about the setting; "default" is its default value.</summary>
        public IDictionary<string, string> Metadata { get; }

        /// <summary>The texts the edit control shows for the values it offers.</summary>
        public IDictionary<string, string> StringTables { get; }

        public VersionToken SupportedVersions { get; set; }

        /// <summary>The type of the value object (DataObject) of the setting.</summary>
        public Type SettingType
        {
            get { return typeof(SettingValue); }
        }

        /// <summary>The UserControl that edits the value object.</summary>
        public Type EditControlType
        {
            get { return typeof(Obrotro.GroupPolicy.Gui.Views.EditControls.SettingValueEditControl); }
        }

        public string DefaultValue
        {
            get
            {
                string value;
                return Metadata.TryGetValue("default", out value) ? value : string.Empty;
            }
        }

        public string DefaultSummaryString
        {
            get { return string.IsNullOrEmpty(DefaultValue) ? "(default)" : DefaultValue; }
        }
    }

    /// <summary>
    /// A setting as a policy holds it: its state and value. BeginEdit gives a copy that Commit writes back; changes of
    /// the state and value are recorded in the open transaction.
    /// </summary>
    public sealed class SettingInstance : INotifyPropertyChanged
    {
        private State _state;
        private bool _configured;
        private SettingInstance _original;

        public SettingInstance(SettingDefinition definition)
        {
            Definition = definition;
            DataObject = new SettingValue { Value = definition.DefaultValue };
            _state = State.Inherit;
        }

        public SettingDefinition Definition { get; }

        public SettingValue DataObject { get; private set; }

        public State State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                {
                    return;
                }
                var old = _state;
                _state = value;
                Transaction.Record(() => State = old);
                OnPropertyChanged("State");
            }
        }

        /// <summary>True once the setting has been added to the policy or changed there.</summary>
        public bool Configured
        {
            get { return _configured || (State != State.NotConfigured && State != State.Inherit); }
        }

        public string Summary
        {
            get
            {
                switch (State)
                {
                    case State.Enabled:
                        return string.IsNullOrEmpty(DataObject.Value) ? "Enabled" : DataObject.Value;
                    case State.Disabled:
                        return "Disabled";
                    default:
                        return Definition.DefaultSummaryString;
                }
            }
        }

        public void SetConfigured()
        {
            if (_configured)
            {
                return;
            }
            _configured = true;
            Transaction.Record(() => _configured = false);
            OnPropertyChanged("Configured");
        }

        /// <summary>Takes the setting out of the policy again, so it is no longer written with it.</summary>
        public void SetNotConfigured()
        {
            if (!_configured)
            {
                return;
            }
            _configured = false;
            Transaction.Record(() => _configured = true);
            OnPropertyChanged("Configured");
        }

        /// <summary>Takes the setting back to the inherited state with the default value.</summary>
        public void RevertToDefault()
        {
            State = State.Inherit;
            DataObject.Value = Definition.DefaultValue;
            OnPropertyChanged("Summary");
        }

        public SettingInstance BeginEdit()
        {
            var copy = new SettingInstance(Definition) { _original = this };
            copy.CopyFrom(this);
            return copy;
        }

        public void Commit()
        {
            if (_original == null)
            {
                throw new InvalidOperationException("Only a copy made by BeginEdit can be committed.");
            }
            _original.CopyFrom(this);
        }

        internal void CopyFrom(SettingInstance other)
        {
            State = other.State;
            DataObject.Value = other.DataObject.Value;
            if (other._configured)
            {
                SetConfigured();
            }
            OnPropertyChanged("Summary");
        }

        internal void Load(State state, string value)
        {
            _state = state;
            _configured = true;
            DataObject = new SettingValue { Value = value };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>Implemented by an edit control's view model that holds changes until they are saved into the setting.</summary>
    public interface ICommitChange
    {
        void SaveChange();
    }
}
