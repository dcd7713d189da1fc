using System;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// The part of a policy document a scope edits: the computer (machine) policies, the user policies, or neither.
    /// Flags, so a template that holds settings of both phases can be tested against a scope's phase.
    /// </summary>
    [Flags]
    public enum Phase
    {
        None = 0,
        Machine = 1,
        User = 2
    }
}
