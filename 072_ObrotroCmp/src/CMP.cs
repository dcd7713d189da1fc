/*
 * Declares the enumerations and fixed-layout structures that the COM interfaces in Obrotro.CMP.cs
 * exchange with native code, so their values and byte layouts have to match the native side
 * exactly. The enums cross the boundary as 32-bit integers. The four structs are marshaled field
 * by field in declaration order, with alignment capped at two bytes. Each struct's ToString prints
 * every field as name => value, and that is the only managed behavior here. Reordering enum
 * members or struct fields changes what the native code reads, without any error.
 */
using System;
using System.Runtime.InteropServices;

internal enum CMP_IMAGE_FORMAT {
  CMP_JPEG,
  CMP_BITMAP,
  CMP_PNG
}

/// <summary>
/// Members take implicit values from 0 upward, so CMP_CAPID_VERSION is 0 and
/// CMP_CAPID_PASSTHROUGH_ONLY is 7; these numbers are what the GetCapability* methods receive as
/// capId.
/// </summary>
internal enum CMP_CAP_ID {
  CMP_CAPID_VERSION,
  CMP_CAPID_IMAGE_FORMAT,
  CMP_CAPID_SOUND_FORMAT,
  CMP_CAPID_WRITE_BUFFER_SIZE,
  CMP_CAPID_SCAN_DIRECTION,
  CMP_CAPID_AUDIO_OUTPUT_FORMAT,
  CMP_CAPID_MULTITHREAD_SAFE,
  CMP_CAPID_PASSTHROUGH_ONLY
}

/// <summary>
/// Each explicit value anchors a group, and the members after it count up by one, so
/// CMP_EVENT_INIT_DEVSVC_COMPLETED is 0x7004, CMP_EVENT_L2_FILTER_OUTPUT is 0x7104 and
/// CMP_EVENT_LADO_DEVSVC_ENDED is 0x7405. Inserting a member inside a group shifts every later
/// value in that group, up to the next anchor.
/// </summary>
internal enum CMP_EVENT_ID {
  CMP_EVENT_INIT_NETWORK_STARTED = 0x7001,
  CMP_EVENT_INIT_NETWORK_COMPLETED,
  CMP_EVENT_INIT_DEVSVC_REQUESTED,
  CMP_EVENT_INIT_DEVSVC_COMPLETED,
  CMP_EVENT_BUSY_CANCELED = 0x7021,
  CMP_EVENT_FILTER_CLIENT_SIZE_CHANGED = 0x7100,
  CMP_EVENT_FILTER_NETWORK_UPDATED,
  CMP_EVENT_FILTER_BANDWIDTH_UPDATED,
  CMP_EVENT_L2_FILTER_INPUT,
  CMP_EVENT_L2_FILTER_OUTPUT,
  CMP_EVENT_REQUEST_RESPONSE = 0x7200,
  CMP_EVENT_CAP_VERSION = 0x7300,
  CMP_EVENT_CAP_IMAGE_FORMAT,
  CMP_EVENT_CAP_SOUND_FORMAT,
  CMP_EVENT_CAP_WRITE_BUFFER_SIZE,
  CMP_EVENT_CAP_SCAN_DIRECTION,
  CMP_EVENT_CAP_AUDIO_OUTPUT_FORMAT,
  CMP_EVENT_LO_LIMIT_DEP1_INTERFACE = 0x7400,
  CMP_EVENT_LADO_PROCESS_STARTED,
  CMP_EVENT_LADO_PROCESS_ENDED,
  CMP_EVENT_LADO_PROCESSING_COMPLETED,
  CMP_EVENT_LADO_DEVSVC_STARTED,
  CMP_EVENT_LADO_DEVSVC_ENDED,
  CMP_EVENT_LO_LIMIT_PICTURE_TAKEN = 0x7420,
  CMP_EVENT_CLIENT_ERROR = 0x7F00
}

internal enum CMP_SESSION_OPTION {
  CMP_SESSION_OPTION_EVENT_NOTIFY_FLAGS,
  CMP_SESSION_OPTION_UNICODE_INPUT
}

internal enum CMP_ERROR_ID {
  CMP_ERRORID_SDK_ERROR,
  CMP_ERRORID_DEV_SVC_FAILURE,
  CMP_ERRORID_SERVER_PRINT_QUEUE_FULL
}

internal enum CMP_KEYBOARD_STATE {
  CMP_KYBDS_DISABLED,
  CMP_KYBDS_HIDDEN,
  CMP_KYBDS_VISIBLE
}

internal enum CMP_ORIENTATION_POSITION {
  CMP_ORIENTATION_0,
  CMP_ORIENTATION_90CW,
  CMP_ORIENTATION_180CW,
  CMP_ORIENTATION_270CW,
  CMP_ORIENTATION_AUTO
}

internal enum CMP_SCROLL_MODE {
  CMP_SCROLLMODE_CURSOR_FOLLOW = 0,
  CMP_SCROLLMODE_MONITOR_EDGES
}

internal enum CMP_CHANNEL_STATE {
  CMP_CHANNELSTATE_CLOSED = 0,
  CMP_CHANNELSTATE_OPEN
}

/// <summary>
/// Implicit numbering gives CLOSED 0, OPENING 1 and OPEN 2, which is how ISession.GetSessionState's
/// return value is read.
/// </summary>
internal enum CMP_SESSION_STATE {
  CMP_SESSIONSTATE_CLOSED = 0,
  CMP_SESSIONSTATE_OPENING,
  CMP_SESSIONSTATE_OPEN
}

internal enum CMP_PICTURE_STATE {
  CMP_PICTSTATE_PROCESSING = 0,
  CMP_PICTSTATE_COMPLETE,
  CMP_PICTSTATE_CLIENT_ERROR
}

/// <summary>
/// Pack = 2 limits field alignment to two bytes; with four shorts the struct is 8 bytes with no
/// padding, left at offset 0 and bottom at offset 6.
/// </summary>
[ComVisible(true)]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct CMP_DISPLAY_RECT {
  public short left;
  public short top;
  public short right;
  public short bottom;
  /// <summary>
  /// ComVisible(false) keeps this formatting helper off the COM-visible surface while the struct
  /// itself stays visible.
  /// </summary>
  [ComVisible(false)]
  public override string ToString() {
        return String.Format("CMP_DISPLAY_RECT( " +
            "left => {0}, " +
            "top => {1}, " +
            "right => {2}, " +
            "bottom => {3} )",
            left,
            top,
            right,
            bottom);
    }
}

[ComVisible(true)]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct CMP_DISPLAY_POINT {
  public short x;
  public short y;
  [ComVisible(false)]
  public override string ToString() {
        return String.Format("CMP_DISPLAY_POINT( " +
            "x => {0}, " +
            "y => {1} )",
            x,
            y);
    }
}

/// <summary>
/// The two ints come first, so even with Pack = 2 they sit at offsets 0 and 4 and the shorts at 8,
/// 10, 12 and 14, for 16 bytes in total; putting a short ahead of an int would move that int to a
/// 2-byte boundary.
/// </summary>
[ComVisible(true)]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct CMP_DISPLAY_SETTINGS {
  public int clientDisplayHeight;
  public int clientDisplayWidth;
  public short clientScreenHeight;
  public short clientScreenWidth;
  public short serverScreenHeight;
  public short serverScreenWidth;
  [ComVisible(false)]
  public override string ToString() {
        return String.Format("CMP_DISPLAY_SETTINGS( " +
            "clientDisplayHeight => {0}, " +
            "clientDisplayWidth => {1}, " +
            "clientScreenHeight => {2}, " +
            "clientScreenWidth => {3}, " +
            "serverScreenHeight => {4}, " +
            "serverScreenWidth => {5} )",
            clientDisplayHeight,
            clientDisplayWidth,
            clientScreenHeight,
            clientScreenWidth,
            serverScreenHeight,
            serverScreenWidth);
    }
}

/// <summary>
/// position is an int-sized enum at offset 0, followed by the flag, which is held as a 4-byte int
/// rather than bool so the struct has a fixed 8-byte layout.
/// </summary>
[ComVisible(true)]
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct CMP_ORIENTATION_DATA {
  public CMP_ORIENTATION_POSITION position;
  public int is_client_orientation_supported;
  [ComVisible(false)]
  public override string ToString() {
        return String.Format("CMP_ORIENTATION_DATA( " +
            "position => {0}, " +
            "is_client_orientation_supported => {1} )",
            position,
            is_client_orientation_supported);
    }
}
