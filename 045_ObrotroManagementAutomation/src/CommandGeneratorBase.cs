using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// Provides functionality for constructing commands.
    /// </summary>
    [System.CLSCompliant(false)]
    public abstract class CommandGeneratorBase
    {
        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <value>The command.</value>
        public abstract Command Command { get; }

        /// <summary>
        /// Stores the value for the Verbose common parameter.
        /// </summary>
        private bool _Verbose, _Verbose_set;
        /// <summary>
        /// Gets or sets the Verbose commong parameter.
        /// </summary>
        /// <value><c>true</c> if verbose; otherwise, <c>false</c>.</value>
        public bool Verbose
        {
            get
            {
                return _Verbose;
            }
            set
            {
                // The flag is raised even when the assigned value equals the default, because what
                // matters is that the caller chose the value, not what it is.
                _Verbose_set = true;
                _Verbose = value;
            }
        }
        /// <summary>
        /// Stores the value for the Debug common parameter.
        /// </summary>
        private bool _Debug, _Debug_set;
        /// <summary>
        /// Gets or sets the Debug commong parameter.
        /// </summary>
        /// <value><c>true</c> if debug; otherwise, <c>false</c>.</value>
        public bool Debug
        {
            get
            {
                return _Debug;
            }
            set
            {
                // Same set-flag pattern as Verbose: assigning false still marks Debug as
                // explicitly passed.
                _Debug_set = true;
                _Debug = value;
            }
        }
        /// <summary>
        /// Stores the value for the WarningAction common parameter.
        /// </summary>
        private ActionPreference _WarningAction;
        /// <summary>
        /// Enum values cannot signal "unset" on their own, so a separate flag records whether the
        /// caller assigned WarningAction.
        /// </summary>
        private bool _WarningAction_set;
        /// <summary>
        /// Gets or sets the WarningAction commong parameter.
        /// </summary>
        /// <value>The warning action.</value>
        public ActionPreference WarningAction
        {
            get
            {
                return _WarningAction;
            }
            set
            {
                _WarningAction_set = true;
                _WarningAction = value;
            }
        }
        /// <summary>
        /// Stores the value for the WarningVariable common parameter.
        /// </summary>
        private string _WarningVariable;
        /// <summary>
        /// A separate flag is used rather than testing for null, so an explicitly assigned null
        /// variable name is still passed through.
        /// </summary>
        private bool _WarningVariable_set;
        /// <summary>
        /// Gets or sets the WarningVariable commong parameter.
        /// </summary>
        /// <value>The warning variable.</value>
        public string WarningVariable
        {
            get
            {
                return _WarningVariable;
            }
            set
            {
                _WarningVariable_set = true;
                _WarningVariable = value;
            }
        }
        /// <summary>
        /// Stores the value for the ErrorAction common parameter.
        /// </summary>
        private ActionPreference _ErrorAction;
        /// <summary>
        /// ErrorAction uses the same value-plus-flag pair as WarningAction.
        /// </summary>
        private bool _ErrorAction_set;
        /// <summary>
        /// Gets or sets the ErrorAction commong parameter.
        /// </summary>
        /// <value>The error action.</value>
        public ActionPreference ErrorAction
        {
            get
            {
                return _ErrorAction;
            }
            set
            {
                _ErrorAction_set = true;
                _ErrorAction = value;
            }
        }
        /// <summary>
        /// Stores the value for the ErrorVariable common parameter.
        /// </summary>
        private string _ErrorVariable;
        /// <summary>
        /// ErrorVariable uses the same value-plus-flag pair as WarningVariable.
        /// </summary>
        private bool _ErrorVariable_set;
        /// <summary>
        /// Gets or sets the ErrorVariable commong parameter.
        /// </summary>
        /// <value>The error variable.</value>
        public string ErrorVariable
        {
            get
            {
                return _ErrorVariable;
            }
            set
            {
                _ErrorVariable_set = true;
                _ErrorVariable = value;
            }
        }
        /// <summary>
        /// Stores the value for the OutVariable common parameter.
        /// </summary>
        private string _OutVariable;
        /// <summary>
        /// OutVariable uses the same value-plus-flag pair as WarningVariable.
        /// </summary>
        private bool _OutVariable_set;
        /// <summary>
        /// Gets or sets the OutVariable commong parameter.
        /// </summary>
        /// <value>The out variable.</value>
        public string OutVariable
        {
            get
            {
                return _OutVariable;
            }
            set
            {
                _OutVariable_set = true;
                _OutVariable = value;
            }
        }
        /// <summary>
        /// Stores the value for the OutBuffer common parameter.
        /// </summary>
        private int _OutBuffer;
        /// <summary>
        /// Zero is a real OutBuffer value, so whether the parameter was set is tracked separately
        /// from the number.
        /// </summary>
        private bool _OutBuffer_set;
        /// <summary>
        /// Gets or sets the OutBuffer commong parameter.
        /// </summary>
        /// <value>The out buffer.</value>
        public int OutBuffer
        {
            get
            {
                return _OutBuffer;
            }
            set
            {
                _OutBuffer_set = true;
                _OutBuffer = value;
            }
        }

        /// <summary>
        /// Returns the constructed PowerShell command object
        /// </summary>
        /// <param name="generator">The generator.</param>
        /// <returns>The PowerShell command</returns>
        [SuppressMessage("Microsoft.Usage", "CA2225:OperatorOverloadsHaveNamedAlternates", Justification = "The caller can use the Command property if they want.")]
        public static implicit operator Command(CommandGeneratorBase generator)
        {
            // A null generator converts to a null Command instead of throwing, so a missing
            // generator surfaces where the command is used.
            return generator == null ? null : generator.Command;
        }

        /// <summary>
        /// Adds the common parameters to the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <exception cref="System.ArgumentNullException">command</exception>
        protected virtual void AddCommonParameters(Command command)
        {
            // Derived generators are expected to pass the command they are building; a null
            // command is rejected before any parameter is touched.
            if (command == null)
                throw new ArgumentNullException("command");
            //add common commandlet parameters
            if (_Verbose_set)
                command.Parameters.Add("Verbose", Verbose);
            // Each common parameter is emitted only if its setter ran. An unset switch is left out
            // entirely, while one explicitly set to false is still sent as false, which can
            // override a preference inherited from the session.
            if (_Debug_set)
                command.Parameters.Add("Debug", Debug);
            if (_WarningAction_set)
                command.Parameters.Add("WarningAction", WarningAction);
            if (_WarningVariable_set)
                command.Parameters.Add("WarningVariable", WarningVariable);
            if (_ErrorAction_set)
                command.Parameters.Add("ErrorAction", ErrorAction);
            if (_ErrorVariable_set)
                command.Parameters.Add("ErrorVariable", ErrorVariable);
            if (_OutVariable_set)
                command.Parameters.Add("OutVariable", OutVariable);
            // The set flags are never cleared, so calling this again adds the same parameters
            // again to whichever command is passed in.
            if (_OutBuffer_set)
                command.Parameters.Add("OutBuffer", OutBuffer);
        }
    }
}
