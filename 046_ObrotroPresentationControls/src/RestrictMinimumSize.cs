/*
 * Measures the child against the smaller of the incoming constraint and the last arrange size, and
 * always reports an empty desired size, so the child's content never makes the parent grow. Each
 * new arrange size re-measures the child before arranging it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Presentation.Controls
{
    public class RestrictMinimumSize : Decorator
    {

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeSize)
        {
            if (_lastArrangeSize != arrangeSize)
            {
                _lastArrangeSize = arrangeSize;
                // Re-measures with the new size because earlier measures were capped by the old
                // arrange size.
                base.MeasureOverride(arrangeSize);
            }

            return base.ArrangeOverride(arrangeSize);
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // With an arrange size of 200x100 and a constraint of 300x50, the child is measured at
            // 200x50.
            base.MeasureOverride(new System.Windows.Size(Math.Min(_lastArrangeSize.Width, constraint.Width), Math.Min(_lastArrangeSize.Height, constraint.Height)));
            return System.Windows.Size.Empty;
        }

        /// <summary>
        /// Starts infinite, so until the first arrange only the constraint limits the child.
        /// </summary>
        private System.Windows.Size _lastArrangeSize = new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity);
    }
}
