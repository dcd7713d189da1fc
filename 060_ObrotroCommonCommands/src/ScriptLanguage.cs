namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Script language type
    /// </summary>
    internal enum ScriptLanguage
    {
        /// <summary>
        /// The numbers are fixed indices for each script language; appending is fine, renumbering
        /// is not.
        /// </summary>
        de = 0,
        en = 1,
        es = 2,
        fr = 3,
        ja = 4,
    }
}
