using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrotro.Cmp
{
    /// <summary>
    /// The moving canvas of AcceleratedScrollViewer's template. The viewer scrolls by moving it through Canvas.Left and
    /// Canvas.Top inside an outer canvas that does not clip, so it clips itself to the scrollable area: the rectangle
    /// ScrollableAreaClipX/Y/Width/Height in its parent's coordinates, which follows the canvas's own offset.
    /// </summary>
    public class ScrollAcceleratedCanvas : Canvas
    {
        public static readonly DependencyProperty ScrollableAreaClipXProperty = DependencyProperty.Register(
            "ScrollableAreaClipX", typeof(double), typeof(ScrollAcceleratedCanvas), new FrameworkPropertyMetadata(0.0, OnClipChanged));

        public static readonly DependencyProperty ScrollableAreaClipYProperty = DependencyProperty.Register(
            "ScrollableAreaClipY", typeof(double), typeof(ScrollAcceleratedCanvas), new FrameworkPropertyMetadata(0.0, OnClipChanged));

        public static readonly DependencyProperty ScrollableAreaClipWidthProperty = DependencyProperty.Register(
            "ScrollableAreaClipWidth", typeof(double), typeof(ScrollAcceleratedCanvas), new FrameworkPropertyMetadata(0.0, OnClipChanged));

        public static readonly DependencyProperty ScrollableAreaClipHeightProperty = DependencyProperty.Register(
            "ScrollableAreaClipHeight", typeof(double), typeof(ScrollAcceleratedCanvas), new FrameworkPropertyMetadata(0.0, OnClipChanged));

        public double ScrollableAreaClipX
        {
            get { return (double)GetValue(ScrollableAreaClipXProperty); }
            set { SetValue(ScrollableAreaClipXProperty, value); }
        }

        public double ScrollableAreaClipY
        {
            get { return (double)GetValue(ScrollableAreaClipYProperty); }
            set { SetValue(ScrollableAreaClipYProperty, value); }
        }

        public double ScrollableAreaClipWidth
        {
            get { return (double)GetValue(ScrollableAreaClipWidthProperty); }
            set { SetValue(ScrollableAreaClipWidthProperty, value); }
        }

        public double ScrollableAreaClipHeight
        {
            get { return (double)GetValue(ScrollableAreaClipHeightProperty); }
            set { SetValue(ScrollableAreaClipHeightProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Scrolling moves the canvas, so the clip moves the other way to stay over the scrollable area.
            if (e.Property == Canvas.LeftProperty || e.Property == Canvas.TopProperty)
            {
                UpdateClip();
            }
        }

        private static void OnClipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollAcceleratedCanvas)d).UpdateClip();
        }

        private void UpdateClip()
        {
            double left = Canvas.GetLeft(this);
            double top = Canvas.GetTop(this);
            left = double.IsNaN(left) ? 0.0 : left;
            top = double.IsNaN(top) ? 0.0 : top;

            double width = Math.Max(0.0, ScrollableAreaClipWidth);
            double height = Math.Max(0.0, ScrollableAreaClipHeight);

            Clip = new RectangleGeometry(new Rect(ScrollableAreaClipX - left, ScrollableAreaClipY - top, width, height));
        }
    }
}
