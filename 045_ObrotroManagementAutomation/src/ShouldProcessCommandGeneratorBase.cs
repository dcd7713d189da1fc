/*
 * Adds optional WhatIf and Confirm switches to a command generator, and passes each one to the
 * command only after its setter has been called.
 */
using System;
using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    [CLSCompliant(false)]
    public abstract class ShouldProcessCommandGeneratorBase : CommandGeneratorBase
    {
        private bool _WhatIf;
        /// <summary>
        /// Records that WhatIf was assigned, so an explicit false is still sent, while a value that
        /// was never set adds nothing.
        /// </summary>
        private bool _WhatIf_set;
        private bool _Confirm;
        private bool _Confirm_set;

        public bool WhatIf
        {
            get { return _WhatIf; }
            set
            {
                _WhatIf_set = true;
                _WhatIf = value;
            }
        }

        public bool Confirm
        {
            get { return _Confirm; }
            set
            {
                _Confirm_set = true;
                _Confirm = value;
            }
        }

        /// <summary>
        /// Subclasses can override this to add arguments if and only if they have a non-default 
        /// value.
        /// </summary>
        protected override void AddCommonParameters(Command command)
        {
            if (command == null) throw new ArgumentNullException("command");

            base.AddCommonParameters(command);

            // For example, setting Confirm = false adds a Confirm parameter with the value false,
            // while leaving Confirm untouched adds no Confirm parameter at all.
            if (_WhatIf_set) command.Parameters.Add("WhatIf", WhatIf);
            if (_Confirm_set) command.Parameters.Add("Confirm", Confirm);
        }
    }
}
