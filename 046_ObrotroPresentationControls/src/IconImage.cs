using Obrotro.IconConverter;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Size = System.Windows.Size;

namespace Obrotro.Presentation.Controls
{
	public class IconImage : System.Windows.Controls.Image
	{
		/// <summary>
		/// Shared by every instance and refreshed whenever display settings change, so all icons
		/// render against the same detected depth and DPI.
		/// </summary>
		static short _displayBpp;
		static float _dpiX;
		static float _dpiY;

		static IconImage()
		{
			IconDataProperty = DependencyProperty.Register(nameof(IconData), typeof (IEnumerable<byte>), typeof(IconImage));
			IconIdProperty = DependencyProperty.Register(nameof(IconId), typeof (Enum), typeof (IconImage));

			InitializeDisplayProperties();
			// The static handler is never removed; the type stays subscribed for the life of the
			// process.
			SystemEvents.DisplaySettingsChanged += (_, _) => InitializeDisplayProperties();
		}

		public IconImage()
		{
			SizeChanged += OnSizeChanged;
		}

		private System.Drawing.Size _lastRenderedSize = System.Drawing.Size.Empty;

		public static DependencyProperty IconDataProperty { get; }

		public static DependencyProperty IconIdProperty { get; }

		/// <summary>
		/// The lightweight form of icon data
		/// </summary>
		public IEnumerable<byte> IconData
		{
			get => (IEnumerable<byte>) GetValue(IconDataProperty);
			set => SetValue(IconDataProperty, value);
		}

		/// <summary>
		/// The identifier of a known embedded icon resource
		/// </summary>
		public Enum IconId
		{
			get => (Enum) GetValue(IconIdProperty);
			set => SetValue(IconIdProperty, value);
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			switch (e.Property)
			{
				case var _ when e.Property == IconDataProperty:
					RecreateImage(force: true);
					break;
				case var _ when e.Property == IconIdProperty:
					// Setting IconData here raises this method again for IconDataProperty, which
					// forces the redraw; a null IconId clears the image.
					IconData = IconId != null ? EmbeddedResources.GetEmbeddedResource(IconId).GetResourceData() : null;
					break;
			}

			base.OnPropertyChanged(e);
		}

		void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			RecreateImage(force: false);
		}

		private byte[] GetIconData()
		{
			var iconData = IconData;
			// A byte array is used as is; any other sequence is copied once per redraw.
			return iconData == null
				? null
				: iconData as byte[] ?? iconData.ToArray();
		}

		private System.Drawing.Size GetRenderSize()
		{
			// Scale render size to actual size with additional oversampling as an arbitrary
			// way to improve the image quality in (limited use) high dpi scenarios
			int width = (int) ((ActualWidth == 0 ? Width : ActualWidth) * _dpiX / 96);
			width = Math.Min(Math.Max(width, 4), 256);

			int height = (int)((ActualHeight == 0 ? Height : ActualHeight) * _dpiY / 96);
			height = Math.Min(height, 256);
			height = Math.Max(height, 4);

			return new System.Drawing.Size(width, height);
		}

		private void RecreateImage(bool force)
		{
			// In many cases size change events are raised when actual size isn't changing; so
			// avoid memory pressure/time wasted from recreating the image repeatedly
			var renderSize = GetRenderSize();
			// Forced calls come from new icon data, which must redraw even at the same size.
			if (!force && renderSize == _lastRenderedSize)
			{
				return;
			}
			_lastRenderedSize = renderSize;
			var iconData = GetIconData();

			Source = iconData != null
				? ConvertIcon.ToBitmapSource(iconData, renderSize, _displayBpp, ConversionMode.Fast)
				: null;
		}

		/// <summary>
		/// Initializes display properties used to convert icon data for rendering.
		/// </summary>
		/// <remarks>
		/// A static context is used for lighter-weight dpi and bits-per-pixel detection;
		/// these properties should be relatively constant per session. Only the actual
		/// render size changes more frequently, and is derived from the current context.
		/// </remarks>
		private static void InitializeDisplayProperties()
		{
			// Using GetDC instead of Graphics.FromHwndContext since there is not a logical
			// parent window
			var hdc = IntPtr.Zero;
			try
			{
				hdc = NativeMethods.GetDC(IntPtr.Zero);
				if (hdc == IntPtr.Zero)
				{
					throw new Win32Exception();
				}

				var planes = NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCap.PLANES);
				// For planar displays the depth is taken as 2 raised to the plane count; otherwise
				// it is bits per pixel from the device.
				_displayBpp = (short)(planes > 1
					? 1 << planes
					: NativeMethods.GetDeviceCaps(hdc, NativeMethods.DeviceCap.BITSPIXEL));

				using (Graphics graphics = Graphics.FromHdc(hdc))
				{
					_dpiX = graphics.DpiX;
					_dpiY = graphics.DpiY;
				}
			}
			finally
			{
				if (hdc != IntPtr.Zero)
				{
					// The screen DC must be released on every path, including when DPI reading
					// throws.
					NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
				}
			}
		}
	}
}
