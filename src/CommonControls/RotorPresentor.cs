/*
 * Draws a round rotor. Each item of RotorPositions becomes a position element in a RotorPanel, and
 * each RotorPositionGroup becomes a label in a RadialCanvas plus a ring-segment Path in a plain
 * Canvas. Changing the positions, the groups or either template rebuilds these elements, and
 * rebuilding the positions also rebuilds the groups, because label and border angles depend on the
 * position count. ArrangeOverride lays out only the info canvas, scaled by the zoom coefficient
 * and shifted by the fix percentages; the info canvas's LayoutUpdated handler then places the
 * rotor panel and the group canvas and recomputes every border geometry. The rotate angle is
 * normalized by coercion and can also be changed with the mouse wheel; it is pushed to the info
 * canvas and the rotor panel, while the borders fold it into their own angle math.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using ControlLibrary.RadialControls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows.Input;

namespace DeviceHighDriverLib.CommonControls
{
    public class RotorPresentor : Panel
    {
        /// <summary>
        /// Backing fields for the properties below; they are all assigned in the static
        /// constructor, together with the change callbacks that rebuild or relayout the children.
        /// </summary>
        public static readonly DependencyProperty RotorPositionsProperty;
        public static readonly DependencyProperty PositionTemplateProperty;
        public static readonly DependencyProperty PositionGroupsProperty;
        public static readonly DependencyProperty PositionGroupInfoTemplateProperty;

        public static readonly DependencyProperty RotorRotateAngleProperty;
        public static readonly DependencyProperty RotorZoomCoefficientProperty;

        public static readonly DependencyProperty RotorZoomFixXPercentProperty;
        public static readonly DependencyProperty RotorZoomFixYPercentProperty;

        public static readonly DependencyProperty FixRadiusProperty;

        /// <summary>
        /// Source items for the positions. Each item becomes one element built from
        /// PositionTemplate, with the item as its DataContext. Only assigning a new value triggers
        /// a rebuild; no collection-change handler is attached here.
        /// </summary>
        public IEnumerable RotorPositions
        {
            get { return (IEnumerable)GetValue(RotorPositionsProperty); }
            set { SetValue(RotorPositionsProperty, value); }
        }

        public DataTemplate PositionTemplate
        {
            get { return (DataTemplate)GetValue(PositionTemplateProperty); }
            set { SetValue(PositionTemplateProperty, value); }
        }

        /// <summary>
        /// Groups shown as labels and ring segments. Each group's start and end numbers index into
        /// the positions of pnlRotor.
        /// </summary>
        public ObservableCollection<RotorPositionGroup> PositionGroups
        {
            get { return (ObservableCollection<RotorPositionGroup>)GetValue(PositionGroupsProperty); }
            set { SetValue(PositionGroupsProperty, value); }
        }

        public DataTemplate PositionGroupInfoTemplate
        {
            get { return (DataTemplate)GetValue(PositionGroupInfoTemplateProperty); }
            set { SetValue(PositionGroupInfoTemplateProperty, value); }
        }

        // Угол, на который должен быть повёрнут ротор
        public double RotorRotateAngle
        {
            get { return (double)GetValue(RotorRotateAngleProperty); }
            set { SetValue(RotorRotateAngleProperty, value); }
        }

        /// <summary>
        /// Scale factor that ArrangeOverride applies to the panel size before it arranges the info
        /// canvas; 1 fills the panel exactly, and 2 doubles both sides.
        /// </summary>
        public double RotorZoomCoefficient
        {
            get { return (double)GetValue(RotorZoomCoefficientProperty); }
            set { SetValue(RotorZoomCoefficientProperty, value); }
        }

        /// <summary>
        /// Share of the size difference between the panel and the zoomed canvas that is used as the
        /// left offset: 0 aligns the left edges, 100 aligns the right edges, and the default 50
        /// centers the canvas.
        /// </summary>
        public double RotorZoomFixXPercent
        {
            get { return (double)GetValue(RotorZoomFixXPercentProperty); }
            set { SetValue(RotorZoomFixXPercentProperty, value); }
        }

        public double RotorZoomFixYPercent
        {
            get { return (double)GetValue(RotorZoomFixYPercentProperty); }
            set { SetValue(RotorZoomFixYPercentProperty, value); }
        }

        /// <summary>
        /// Only forwarded to cnvsInfo.FixRadius by OnFixRadiusChanged; pnlRotor does not receive
        /// it.
        /// </summary>
        public bool FixRadius
        {
            get { return (bool)GetValue(FixRadiusProperty); }
            set { SetValue(FixRadiusProperty, value); }
        }

        /// <summary>
        /// The rotate-angle property also registers CoerceRotateAngle, so every value that is set,
        /// including the mouse-wheel increments, is normalized before it is stored and before
        /// OnRotorRotateAngleChanged runs.
        /// </summary>
        static RotorPresentor()
        {
            // Регистрация свойства, отвечающего за источник кювет
            RotorPositionsProperty = DependencyProperty.Register("RotorPositions",
                typeof(IEnumerable),
                typeof(RotorPresentor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnRotorPositionsChanged)));

            // Регистрация шаблона позиции
            PositionTemplateProperty = DependencyProperty.Register("PositionTemplate",
                typeof(DataTemplate),
                typeof(RotorPresentor),
                new PropertyMetadata(new PropertyChangedCallback(OnPositionTemplateChanged)));

            // Регистрация свойства, отвечающего за группы позиций
            PositionGroupsProperty = DependencyProperty.Register("PositionGroups",
                typeof(ObservableCollection<RotorPositionGroup>),
                typeof(RotorPresentor),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnPositionGroupsChanged)));

            // Регистрация шаблона информации о группе
            PositionGroupInfoTemplateProperty = DependencyProperty.Register("PositionGroupInfoTemplate",
                typeof(DataTemplate),
                typeof(RotorPresentor),
                new PropertyMetadata(new PropertyChangedCallback(OnPositionGroupInfoTemplateChanged)));

            // Регистрация свойства, отвечающего за угол поворота ротора
            RotorRotateAngleProperty = DependencyProperty.Register("RotorRotateAngle",
                typeof(double),
                typeof(RotorPresentor),
                new PropertyMetadata(0.0,
                    new PropertyChangedCallback(OnRotorRotateAngleChanged),
                    new CoerceValueCallback(CoerceRotateAngle)));

            // Регистрация свойства, отвечающего за коэффициент увеличения рисунка ротора
            RotorZoomCoefficientProperty = DependencyProperty.Register("RotorZoomCoefficient",
                typeof(double),
                typeof(RotorPresentor),
                new PropertyMetadata(1.0,
                    new PropertyChangedCallback(OnRotorZoomCoefficientChanged)));

            // Регистрация свойства, отвечающего за смещение увеличенного рисунка ротора по ноль или ширине панели, по горизонтали
            RotorZoomFixXPercentProperty = DependencyProperty.Register("RotorZoomFixXPercent",
                typeof(double),
                typeof(RotorPresentor),
                new PropertyMetadata(50.0,
                    new PropertyChangedCallback(OnRotorZoomFixXPercentChanged)));

            // Регистрация свойства, отвечающего за смещение увеличенного рисунка ротора по ноль или ширине панели, по вертикали
            RotorZoomFixYPercentProperty = DependencyProperty.Register("RotorZoomFixYPercent",
                typeof(double),
                typeof(RotorPresentor),
                new PropertyMetadata(50.0,
                    new PropertyChangedCallback(OnRotorZoomFixYPercentChanged)));

            // Регистрация свойства, отвечающего за фиксацию толщины кольца позиций ротора
            FixRadiusProperty = DependencyProperty.Register("FixRadius",
                typeof(bool),
                typeof(RotorPresentor),
                new PropertyMetadata(false,
                    new PropertyChangedCallback(OnFixRadiusChanged)));
        }

        /// <summary>
        /// Holds the position elements and supplies MinRadius and MaxRadius for the group borders.
        /// </summary>
        private RotorPanel pnlRotor = new RotorPanel();
        /// <summary>
        /// Holds the group labels. It is the only child that ArrangeOverride arranges, and its
        /// Radius sets the size of the other two children.
        /// </summary>
        private RadialCanvas cnvsInfo = new RadialCanvas();
        /// <summary>
        /// Holds the group border paths. It is never rotated, so ArrangeGroups builds the rotation
        /// into the path points.
        /// </summary>
        private Canvas cnvsGroups = new Canvas();

        // Текущие контроллеры групп позиций
        private List<RotorPositionGroupController> groupControllers = new List<RotorPositionGroupController>();

        /// <summary>
        /// Children are drawn in the order they are added, so the rotor panel is painted over the
        /// group borders, and those over the labels.
        /// </summary>
        public RotorPresentor()
        {
            // Clipping is needed because a zoom coefficient above 1 arranges the children larger
            // than the panel.
            ClipToBounds = true;

            // Without a background, the empty parts of pnlRotor are not hit-tested, so wheel input
            // over them can reach the transparent cnvsInfo underneath.
            pnlRotor.Background = null;
            Children.Add(cnvsInfo);
            Children.Add(cnvsGroups);
            Children.Add(pnlRotor);

            cnvsInfo.Background = Brushes.Transparent;
            // The rotor panel and group canvas are sized from cnvsInfo.Radius, which is only known
            // after cnvsInfo has been laid out, so they are arranged from this event instead of
            // from ArrangeOverride.
            cnvsInfo.LayoutUpdated += new EventHandler(cnvsInfo_LayoutUpdated);

            cnvsInfo.MouseWheel += new MouseWheelEventHandler(cnvsInfo_MouseWheel);
        }

        /// <summary>
        /// Marks the event handled so that it does not scroll any ancestor. A standard wheel notch
        /// with a Delta of 120 turns the rotor by 0.012π, about 2.16 degrees; the coercion then
        /// wraps the sum into a single turn.
        /// </summary>
        private void cnvsInfo_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;

            RotorRotateAngle += e.Delta * 0.0001 * Math.PI;
        }

        /// <summary>
        /// Repeats the offset that ArrangeOverride gave cnvsInfo, then places a square with sides
        /// of 2·Radius on the canvas centre, so the rotor panel and group canvas share cnvsInfo's
        /// centre. The borders are recomputed afterwards from the new sizes.
        /// </summary>
        private void cnvsInfo_LayoutUpdated(object sender, EventArgs e)
        {
            Point pt = new Point(RotorZoomFixXPercent *
                (ActualWidth - cnvsInfo.ActualWidth) / 100.0, RotorZoomFixYPercent *
                (ActualHeight - cnvsInfo.ActualHeight) / 100.0);

            Point rotorOrigin = new Point(cnvsInfo.ActualWidth / 2.0 - cnvsInfo.Radius + pt.X, cnvsInfo.ActualHeight / 2.0 - cnvsInfo.Radius + pt.Y);
            pnlRotor.Arrange(new Rect(rotorOrigin, new Size(2.0 * cnvsInfo.Radius, 2.0 * cnvsInfo.Radius)));
            cnvsGroups.Arrange(new Rect(rotorOrigin, new Size(2.0 * cnvsInfo.Radius, 2.0 * cnvsInfo.Radius)));

            ArrangeGroups();
        }

        /// <summary>
        /// These static callbacks cast d back to the control and call the matching instance
        /// handler.
        /// </summary>
        private static void OnRotorPositionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnRotorPositionsChanged(e);
        }

        private static void OnPositionTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnPositionTemplateChanged(e);
        }

        private static void OnPositionGroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnPositionGroupsChanged(e);
        }

        private static void OnPositionGroupInfoTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnPositionGroupInfoTemplateChanged(e);
        }

        private static void OnRotorRotateAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnRotorRotateAngleChanged(e);
        }

        /// <summary>
        /// Removes whole turns of 2π. A positive value keeps its remainder, so 7 becomes 7 − 2π ≈
        /// 0.717. A negative value is lifted by enough turns to become positive, so −1 becomes −1 +
        /// 2π ≈ 5.283.
        /// </summary>
        private static object CoerceRotateAngle(DependencyObject d, object value)
        {
            double dblValue = (double)value;

            if (dblValue < 0.0)
            {
                // The cast to int truncates toward zero, so the extra −1 adds one more turn for
                // negative values. For −1 the quotient is −0.159 − 1 = −1.159, which truncates to
                // −1.
                return dblValue - ((int)(dblValue / (2.0 * Math.PI) - 1.0)) * (2.0 * Math.PI);
            }
            else
            {
                return dblValue - ((int)(dblValue / (2.0 * Math.PI))) * (2.0 * Math.PI);
            }
        }

        private static void OnRotorZoomCoefficientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnRotorZoomCoefficientChanged(e);
        }

        private static void OnRotorZoomFixXPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnRotorZoomFixXPercentChanged(e);
        }

        private static void OnRotorZoomFixYPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnRotorZoomFixYPercentChanged(e);
        }

        private static void OnFixRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RotorPresentor).OnFixRadiusChanged(e);
        }

        private void OnRotorPositionsChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateRotorPositions();
        }

        /// <summary>
        /// Every position element is discarded and recreated from the template whenever the source
        /// or the template changes. Template roots that are not FrameworkElements are skipped, so
        /// the position count can be lower than the item count. The groups are rebuilt afterwards,
        /// since their label angles depend on the position count.
        /// </summary>
        private void InvalidateRotorPositions()
        {
            pnlRotor.Children.Clear();

            IEnumerable pp_ItemSource = (IEnumerable)GetValue(RotorPositionsProperty);
            if (pp_ItemSource != null)
            {
                DataTemplate dt_ItemTemplate = (DataTemplate)GetValue(PositionTemplateProperty);
                if (dt_ItemTemplate != null)
                {
                    foreach (object item in pp_ItemSource)
                    {
                        DependencyObject pos = dt_ItemTemplate.LoadContent();
                        if (pos is FrameworkElement)
                        {
                            FrameworkElement pos_fe = (FrameworkElement)pos;
                            // The template is loaded into a fresh element for each item, and the
                            // item is set as its DataContext, so bindings inside the template read
                            // from that item.
                            pos_fe.DataContext = item;

                            pnlRotor.Children.Add(pos_fe);
                        }
                    }
                }
            }
            InvalidateRotorGroups();
        }

        private void OnPositionTemplateChanged(DependencyPropertyChangedEventArgs e)
        {
            // A new template cannot restyle the existing elements, so every position is rebuilt
            // from it.
            InvalidateRotorPositions();
        }

        private void OnPositionGroupsChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateRotorGroups();
        }

        /// <summary>
        /// Only the info canvas and the rotor panel receive the angle. The group borders in
        /// cnvsGroups get the rotation through ArrangeGroups.
        /// </summary>
        private void OnRotorRotateAngleChanged(DependencyPropertyChangedEventArgs e)
        {
            cnvsInfo.RotateAngle = RotorRotateAngle;
            pnlRotor.RotateAngle = RotorRotateAngle;
        }

        /// <summary>
        /// InvalidateVisual forces a new layout pass, so ArrangeOverride applies the new zoom and
        /// offset; the two handlers below rely on the same effect.
        /// </summary>
        private void OnRotorZoomCoefficientChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void OnRotorZoomFixXPercentChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void OnRotorZoomFixYPercentChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Groups are rebuilt when the PositionGroups property itself, the info template or the
        /// positions change. Adding items to the same collection does not trigger this, because no
        /// CollectionChanged handler is attached. Nothing is built unless both the collection and
        /// PositionGroupInfoTemplate are set.
        /// </summary>
        private void InvalidateRotorGroups()
        {
            cnvsInfo.Children.Clear();
            cnvsGroups.Children.Clear();
            groupControllers.Clear();

            ObservableCollection<RotorPositionGroup> pg_ItemSource = (ObservableCollection<RotorPositionGroup>)GetValue(PositionGroupsProperty);
            if (pg_ItemSource != null)
            {
                DataTemplate dt_ItemTemplate = (DataTemplate)GetValue(PositionGroupInfoTemplateProperty);
                if (dt_ItemTemplate != null)
                {
                    foreach (RotorPositionGroup item in pg_ItemSource)
                    {
                        RotorPositionGroupController pg_cont = new RotorPositionGroupController(item);

                        DependencyObject infoRoot = dt_ItemTemplate.LoadContent();

                        if (infoRoot is FrameworkElement)
                        {
                            pg_cont.GroupElement = (FrameworkElement)infoRoot;
                            pg_cont.GroupElement.DataContext = item;

                            // The label is placed at the middle position of the group. For
                            // example, with 40 positions and a group from 4 to 6, the angle is π -
                            // 5·(2π/40) = π - π/4. The angle uses pnlRotor.Children.Count, so
                            // the groups are built again whenever the positions are.
                            RadialCanvas.SetAngle(pg_cont.GroupElement, Math.PI - (item.StartGroupPositionNumber + item.EndGroupPositionNumber) / 2.0 * (2.0 * Math.PI / pnlRotor.Children.Count));
                            cnvsInfo.Children.Add(pg_cont.GroupElement);
                        }

                        // A border is created even when the label template root is not a
                        // FrameworkElement, so a group can have a border without a label.
                        pg_cont.GroupBorder = MakeGroupBorder(item);

                        groupControllers.Add(pg_cont);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a closed, filled figure made of an arc, a line and an arc, with every point at
        /// zero. ArrangeGroups fills in the real points and radii on each layout. The path is added
        /// to cnvsGroups here, so the caller only keeps the reference.
        /// </summary>
        private Path MakeGroupBorder(RotorPositionGroup pg)
        {
            Path res = new Path();
            res.Fill = Brushes.Yellow;
            res.Stroke = Brushes.Black;
            res.StrokeThickness = 1;

            PathGeometry path_gm = new PathGeometry();
            PathFigure path_fg = new PathFigure();
            Point pt_StartPoint = new Point(0, 0);
            ArcSegment as_1 = new ArcSegment(new Point(0, 0),
                new Size(0, 0), 0, false, SweepDirection.Clockwise, true);
            LineSegment ls_1 = new LineSegment(new Point(0, 0), true);
            ArcSegment as_2 = new ArcSegment(new Point(0, 0),
                new Size(0, 0), 0, false, SweepDirection.Counterclockwise, true);

            path_fg.StartPoint = pt_StartPoint;
            // ArrangeGroups casts the segments by index (0 arc, 1 line, 2 arc), so this order must
            // not change.
            path_fg.Segments.Add(as_1);
            path_fg.Segments.Add(ls_1);
            path_fg.Segments.Add(as_2);
            path_fg.IsClosed = true;
            path_fg.IsFilled = true;

            path_gm.Figures.Add(path_fg);
            res.Data = path_gm;

            cnvsGroups.Children.Add(res);

            return res;
        }

        /// <summary>
        /// Recomputes each group's ring segment between pnlRotor.MinRadius and MaxRadius. The group
        /// numbers are read again on every call, whereas the label angle is fixed when the groups
        /// are built.
        /// </summary>
        private void ArrangeGroups()
        {
            foreach (RotorPositionGroupController pg_cont in groupControllers)
            {
                if (pg_cont.GroupBorder != null)
                {
                    // Position p sits at the angle π − p·step. Half a step is added on either side
                    // so that the segment covers whole cells. For example, with 40 positions, a
                    // group from 4 to 6 and no rotation, the step is π/20, ang_1 is π − 3.5·π/20
                    // and ang_2 is π − 6.5·π/20, a span of three cells.
                    double angle_step = 2 * Math.PI / pnlRotor.Children.Count;
                    double ang_1 = Math.PI - RotorRotateAngle - (pg_cont.Group.StartGroupPositionNumber - 0.5) * angle_step;
                    double ang_2 = Math.PI - RotorRotateAngle - (pg_cont.Group.EndGroupPositionNumber + 0.5) * angle_step;
                    // cnvsGroups was arranged as a square with sides of 2·Radius, so this is the
                    // shared centre of the rotor.
                    Point center = new Point(cnvsGroups.ActualWidth / 2.0, cnvsGroups.ActualHeight / 2.0);
                    // A group that spans more than half of the positions, for example more than 20
                    // of 40, needs the large-arc flag on both arcs, or the arcs would take the
                    // short way round.
                    bool IsLargeArc = Math.Abs(ang_2 - ang_1) > Math.PI;
                    PathFigure path_fg = ((PathGeometry)pg_cont.GroupBorder.Data).Figures[0];
                    // With x from sin and y from cos, angle 0 points straight down on screen and π
                    // points straight up. Decreasing the angle moves clockwise, which matches the
                    // inner arc's Clockwise sweep from ang_1 to ang_2.
                    Point start_pt = new Point(center.X + pnlRotor.MinRadius * Math.Sin(ang_1),
                        center.Y + pnlRotor.MinRadius * Math.Cos(ang_1));
                    Point as_1_pt = new Point(center.X + pnlRotor.MinRadius * Math.Sin(ang_2),
                        center.Y + pnlRotor.MinRadius * Math.Cos(ang_2));
                    Point ls_1_pt = new Point(center.X + pnlRotor.MaxRadius * Math.Sin(ang_2),
                        center.Y + pnlRotor.MaxRadius * Math.Cos(ang_2));
                    Point as_2_pt = new Point(center.X + pnlRotor.MaxRadius * Math.Sin(ang_1),
                        center.Y + pnlRotor.MaxRadius * Math.Cos(ang_1));

                    // The outline runs along the inner arc from ang_1 to ang_2, then out along a
                    // line to the outer radius, then back along the outer arc counterclockwise.
                    // IsClosed closes it with a line back to the start.
                    path_fg.StartPoint = start_pt;
                    ((ArcSegment)path_fg.Segments[0]).Point = as_1_pt;
                    ((ArcSegment)path_fg.Segments[0]).Size = new Size(pnlRotor.MinRadius, pnlRotor.MinRadius);
                    ((ArcSegment)path_fg.Segments[0]).IsLargeArc = IsLargeArc;
                    ((LineSegment)path_fg.Segments[1]).Point = ls_1_pt;
                    ((ArcSegment)path_fg.Segments[2]).Point = as_2_pt;
                    ((ArcSegment)path_fg.Segments[2]).Size = new Size(pnlRotor.MaxRadius, pnlRotor.MaxRadius);
                    ((ArcSegment)path_fg.Segments[2]).IsLargeArc = IsLargeArc;
                }
            }
        }

        private void OnPositionGroupInfoTemplateChanged(DependencyPropertyChangedEventArgs e)
        {
            InvalidateRotorGroups();
        }

        private void OnFixRadiusChanged(DependencyPropertyChangedEventArgs e)
        {
            cnvsInfo.FixRadius = FixRadius;
        }

        #region Overrides

        /// <summary>
        /// All children are measured with unlimited space so that they report their natural sizes.
        /// The panel itself requests no size and uses whatever its parent arranges it with.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            pnlRotor.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            cnvsInfo.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            cnvsGroups.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            return new Size(0, 0);
        }

        /// <summary>
        /// For example, with a width of 300, a zoom of 2 and 50 percent, the canvas is 600 wide and
        /// its left edge is at −150, so it is centered. With 0 percent the left edge is at 0, and
        /// with 100 percent it is at −300.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size layout_size = new Size(finalSize.Width * RotorZoomCoefficient,
                finalSize.Height * RotorZoomCoefficient);

            Point pt = new Point(RotorZoomFixXPercent *
                (finalSize.Width - layout_size.Width) / 100.0, RotorZoomFixYPercent *
                (finalSize.Height - layout_size.Height) / 100.0);

            cnvsInfo.Arrange(new Rect(pt, layout_size));

            return finalSize;
        }     

        #endregion // Overrides

        /// <summary>
        /// A range of position numbers with descriptive texts. The setters keep 0 ≤ start ≤ end,
        /// and only the two number properties raise PropertyChanged.
        /// </summary>
        public class RotorPositionGroup : INotifyPropertyChanged
        {
            private int startGroupPositionNumber;
            public int StartGroupPositionNumber
            {
                get { return startGroupPositionNumber; }
                set
                {
                    // Setting the same value again does nothing and raises no event.
                    if (!startGroupPositionNumber.Equals(value))
                    {
                        if (value < 0)
                        {
                            throw new Exception("StartGroupPositionNumber can't be less then 0.");
                        }

                        startGroupPositionNumber = value;
                        raise_PropertyChanged("StartGroupPositionNumber");

                        // Raising the start above the end pushes the end up to match, through the
                        // property, so that change raises its own event.
                        if (value > endGroupPositionNumber)
                        {
                            EndGroupPositionNumber = startGroupPositionNumber;
                        }
                    }
                }
            }

            private int endGroupPositionNumber;
            public int EndGroupPositionNumber
            {
                get { return endGroupPositionNumber; }
                set
                {
                    if (!endGroupPositionNumber.Equals(value))
                    {
                        if (value < 0)
                        {
                            throw new Exception("EndGroupPositionNumber can't be less then 0.");
                        }
                        // Unlike the start setter, which adjusts the end, the end setter throws
                        // when the value would fall below the start.
                        if (value < startGroupPositionNumber)
                        {
                            throw new Exception("EndGroupPositionNumber can't be less then StartGroupPositionNumber.");
                        }

                        endGroupPositionNumber = value;
                        raise_PropertyChanged("EndGroupPositionNumber");
                    }
                }
            }

            #region Доп. инфо

            /// <summary>
            /// These texts are plain fields and raise no PropertyChanged, so bindings to them do
            /// not update when the values are changed later.
            /// </summary>
            private string groupMethodic;
            public string GroupMethodic
            {
                get { return groupMethodic; }
                set { groupMethodic = value; }
            }

            private string groupPatient;
            public string GroupPatient
            {
                get { return groupPatient; }
                set { groupPatient = value; }
            }

            private string groupSampleBarcode;

            public string GroupSampleBarcode
            {
                get { return groupSampleBarcode; }
                set { groupSampleBarcode = value; }
            }

            private string groupOrderNum;
            public string GroupOrderNum
            {
                get { return groupOrderNum; }
                set { groupOrderNum = value; }
            }

            #endregion // Доп. инфо

            /// <summary>
            /// The start is set before the end, so (3, 5) first raises the end to 3 and then sets
            /// it to 5. For (5, 3), the start moves the end to 5, and setting the end to 3 then
            /// throws.
            /// </summary>
            public RotorPositionGroup(int startPos, int endPos)
            {
                StartGroupPositionNumber = startPos;
                EndGroupPositionNumber = endPos;
            }

            public RotorPositionGroup(int startPos, int endPos, string orderNum, string sampleBarcode,
                string methodicName, string patientName)
                : this(startPos, endPos)
            {
                GroupOrderNum = orderNum;
                GroupSampleBarcode = sampleBarcode;
                GroupMethodic = methodicName;
                GroupPatient = patientName;
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copying the handler to a local variable is not done here; the null check and the
            /// call read PropertyChanged separately.
            /// </summary>
            private void raise_PropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion
        }

        /// <summary>
        /// Pairs a group with the label element and border path built for it by
        /// InvalidateRotorGroups, and lets ArrangeGroups reach all three.
        /// </summary>
        private class RotorPositionGroupController
        {
            private RotorPositionGroup group;
            public RotorPositionGroup Group
            {
                get { return group; }
            }

            /// <summary>
            /// Stays null when the info template root is not a FrameworkElement.
            /// </summary>
            private FrameworkElement groupElement;
            public FrameworkElement GroupElement
            {
                get { return groupElement; }
                set { groupElement = value; }
            }

            /// <summary>
            /// InvalidateRotorGroups assigns a border to every controller it creates; ArrangeGroups
            /// still skips controllers whose border is null.
            /// </summary>
            private Path groupBorder;
            public Path GroupBorder
            {
                get { return groupBorder; }
                set { groupBorder = value; }
            }

            public RotorPositionGroupController(RotorPositionGroup _group)
            {
                group = _group;
            }
        }
    }
}
