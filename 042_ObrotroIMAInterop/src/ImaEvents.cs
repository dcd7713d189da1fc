/*
 * Names the numeric event codes that the interop layer sends to the farm subsystems for folders,
 * servers, applications, sessions, load evaluators, logging, reboot schedules, health checks and
 * file icons. The constants are internal and const, so only this assembly uses them, and each use
 * is compiled in as the literal value. Codes are numbered per subsystem, so one value can name
 * operations of different subsystems. For example, 6 is both IMA_EVENT_CREATE_ICAFILE and
 * IMA_EVENT_LE_CREATE_LOAD_EVALUATOR, and 0x35 is both IMA_EVENT_GET_SID_BY_HID and
 * IMA_EVENT_LE_QUERY_DATA_BY_NAME.
 */
namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Event codes of the legacy subsystem interfaces. Each is the code the same operation has in
    /// the Obrotro.IMA.SubSystems interfaces. The health check and file icon codes have no
    /// counterpart there and take unused codes of their subsystems (0x1010 on, after the
    /// icon support codes, and 3/4 after the directory browse code).
    /// </summary>
    internal static class ImaEvents
    {
        /// <summary>
        /// The file mixes hex and decimal literals, so compare codes by value: 770 is 0x302 and 800
        /// is 0x320, which places them among the other load evaluator codes from 0x301 to 0x324.
        /// </summary>
        public const int IMA_EVENT_BATCH_UIDMAP_COMMON_TO_PRODUCT = 0x75;
        public const int IMA_EVENT_CHANGE_ZONE_FOR_HOSTS = 0x0076;
        public const int IMA_EVENT_CREATE_FOLDER = 0x0005;
        public const int IMA_EVENT_CREATE_ICAFILE = 6;
        public const int IMA_EVENT_DELETE_APPLICATION = 3;
        public const int IMA_EVENT_DELETE_FOLDER = 0x000b;
        public const int IMA_EVENT_ENUM_APPS_WITH_DETAILS_V2 = 0x42;
        public const int IMA_EVENT_ENUM_APPS_WITH_DETAILS_V3 = 0x4a;
        public const int IMA_EVENT_ENUM_APP_INSTANCES_FOR_SESSION = 0x0064;
        public const int IMA_EVENT_ENUM_APP_SESSIONS = 0x0062;
        public const int IMA_EVENT_ENUM_FARM_SESSIONS_WITH_DETAILS = 0x0066;
        public const int IMA_EVENT_ENUM_FOLDER = 0x000d;
        public const int IMA_EVENT_ENUM_SERVERS = 0x003b;
        public const int IMA_EVENT_ENUM_SERVER_SESSIONS_WITH_DETAILS = 0x0052;
        /// <summary>
        /// Each reboot pair has its get code directly before its set code: 0x92 and 0x93 for the
        /// global schedule, and 0x97 and 0x98 for a server.
        /// </summary>
        public const int IMA_EVENT_EVENT_GET_GLOBAL_REBOOT_SCHEDULE_DETAIL = 0x0092;
        public const int IMA_EVENT_EVENT_GET_SERVER_REBOOT_SETTINGS = 0x0097;
        public const int IMA_EVENT_EVENT_SET_GLOBAL_REBOOT_SCHEDULE_DETAIL = 0x0093;
        public const int IMA_EVENT_EVENT_SET_SERVER_REBOOT_SETTINGS = 0x0098;
        public const int IMA_EVENT_FILE_BROWSE_DIRECTORY = 0x0002;
        public const int IMA_EVENT_GET_EXTENDED_ICON_SUPPORT = 0x100F;
        public const int IMA_EVENT_GET_FARM_SERVER_TYPE = 0x008a;
        public const int IMA_EVENT_GET_FOLDER_DN = 0x0058;
        public const int IMA_EVENT_GET_FOLDER_PARENT = 0x0011;
        public const int IMA_EVENT_GET_FOLDER_UID = 0x005a;
        public const int IMA_EVENT_GET_GROUP_UID = 21;
        public const int IMA_EVENT_GET_HID_BY_SID = 0x002f;
        public const int IMA_EVENT_GET_HID_BY_SN = 0x0037;
        /// <summary>
        /// This is a different code from IMA_EVENT_LE_ASSIGNMENTS (0x31), although both names
        /// mention assignments.
        /// </summary>
        public const int IMA_EVENT_GET_LE_ASSIGNMENTS = 0x30a;
        public const int IMA_EVENT_GET_LOADMGS_DISABLED_SVR = 0x324;
        public const int IMA_EVENT_GET_PERMISSIONS_FOR_GROUP = 27;
        public const int IMA_EVENT_GET_ROOT_FOLDER_UID = 0x0023;
        public const int IMA_EVENT_GET_SERVER_DETAILS = 0x0056;
        public const int IMA_EVENT_GET_SERVER_UID = 0x001f;
        public const int IMA_EVENT_GET_SHARE_LOAD_INFO_ACROSS_ZONES = 0x31f;
        public const int IMA_EVENT_GET_SID_BY_HID = 0x0035;
        public const int IMA_EVENT_GET_SN_BY_HID = 0x002d;
        public const int IMA_EVENT_LE_ADMIN_QUERY = 0x19;
        public const int IMA_EVENT_LE_ASSIGNMENTS = 0x31;
        public const int IMA_EVENT_LE_ATTACH_LOAD_EVALUATOR = 0x301;
        public const int IMA_EVENT_LE_CREATE_LOAD_EVALUATOR = 6;
        public const int IMA_EVENT_LE_ENUM = 12;
        public const int IMA_EVENT_LE_ENUM_ENABLED_SERVERS = 770;
        public const int IMA_EVENT_LE_MODIFY_DATA = 0x30;
        public const int IMA_EVENT_LE_QUERY_DATA_BY_NAME = 0x35;
        public const int IMA_EVENT_LE_REMOVE_LOAD_EVALUATOR = 7;
        public const int IMA_EVENT_LE_REQUEST_EVALUATION = 2;
        /// <summary>
        /// The four logging codes run from 0x7a to 0x7d: retrieve, store, test connection, then
        /// clear.
        /// </summary>
        public const int IMA_EVENT_LOGGING_CLEAR_LOG_V1 = 0x007d;
        public const int IMA_EVENT_LOGGING_CONFIG_RETRIEVE_V1 = 0x007a;
        public const int IMA_EVENT_LOGGING_CONFIG_STORE_V1 = 0x007b;
        public const int IMA_EVENT_LOGGING_TEST_CONNECTION_V1 = 0x007c;
        public const int IMA_EVENT_MOVE_FOLDER = 0x004a;
        public const int IMA_EVENT_MOVE_FOLDER_MEMBERS = 0x100A;
        public const int IMA_EVENT_MOVE_SERVER = 0x0009;
        /// <summary>
        /// Read and write codes of one application version sit next to each other: version 3 is
        /// 0x1d and 30 (0x1e), version 4 is 0x21 and 0x20, version 5 is 0x3e and 0x3f, and version
        /// 7 is 0x49 and 0x48. Version 6 has only the write code 0x13e.
        /// </summary>
        public const int IMA_EVENT_READ_APPLICATION3 = 0x1d;
        public const int IMA_EVENT_READ_APPLICATION4 = 0x21;
        public const int IMA_EVENT_READ_APPLICATION_BY_BROWSER_NAME_V5 = 0x40;
        public const int IMA_EVENT_READ_APPLICATION_V5 = 0x3e;
        public const int IMA_EVENT_READ_APPLICATION_V7 = 0x49;
        public const int IMA_EVENT_READ_GROUP2 = 22;
        public const int IMA_EVENT_RENAME_FOLDER = 0x0007;
        public const int IMA_EVENT_SET_EXTENDED_ICON_SUPPORT = 0x100E;
        public const int IMA_EVENT_SET_SERVER_LOADMANAGED_STATE = 0x323;
        public const int IMA_EVENT_SET_SHARE_LOAD_INFO_ACROSS_ZONES = 800;
        public const int IMA_EVENT_UNINSTALL_SERVER = 0x004c;
        public const int IMA_EVENT_UPDATE_ZONES_IN_FARM = 0x0070;
        public const int IMA_EVENT_VerifySmaLSSettings = 0x008e;
        public const int IMA_EVENT_WRITE_APPLICATION3 = 30;
        public const int IMA_EVENT_WRITE_APPLICATION4 = 0x20;
        public const int IMA_EVENT_WRITE_APPLICATION_V5 = 0x3f;
        public const int IMA_EVENT_WRITE_APPLICATION_V6 = 0x13e;
        public const int IMA_EVENT_WRITE_APPLICATION_V7 = 0x48;
        /// <summary>
        /// The twelve health check codes run from 0x1010 to 0x101B. Server tests come first (get,
        /// save, create, delete), then the same four for farm tests, then the get and set pairs for
        /// farm settings and server settings.
        /// </summary>
        public const int IMA_EVENT_GET_HEALTH_CHECK_TESTS = 0x1010;
        public const int IMA_EVENT_SAVE_HEALTH_CHECK_TESTS = 0x1011;
        public const int IMA_EVENT_CREATE_HEALTH_CHECK_TESTS = 0x1012;
        public const int IMA_EVENT_DELETE_HEALTH_CHECK_TESTS = 0x1013;
        public const int IMA_EVENT_GET_FARM_HEALTH_CHECK_TESTS = 0x1014;
        public const int IMA_EVENT_SAVE_FARM_HEALTH_CHECK_TESTS = 0x1015;
        public const int IMA_EVENT_CREATE_FARM_HEALTH_CHECK_TESTS = 0x1016;
        public const int IMA_EVENT_DELETE_FARM_HEALTH_CHECK_TESTS = 0x1017;
        public const int IMA_EVENT_GET_FARM_HEALTH_CHECK_SETTINGS = 0x1018;
        public const int IMA_EVENT_SET_FARM_HEALTH_CHECK_SETTINGS = 0x1019;
        public const int IMA_EVENT_GET_SERVER_HEALTH_CHECK_SETTINGS = 0x101A;
        public const int IMA_EVENT_SET_SERVER_HEALTH_CHECK_SETTINGS = 0x101B;
        public const int IMA_EVENT_FILE_GET_ICON = 3;
        public const int IMA_EVENT_FILE_GET_ICON3 = 4;
    }
}
