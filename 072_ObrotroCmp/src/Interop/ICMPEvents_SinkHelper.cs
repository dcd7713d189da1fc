/*
 * Receives event calls through the ICMPEvents interface and forwards each one, with its arguments
 * unchanged and in the same order, to the delegate field named after that event. Every event
 * method first checks its own field for null, so an event with no assigned handler is dropped
 * without error. The delegate fields are public and are set from outside the class. Nothing in the
 * class reads or writes m_dwCookie; it only holds a value for other code.
 */
using System.Runtime.InteropServices;
namespace Obrotro.Cmp.Interop
{
	/// <summary>
	/// ClassInterfaceType.None stops COM interop from generating a class interface, so callers
	/// reach the sink only through the interfaces it implements. FHidden marks the type as hidden
	/// in type-library browsers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	internal sealed class ICMPEvents_SinkHelper : ICMPEvents
	{
		/// <summary>
		/// Stored for other code to use; no method in this class touches it.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Each delegate field pairs with one event method of the same stem. It stays null until
		/// assigned, and while it is null that event is ignored. A delegate combined from several
		/// handlers calls them in order, and an exception thrown by a handler propagates back to
		/// whoever raised the event.
		/// </summary>
		public ICMPEvents_AppBackgroundEventHandler m_AppBackgroundDelegate;

		public ICMPEvents_AppForegroundEventHandler m_AppForegroundDelegate;

		public ICMPEvents_AudioCapturedEventHandler m_AudioCapturedDelegate;

		public ICMPEvents_ButtonPressedEventHandler m_ButtonPressedDelegate;

		public ICMPEvents_ButtonTargetChangedEventHandler m_ButtonTargetChangedDelegate;

		public ICMPEvents_CameraPictureRemovedEventHandler m_CameraPictureRemovedDelegate;

		public ICMPEvents_CaptureMediaRemovedEventHandler m_CaptureMediaRemovedDelegate;

		public ICMPEvents_ChannelStateChangedEventHandler m_ChannelStateChangedDelegate;

		public ICMPEvents_ControlStateChangedEventHandler m_ControlStateChangedDelegate;

		public ICMPEvents_DisplaySettingsChangedEventHandler m_DisplaySettingsChangedDelegate;

		public ICMPEvents_EventFilterChangedEventHandler m_EventFilterChangedDelegate;

		public ICMPEvents_ForegroundAppChangedEventHandler m_ForegroundAppChangedDelegate;

		public ICMPEvents_KeyboardStateChangedEventHandler m_KeyboardStateChangedDelegate;

		public ICMPEvents_OrientationChangedEventHandler m_OrientationChangedDelegate;

		public ICMPEvents_PhoneCallStartedEventHandler m_PhoneCallStartedDelegate;

		public ICMPEvents_PickerControlStateChangedEventHandler m_PickerControlStateChangedDelegate;

		public ICMPEvents_PictureCapturedEventHandler m_PictureCapturedDelegate;

		public ICMPEvents_PictureTakenEventHandler m_PictureTakenDelegate;

		public ICMPEvents_ScrollModeChangedEventHandler m_ScrollModeChangedDelegate;

		public ICMPEvents_SessionStateChangedEventHandler m_SessionStateChangedDelegate;

		public ICMPEvents_SMSStartedEventHandler m_SMSStartedDelegate;

		public ICMPEvents_SupportedOrientationsChangedEventHandler m_SupportedOrientationsChangedDelegate;

		public ICMPEvents_UserNotifiedEventHandler m_UserNotifiedDelegate;

		public ICMPEvents_VideoCapturedEventHandler m_VideoCapturedDelegate;

		public ICMPEvents_ViewportChangedEventHandler m_ViewportChangedDelegate;

		public ICMPEvents_ViewportOriginChangedEventHandler m_ViewportOriginChangedDelegate;

		/// <summary>
		/// Internal, so only code in the same assembly can create a sink. A new instance has every
		/// delegate field null and forwards nothing until fields are assigned.
		/// </summary>
		internal ICMPEvents_SinkHelper()
		{
		}

		/// <summary>
		/// Takes no arguments. The handler runs only when m_AppBackgroundDelegate is non-null.
		/// </summary>
		public void AppBackground()
		{
			if (this.m_AppBackgroundDelegate != null)
			{
				this.m_AppBackgroundDelegate();
			}
		}

		public void AppForeground()
		{
			if (this.m_AppForegroundDelegate != null)
			{
				this.m_AppForegroundDelegate();
			}
		}

		/// <summary>
		/// Passes all eight values straight through, without checking the strings or numbers.
		/// </summary>
		public void AudioCaptured(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_AUDIO_ENCODING cmp_audio_encoding1, int num4)
		{
			if (this.m_AudioCapturedDelegate != null)
			{
				this.m_AudioCapturedDelegate(num1, num2, text1, text2, num3, cmp_capture_quality1, cmp_audio_encoding1, num4);
			}
		}

		public void ButtonPressed(CMP_BUTTON_ID cmp_button_id1)
		{
			if (this.m_ButtonPressedDelegate != null)
			{
				this.m_ButtonPressedDelegate(cmp_button_id1);
			}
		}

		/// <summary>
		/// Forwards the integer, the button id and the button target as received.
		/// </summary>
		public void ButtonTargetChanged(int num1, CMP_BUTTON_ID cmp_button_id1, CMP_BUTTON_TARGET cmp_button_target1)
		{
			if (this.m_ButtonTargetChangedDelegate != null)
			{
				this.m_ButtonTargetChangedDelegate(num1, cmp_button_id1, cmp_button_target1);
			}
		}

		public void CameraPictureRemoved(int num1, int num2)
		{
			if (this.m_CameraPictureRemovedDelegate != null)
			{
				this.m_CameraPictureRemovedDelegate(num1, num2);
			}
		}

		/// <summary>
		/// The second argument is a long, unlike the int-only CameraPictureRemoved above. It is
		/// passed on unchanged.
		/// </summary>
		public void CaptureMediaRemoved(int num1, long num2)
		{
			if (this.m_CaptureMediaRemovedDelegate != null)
			{
				this.m_CaptureMediaRemovedDelegate(num1, num2);
			}
		}

		public void ChannelStateChanged(CMP_CHANNEL_STATE cmp_channel_state1)
		{
			if (this.m_ChannelStateChangedDelegate != null)
			{
				this.m_ChannelStateChangedDelegate(cmp_channel_state1);
			}
		}

		/// <summary>
		/// The second argument is a short. It is forwarded without conversion.
		/// </summary>
		public void ControlStateChanged(int num1, short num2)
		{
			if (this.m_ControlStateChangedDelegate != null)
			{
				this.m_ControlStateChangedDelegate(num1, num2);
			}
		}

		/// <summary>
		/// Forwards ten values, mixing shorts, ints and one orientation position. The handler's
		/// signature must match this order exactly.
		/// </summary>
		public void DisplaySettingsChanged(short num1, int num2, int num3, short num4, int num5, int num6, CMP_ORIENTATION_POSITION cmp_orientation_position1, int num7, int num8, int num9)
		{
			if (this.m_DisplaySettingsChangedDelegate != null)
			{
				this.m_DisplaySettingsChangedDelegate(num1, num2, num3, num4, num5, num6, cmp_orientation_position1, num7, num8, num9);
			}
		}

		public void EventFilterChanged(int num1, CMP_EVENT_ID cmp_event_id1, short num2)
		{
			if (this.m_EventFilterChangedDelegate != null)
			{
				this.m_EventFilterChangedDelegate(num1, cmp_event_id1, num2);
			}
		}

		/// <summary>
		/// The only event here that carries an unsigned integer.
		/// </summary>
		public void ForegroundAppChanged(uint num1)
		{
			if (this.m_ForegroundAppChangedDelegate != null)
			{
				this.m_ForegroundAppChangedDelegate(num1);
			}
		}

		/// <summary>
		/// Passes one int and one short between the three keyboard enums, in the order received.
		/// </summary>
		public void KeyboardStateChanged(int num1, CMP_KEYBOARD_TYPE cmp_keyboard_type1, short num2, CMP_KEYBOARD_AUTOCAPS cmp_keyboard_autocaps1, CMP_KEYBOARD_RETURNKEY cmp_keyboard_returnkey1)
		{
			if (this.m_KeyboardStateChangedDelegate != null)
			{
				this.m_KeyboardStateChangedDelegate(num1, cmp_keyboard_type1, num2, cmp_keyboard_autocaps1, cmp_keyboard_returnkey1);
			}
		}

		/// <summary>
		/// Carries two orientation positions, which are passed in the same order.
		/// </summary>
		public void OrientationChanged(int num1, CMP_ORIENTATION_POSITION cmp_orientation_position1, CMP_ORIENTATION_POSITION cmp_orientation_position2, short num2)
		{
			if (this.m_OrientationChangedDelegate != null)
			{
				this.m_OrientationChangedDelegate(num1, cmp_orientation_position1, cmp_orientation_position2, num2);
			}
		}

		public void PhoneCallStarted(int num1, int num2)
		{
			if (this.m_PhoneCallStartedDelegate != null)
			{
				this.m_PhoneCallStartedDelegate(num1, num2);
			}
		}

		public void PickerControlStateChanged(int num1, short num2, int num3, short num4)
		{
			if (this.m_PickerControlStateChangedDelegate != null)
			{
				this.m_PickerControlStateChangedDelegate(num1, num2, num3, num4);
			}
		}

		/// <summary>
		/// The widest event, with fourteen values including three strings. They reach the handler
		/// unchanged and in the same order.
		/// </summary>
		public void PictureCaptured(int num1, long num2, string text1, string text2, string text3, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_IMAGE_FORMAT cmp_image_format1, int num4, int num5, CMP_THUMBNAIL_TYPE cmp_thumbnail_type1, short num6, short num7)
		{
			if (this.m_PictureCapturedDelegate != null)
			{
				this.m_PictureCapturedDelegate(num1, num2, text1, text2, text3, num3, cmp_capture_quality1, cmp_capture_camera1, cmp_image_format1, num4, num5, cmp_thumbnail_type1, num6, num7);
			}
		}

		/// <summary>
		/// Forwards five values, ending with a string. The string is passed as given, including
		/// null.
		/// </summary>
		public void PictureTaken(int num1, int num2, CMP_IMAGE_FORMAT cmp_image_format1, int num3, string text1)
		{
			if (this.m_PictureTakenDelegate != null)
			{
				this.m_PictureTakenDelegate(num1, num2, cmp_image_format1, num3, text1);
			}
		}

		public void ScrollModeChanged(int num1, CMP_SCROLL_MODE cmp_scroll_mode1)
		{
			if (this.m_ScrollModeChangedDelegate != null)
			{
				this.m_ScrollModeChangedDelegate(num1, cmp_scroll_mode1);
			}
		}

		/// <summary>
		/// Like ChannelStateChanged, it takes only a single enum value.
		/// </summary>
		public void SessionStateChanged(CMP_SESSION_STATE cmp_session_state1)
		{
			if (this.m_SessionStateChangedDelegate != null)
			{
				this.m_SessionStateChangedDelegate(cmp_session_state1);
			}
		}

		public void SMSStarted(int num1, int num2)
		{
			if (this.m_SMSStartedDelegate != null)
			{
				this.m_SMSStartedDelegate(num1, num2);
			}
		}

		/// <summary>
		/// The second parameter uses the SupportedOrientations type rather than a CMP_ enum. It is
		/// forwarded unchanged.
		/// </summary>
		public void SupportedOrientationsChanged(int num1, SupportedOrientations cmp_supported_orientations1)
		{
			if (this.m_SupportedOrientationsChangedDelegate != null)
			{
				this.m_SupportedOrientationsChangedDelegate(num1, cmp_supported_orientations1);
			}
		}

		public void UserNotified(int num1, int num2)
		{
			if (this.m_UserNotifiedDelegate != null)
			{
				this.m_UserNotifiedDelegate(num1, num2);
			}
		}

		/// <summary>
		/// Forwards eleven values: the capture quality, the camera and the video encoding, followed
		/// by three trailing ints.
		/// </summary>
		public void VideoCaptured(int num1, long num2, string text1, string text2, int num3, CMP_CAPTURE_QUALITY cmp_capture_quality1, CMP_CAPTURE_CAMERA cmp_capture_camera1, CMP_VIDEO_ENCODING cmp_video_encoding1, int num4, int num5, int num6)
		{
			if (this.m_VideoCapturedDelegate != null)
			{
				this.m_VideoCapturedDelegate(num1, num2, text1, text2, num3, cmp_capture_quality1, cmp_capture_camera1, cmp_video_encoding1, num4, num5, num6);
			}
		}

		/// <summary>
		/// Forwards eleven numeric values: one int, two shorts, then eight ints.
		/// </summary>
		public void ViewportChanged(int num1, short num2, short num3, int num4, int num5, int num6, int num7, int num8, int num9, int num10, int num11)
		{
			if (this.m_ViewportChangedDelegate != null)
			{
				this.m_ViewportChangedDelegate(num1, num2, num3, num4, num5, num6, num7, num8, num9, num10, num11);
			}
		}

		/// <summary>
		/// The last forwarding method. It follows the same rule as the rest: no handler, no call.
		/// </summary>
		public void ViewportOriginChanged(int num1, int num2, int num3)
		{
			if (this.m_ViewportOriginChangedDelegate != null)
			{
				this.m_ViewportOriginChangedDelegate(num1, num2, num3);
			}
		}
	}
}
