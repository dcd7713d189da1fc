/*
 * Holds raw byte codes for logon and PCM drain modes, plus one publishing bit value, as plain
 * constants rather than enums.
 */
namespace Obrotro.XenApp.Service
{
    static class ImaLocal
    {
        #region LogonMode 
        internal const byte LogonModeEnable = 0;
        internal const byte LogonModeDrainUntilRestart = 1;
        internal const byte LogonModeDrain = 2;
        internal const byte LogonModeDisable =3;
        #endregion 

        #region PCMMode 
        internal const byte PcmModeNormal = 0;
        internal const byte PcmModeDrainUntilRestart = 1;
        internal const byte PcmModeDrain = 2;
        #endregion

        /// <summary>
        /// Because 16 sets a single bit, a bitwise AND can test for it.
        /// </summary>
        internal const uint PublishingSupressInstallErrors = 16u;  // 2^4 bit
    }
}
