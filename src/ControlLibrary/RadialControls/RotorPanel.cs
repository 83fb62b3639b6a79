using System;
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.RadialControls
{
    /// <summary>
    /// Lays its children out on a ring, evenly spaced by angle, like the positions of a rotor.
    /// Child 0 sits straight up and the indices run clockwise; RotateAngle (radians) turns the
    /// whole ring clockwise. In the angle convention of RadialCanvas (centre + r·(sin a, cos a),
    /// a = 0 down, a = π up), child i lies at a = π - RotateAngle - i·2π/Count.
    /// </summary>
    public class RotorPanel : Panel
    {
        /// <summary>
        /// Identifies the RotateAngle dependency property.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty = DependencyProperty.Register(
            "RotateAngle",
            typeof(double),
            typeof(RotorPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange),
            IsFiniteDouble);

        private static readonly DependencyPropertyKey MinRadiusPropertyKey = DependencyProperty.RegisterReadOnly(
            "MinRadius",
            typeof(double),
            typeof(RotorPanel),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the read-only MinRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty MinRadiusProperty = MinRadiusPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey MaxRadiusPropertyKey = DependencyProperty.RegisterReadOnly(
            "MaxRadius",
            typeof(double),
            typeof(RotorPanel),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the read-only MaxRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxRadiusProperty = MaxRadiusPropertyKey.DependencyProperty;

        /// <summary>
        /// Angle in radians by which the ring is turned clockwise.
        /// </summary>
        public double RotateAngle
        {
            get { return (double)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// Inner radius of the ring, worked out on each arrange: MaxRadius less the ring thickness.
        /// </summary>
        public double MinRadius
        {
            get { return (double)GetValue(MinRadiusProperty); }
            private set { SetValue(MinRadiusPropertyKey, value); }
        }

        /// <summary>
        /// Outer radius of the ring, worked out on each arrange: half the smaller side of the panel.
        /// </summary>
        public double MaxRadius
        {
            get { return (double)GetValue(MaxRadiusProperty); }
            private set { SetValue(MaxRadiusPropertyKey, value); }
        }

        private static bool IsFiniteDouble(object value)
        {
            double d = (double)value;
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }

        /// <summary>
        /// Side of the square slot that lets count equal slots touch their neighbours on a ring
        /// whose outer radius is outerRadius. One or two slots get the whole radius.
        /// </summary>
        private static double SlotSize(double outerRadius, int count)
        {
            if (count <= 2)
            {
                return outerRadius;
            }

            double sin = Math.Sin(Math.PI / count);
            return 2.0 * outerRadius * sin / (1.0 + sin);
        }

        /// <summary>
        /// Largest width or height wanted by any child.
        /// </summary>
        private double LargestChildExtent()
        {
            double extent = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    extent = Math.Max(extent, Math.Max(child.DesiredSize.Width, child.DesiredSize.Height));
                }
            }

            return extent;
        }

        /// <summary>
        /// Children are measured without limits. The panel asks for the smallest square in which
        /// slots as large as the largest child touch each other round the ring.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    child.Measure(infinite);
                }
            }

            int count = InternalChildren.Count;
            double extent = LargestChildExtent();
            if (count == 0 || extent <= 0.0)
            {
                return new Size(0.0, 0.0);
            }

            // SlotSize is proportional to the radius, so the radius for a slot of extent follows
            // directly.
            double side = 2.0 * extent / SlotSize(1.0, count);
            return new Size(side, side);
        }

        /// <summary>
        /// The ring is centred in the panel with its outer edge on the panel's smaller side. Its
        /// thickness is the slot size that makes neighbours touch, or the largest child if that is
        /// bigger, but never more than the outer radius. Each child gets a square slot of that
        /// size (or its own size, if larger) centred on the middle of the ring.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection children = InternalChildren;
            int count = children.Count;

            double maxRadius = Math.Max(0.0, Math.Min(finalSize.Width, finalSize.Height) / 2.0);
            double thickness = 0.0;
            if (count > 0)
            {
                thickness = Math.Min(maxRadius, Math.Max(SlotSize(maxRadius, count), LargestChildExtent()));
            }

            MaxRadius = maxRadius;
            MinRadius = maxRadius - thickness;

            Point center = new Point(finalSize.Width / 2.0, finalSize.Height / 2.0);
            double middleRadius = maxRadius - thickness / 2.0;
            double step = count > 0 ? 2.0 * Math.PI / count : 0.0;

            for (int i = 0; i < count; i++)
            {
                UIElement child = children[i];
                if (child == null)
                {
                    continue;
                }

                double angle = Math.PI - RotateAngle - i * step;
                double width = Math.Max(thickness, child.DesiredSize.Width);
                double height = Math.Max(thickness, child.DesiredSize.Height);
                double x = center.X + middleRadius * Math.Sin(angle);
                double y = center.Y + middleRadius * Math.Cos(angle);

                child.Arrange(new Rect(x - width / 2.0, y - height / 2.0, width, height));
            }

            return finalSize;
        }
    }
}
