/*
 * Defines the state kept for an installing-something episode, a nullable first-occurrence time and
 * a rebooted flag, plus a StateManager subclass that stores it under the name
 * InstallingSomethingState.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using System;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public sealed class InstallingSomethingState
    {
        public DateTime? FirstOccurrence { get; set; }

        public bool Rebooted { set; get; }

    }

    public sealed class InstallingSomethingStateManager : StateManager<InstallingSomethingState>
    {
        public InstallingSomethingStateManager(
            ILogContext logger,
            IDataAccess dataAccess = null
            )
            : base(logger, "InstallingSomethingState", dataAccess)
        {
        }

        public override InstallingSomethingState LoadState()
        {
            var state = base.LoadState();
            // With nothing stored, callers get a fresh state with no first occurrence and Rebooted
            // false instead of null.
            if (state == null)
            {
                state = new InstallingSomethingState()
                {
                    FirstOccurrence = null,
                    Rebooted = false
                };
            }

            return state;
        }
    }
}
