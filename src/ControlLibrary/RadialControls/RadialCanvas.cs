using System;
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.RadialControls
{
    /// <summary>
    /// Places each child just outside a circle of Radius round the centre, in the direction of its
    /// attached Angle (radians): the child's centre is at centre + d·(sin a, cos a), with
    /// a = Angle - RotateAngle, so a = 0 points straight down, a = π/2 right and a = π straight up.
    /// A positive RotateAngle therefore turns all children clockwise. Children keep their own size
    /// and are not turned themselves.
    /// </summary>
    public class RadialCanvas : Panel
    {
        /// <summary>
        /// Identifies the Angle attached property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.RegisterAttached(
            "Angle",
            typeof(double),
            typeof(RadialCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Identifies the RotateAngle dependency property.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty = DependencyProperty.Register(
            "RotateAngle",
            typeof(double),
            typeof(RadialCanvas),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange),
            IsFiniteDouble);

        /// <summary>
        /// Identifies the FixRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty FixRadiusProperty = DependencyProperty.Register(
            "FixRadius",
            typeof(bool),
            typeof(RadialCanvas),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        private static readonly DependencyPropertyKey RadiusPropertyKey = DependencyProperty.RegisterReadOnly(
            "Radius",
            typeof(double),
            typeof(RadialCanvas),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the read-only Radius dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = RadiusPropertyKey.DependencyProperty;

        /// <summary>
        /// Angle in radians by which all children are turned clockwise.
        /// </summary>
        public double RotateAngle
        {
            get { return (double)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// When false, Radius is fitted on every arrange so that the children stay inside the
        /// canvas at any angle. When true, Radius keeps its current value and no longer follows
        /// the size or the children; it is still fitted while it is zero (before the first layout).
        /// </summary>
        public bool FixRadius
        {
            get { return (bool)GetValue(FixRadiusProperty); }
            set { SetValue(FixRadiusProperty, value); }
        }

        /// <summary>
        /// Radius of the circle the children are placed round.
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            private set { SetValue(RadiusPropertyKey, value); }
        }

        /// <summary>
        /// Sets the angle (radians) at which the element is placed.
        /// </summary>
        public static void SetAngle(UIElement element, double value)
        {
            element.SetValue(AngleProperty, value);
        }

        /// <summary>
        /// Gets the angle (radians) at which the element is placed.
        /// </summary>
        public static double GetAngle(UIElement element)
        {
            return (double)element.GetValue(AngleProperty);
        }

        private static bool IsFiniteDouble(object value)
        {
            double d = (double)value;
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }

        /// <summary>
        /// Room a child needs between the circle and the canvas edge, horizontally and vertically,
        /// at the worst angle. Placed as in ArrangeOverride, a w×h child reaches at most
        /// 3w/4 + δ/2 beyond the circle horizontally (3h/4 + δ/2 vertically), δ being half its
        /// diagonal.
        /// </summary>
        private Size ChildrenRoom()
        {
            double roomX = 0.0;
            double roomY = 0.0;
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    Size size = child.DesiredSize;
                    double halfDiagonal = Math.Sqrt(size.Width * size.Width + size.Height * size.Height) / 2.0;
                    roomX = Math.Max(roomX, 0.75 * size.Width + halfDiagonal / 2.0);
                    roomY = Math.Max(roomY, 0.75 * size.Height + halfDiagonal / 2.0);
                }
            }

            return new Size(roomX, roomY);
        }

        /// <summary>
        /// Children are measured without limits. The canvas asks for the room the children need
        /// round the circle: round a zero circle when the radius is fitted, round Radius when it
        /// is fixed.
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

            Size room = ChildrenRoom();
            double radius = FixRadius ? Radius : 0.0;
            return new Size(2.0 * (radius + room.Width), 2.0 * (radius + room.Height));
        }

        /// <summary>
        /// Fits Radius unless it is fixed, then places each child so that its nearest edge touches
        /// the circle. The fitted radius does not depend on the angles, so turning the canvas never
        /// changes it. A child with an angle that is not a finite number is given an empty slot at
        /// the centre, which hides it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!FixRadius || Radius <= 0.0)
            {
                Size room = ChildrenRoom();
                Radius = Math.Max(0.0, Math.Min(finalSize.Width / 2.0 - room.Width, finalSize.Height / 2.0 - room.Height));
            }

            double radius = Radius;
            Point center = new Point(finalSize.Width / 2.0, finalSize.Height / 2.0);

            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }

                double angle = GetAngle(child) - RotateAngle;
                if (double.IsNaN(angle) || double.IsInfinity(angle))
                {
                    child.Arrange(new Rect(center, new Size(0.0, 0.0)));
                    continue;
                }

                Size size = child.DesiredSize;
                double dx = Math.Sin(angle);
                double dy = Math.Cos(angle);
                // Half the child's extent along the direction, so that the child lies beyond the
                // tangent at the circle.
                double along = (Math.Abs(dx) * size.Width + Math.Abs(dy) * size.Height) / 2.0;
                double x = center.X + (radius + along) * dx;
                double y = center.Y + (radius + along) * dy;

                child.Arrange(new Rect(new Point(x - size.Width / 2.0, y - size.Height / 2.0), size));
            }

            return finalSize;
        }
    }
}
