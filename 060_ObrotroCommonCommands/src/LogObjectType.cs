/*
 * Maps logged object kinds to numeric codes, each carrying a Description attribute string. The
 * codes have gaps, since 1 to 3, 7 and 13 are not assigned, so a value cannot be worked out from
 * its position in the list. The enum is marked serializable.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.ComponentModel;
#pragma warning disable 1591
    [Serializable]
    internal enum LogObjectType
    {
        /// <summary>
        /// NONE is -1, so default(LogObjectType), which is zero, is APPLICATION rather than NONE.
        /// </summary>
        [Description("NONEENUM")]
        NONE = -1,

        [Description("APPENUM")]
        APPLICATION = 0,
        
        [Description("FARMENUM")]
        FARM = 4,
        
        [Description("FILEASSOCENUM")]
        FILEASSOCIATION = 5,
        
        [Description("FOLDERENUM")]
        FOLDER = 6,
        
        [Description("PRINTERENUM")]
        PRINTER = 8,
        
        [Description("SERVERENUM")]
        SERVER = 9,
        
        [Description("SERVERGROUPENUM")]
        SERVERGROUP = 10,
        
        [Description("USERENUM")]
        USER = 11,
        
        [Description("POLICYENUM")]
        POLICY = 12,
        
        [Description("LOADMGRENUM")]
        LOADMANAGER = 14,
        [Description("FARMRANGEENUM")]
        VIPFARMRANGE = 15,
        
        [Description("SERVERRANGEENUM")]
        VIPSERVERRANGE = 16,
        
        [Description("PRINTERDRIVERENUM")]
        PRINTERDRIVER = 17,
        
        [Description("DATABASEENUM")]
        DATABASE = 18,
        
        [Description("ZONEENUM")]
        ZONE = 19,
        
        /// <summary>
        /// CONFIGLOG's description is the same as its member name, while every other description
        /// ends in ENUM.
        /// </summary>
        [Description("CONFIGLOG")]
        CONFIGLOG = 20
    }
#pragma warning restore 1591
}
