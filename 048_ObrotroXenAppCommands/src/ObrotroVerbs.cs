namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// These verbs are currently defined because their typeof().Name is
    /// different from the way they are exposed in the PowerShell command.
    /// For example while most commands have an class name typeof().Name of
    /// GetXA{Object.Name}Command when it is exposed to PowerShell it will
    /// be Get-XA{Object.Name}, using these verbs these can be defined
    /// as Command classes of GetXA{Object.Name}{Verb}Command.
    /// </summary>
    public static class ObrotroVerbs
    {
        /// <summary>
        /// The Obrotro.XenApp.Commands.ResetActionPreference.
        /// </summary>
        public const string Reset = "Reset";
    }
}
