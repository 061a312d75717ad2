/*
 * A WPF user control that lets the user drag display tiles to new positions and snaps a dragged
 * tile to nearby tiles. A drag starts on a left-button press over a tile Border, and only while
 * BoundTopology is Extend. The press records the tile's starting offset and the press point, and
 * builds snapping areas for every other tile. Each mouse move recomputes the snapped position,
 * moves the tile on screen and updates the coordinate label. Mouse up, or leaving the items area,
 * writes the final position into the data item. The handlers share the drag fields and
 * _magneticitems, and use scale factors refreshed whenever _mainItems changes size.
 */
namespace Solvimex.Display.Configuration.UserControls
{
    using System.Windows;
    using System.Windows.Media;
    using System.Collections.Generic;
    using Solvimex.Display.Configuration.Model;

    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Solvimex.Display.Configuration.Cultures;
    using Solvimex.Display.Configuration.ViewModel;
    using System.Windows.Controls;
    using System;
    using System.Windows.Interop;
    public partial class DisplayItemViewTypesControl : UserControl
    {
        /// <summary>
        /// Defaults to Single; only Extend lets tiles be dragged and makes IsShowContextMenu true.
        /// </summary>
        public static readonly DependencyProperty BoundTopologyProperty =
          DependencyProperty.Register("BoundTopology", typeof(Topology), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata((Topology)(Topology.Single), new PropertyChangedCallback(OnTopologyChanged))
          );

        public static readonly DependencyProperty BoundItemsProperty =
          DependencyProperty.Register("BoundItems", typeof(ObservableCollection<DisplayItemViewType>), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsChanged))
          );

        public static readonly DependencyProperty BoundOffsetXProperty =
          DependencyProperty.Register("BoundOffsetX", typeof(double), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata((double)(0.0))
          );

        public static readonly DependencyProperty BoundOffsetYProperty =
          DependencyProperty.Register("BoundOffsetY", typeof(double), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata((double)(0.0))
          );

        public static readonly DependencyProperty BoundScreenRatioProperty =
          DependencyProperty.Register("BoundScreenRatio", typeof(double), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata((double)(0.0))
          );
        /// <summary>
        /// BoundAllWidth and BoundAllHeight give the full extent in data-item units; together with
        /// the rendered size of _mainItems they set the pixel-to-unit scale.
        /// </summary>
        public static readonly DependencyProperty BoundAllWidthProperty =
         DependencyProperty.Register("BoundAllWidth", typeof(double), typeof(DisplayItemViewTypesControl),
             new FrameworkPropertyMetadata((double)(0.0), new PropertyChangedCallback(OnAllWidthChanged))
         );

        public static readonly DependencyProperty BoundAllHeightProperty =
          DependencyProperty.Register("BoundAllHeight", typeof(double), typeof(DisplayItemViewTypesControl),
              new FrameworkPropertyMetadata((double)(0.0), new PropertyChangedCallback(OnAllHeightChanged))
          );

        /// <summary>
        /// Converts a pixel delta to data units. For example, BoundAllWidth 3840 over an
        /// ActualWidth of 480 gives _scaleX 8, so a 10 px drag moves X by 80. A zero total or size
        /// leaves the previous factor in place (1.0 at first), which also avoids dividing by zero.
        /// </summary>
        private void _mainItems_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (BoundAllWidth != 0.0 && _mainItems.ActualWidth != 0)
            {
                _scaleX = BoundAllWidth / _mainItems.ActualWidth;
            }

            if (BoundAllHeight != 0.0 && _mainItems.ActualHeight != 0)
            {
                _scaleY = BoundAllHeight / _mainItems.ActualHeight;
            }
        }

        public DisplayItemViewTypesControl()
        {
            InitializeComponent();
            // _mainGrid also gets move and up handlers, so a drag keeps tracking and can finish
            // when the pointer is outside the items but still on the grid.
            _mainItems.PreviewMouseDown += mainItems_PreviewMouseDown;
            _mainItems.PreviewMouseMove += mainItems_PreviewMouseMove;
            _mainItems.PreviewMouseUp += mainItems_PreviewMouseUp;
            _mainItems.MouseLeave += mainItems_MouseLeave;
            _mainGrid.MouseLeave += mainGrid_MouseLeave;
            _mainGrid.PreviewMouseMove += mainItems_PreviewMouseMove;
            _mainGrid.PreviewMouseUp += mainItems_PreviewMouseUp;
            _mainItems.SizeChanged += _mainItems_SizeChanged;
        }

        /// <summary>
        /// A non-null value marks a drag in progress; the move and finish paths do nothing while it
        /// is null.
        /// </summary>
        private Border _draggedItem;
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;

        /// <summary>
        /// Both points are taken relative to _mainItems, and their difference is the drag delta
        /// used for both screen and data positions.
        /// </summary>
        private Point _mousePosDown = new Point(0.0, 0.0);
        private Point _mousePosMove = new Point(0.0, 0.0);

        /// <summary>
        /// The tile's translate offset at press time; the delta is added to this value, not
        /// accumulated, so each move computes from the same start.
        /// </summary>
        private Point _draggedStartPos = new Point(0.0, 0.0);

        /// <summary>
        /// The RenderTransform of the tile's Grid; changing it moves the tile on screen, while the
        /// data item changes only on drop.
        /// </summary>
        private TranslateTransform _draggedTrans;

        private static void OnAllWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnAllHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public double BoundOffsetX
        {
            get { return (double)GetValue(BoundOffsetXProperty); }
            set { SetValue(BoundOffsetXProperty, value); }
        }

        public double BoundOffsetY
        {
            get { return (double)GetValue(BoundOffsetYProperty); }
            set { SetValue(BoundOffsetYProperty, value); }
        }
        public double BoundScreenRatio
        {
            get { return (double)GetValue(BoundScreenRatioProperty); }
            set { SetValue(BoundScreenRatioProperty, value); }
        }

        public double BoundAllWidth
        {
            get { return (double)GetValue(BoundAllWidthProperty); }
            set { SetValue(BoundAllWidthProperty, value); }
        }

        public double BoundAllHeight
        {
            get { return (double)GetValue(BoundAllHeightProperty); }
            set { SetValue(BoundAllHeightProperty, value); }
        }

        public ObservableCollection<DisplayItemViewType> BoundItems
        {
            get { return (ObservableCollection<DisplayItemViewType>)GetValue(BoundItemsProperty); }
            set { SetValue(BoundItemsProperty, value); }
        }

        public Topology BoundTopology
        {
            get { return (Topology)GetValue(BoundTopologyProperty); }
            set { SetValue(BoundTopologyProperty, value); }
        }

        /// <summary>
        /// The menu is shown only in Extend topology.
        /// </summary>
        public bool IsShowContextMenu
        {
            get { return (this.BoundTopology == Topology.Extend); }
        }

        private static void OnTopologyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Snapping data for one non-dragged tile. InternalRect is its on-screen box built from its
        /// translate offset, and MagneticField is that box grown by the magnetic size. ActualRect
        /// is the same tile in data units, and MagneticCorner holds small per-direction rects from
        /// RectanglesCalculater.
        /// </summary>
        private class MagneticItem
        {
            public Rect InternalRect { get; set; }
            public Rect MagneticField { get; set; }
            public Rect ActualRect { get; set; }

            public Dictionary<RectanglesCalculater.MagneticDirection, Rect> MagneticCorner { get; set; }

            public MagneticItem(Rect inrect, Rect magfield, Dictionary<RectanglesCalculater.MagneticDirection, Rect> magcorneer, Rect actual)
            {
                this.InternalRect = inrect;
                this.MagneticField = magfield;
                this.ActualRect = actual;
                this.MagneticCorner = magcorneer;
            }
        }

        /// <summary>
        /// Rebuilt on each mouse press, so it reflects the other tiles' positions at the start of
        /// the drag.
        /// </summary>
        private List<MagneticItem> _magneticitems = new List<MagneticItem>();

        /// <summary>
        /// The field extends 16 px beyond each side of a tile, and the corner areas use a quarter
        /// of that, 4 px.
        /// </summary>
        private double _magneticsizeX = 16;
        private double _magneticsizeY = 16;

        //最も 近い childItem を返す
        private childItem FindVisualChild<childItem>(DependencyObject obj)
          where childItem : DependencyObject
        {
            // Depth-first: each child is tested, then searched all the way down, before the next
            // sibling, so the first match in that order is returned, or null if none.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills _magneticitems with one entry per other tile. A tile is skipped if its container,
        /// inner Grid or TranslateTransform cannot be found.
        /// </summary>
        private void makeMagneticFiled(DisplayItemViewType avoiditem)
        {
            _magneticitems.Clear();

            // Before containers exist, none can be looked up, so the list stays empty and no
            // snapping happens for this drag.
            if (_mainItems.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) return;
            foreach (var item in _mainItems.Items)
            {
                // The dragged tile is excluded by reference, so it never snaps to itself.
                if (item != avoiditem)
                {
                    var dispitem = item as DisplayItemViewType;
                    if (dispitem != null)
                    {
                        var itemblock = _mainItems.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (itemblock != null)
                        {
                            var grid = FindVisualChild<Grid>(itemblock);
                            if (grid != null)
                            {
                                var draggedtrans = grid.RenderTransform as TranslateTransform;
                                if (draggedtrans != null)
                                {
                                    // Uses the translate offset as position, matching how
                                    // actualrect is built in UpdateMagneticXY, so both rects share
                                    // one coordinate space.
                                    var inrect = new Rect(draggedtrans.X, draggedtrans.Y, grid.ActualWidth, grid.ActualHeight);
                                    var magfield = Rect.Inflate(inrect, _magneticsizeX, _magneticsizeY);
                                    var actualrect = new Rect(dispitem.X, dispitem.Y, dispitem.Width, dispitem.Height);
                                    var magcornner = RectanglesCalculater.GetMagneticCorner(inrect, _magneticsizeX / 4, _magneticsizeY / 4);
                                    _magneticitems.Add(new MagneticItem(inrect, magfield, magcornner, actualrect));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the on-screen X and Y for the transform and the data-unit X and Y for the label
        /// and the drop. Both start as the unsnapped drag and are then overridden by snapping.
        /// </summary>
        private Tuple<double, double, double, double> UpdateMagneticXY(DisplayItemViewType item)
        {
            // actual rect
            var draggedpos = _draggedStartPos;
            // For example, a start offset of 50 with the mouse moving from 100 to 130 places the
            // tile at 80.
            draggedpos.X += _mousePosMove.X - _mousePosDown.X;
            draggedpos.Y += _mousePosMove.Y - _mousePosDown.Y;
            var actualrect = new Rect(draggedpos.X, draggedpos.Y, _draggedItem.ActualWidth, _draggedItem.ActualHeight);

            // posx, y
            var dispx = item.X + (_mousePosMove.X - _mousePosDown.X) * _scaleX;
            // The data position adds the same delta, scaled: item.X 1920, delta 10 and _scaleX 8
            // give 2000. item.X is still the pre-drag value because Position is set only on drop.
            var dispy = item.Y + (_mousePosMove.Y - _mousePosDown.Y) * _scaleY;

            // Tiles are handled in list order, and each snap moves actualrect, so a later tile can
            // override an earlier snap and is tested against the moved rect.
            foreach (var othermagneticitem in _magneticitems)
            {
                // Snapping applies only when the tile touches another tile's field but does not
                // overlap its box.
                if (!RectanglesCalculater.IsHit(actualrect, othermagneticitem.InternalRect))
                {
                    if (RectanglesCalculater.IsHit(actualrect, othermagneticitem.MagneticField))
                    {
                        var actualcorner = RectanglesCalculater.GetMagneticCorner(actualrect, _magneticsizeX / 4, _magneticsizeY / 4);
                        //horizontal-diresction magnetic-arrignment
                        var horiz = RectanglesCalculater.GetMagneticPosition(othermagneticitem.InternalRect, actualrect, othermagneticitem.MagneticCorner,actualcorner);
                        // Each case sets the screen X and data X alike. MostTop puts the tile just
                        // left of the neighbour (neighbour Left 100, width 40 gives X 60), and Top
                        // aligns left edges. Bottom aligns right edges, and MostBottom puts the
                        // tile just to its right. Other values leave X as dragged.
                        var horizmagnetic = horiz.Item1;
                        switch (horizmagnetic)
                        {
                            case RectanglesCalculater.MagneticPosition.MostTop:
                                actualrect.X = othermagneticitem.InternalRect.Left - actualrect.Width;
                                dispx = othermagneticitem.ActualRect.Left - item.Width;
                                break;
                            case RectanglesCalculater.MagneticPosition.Top:
                                actualrect.X = othermagneticitem.InternalRect.Left;
                                dispx = othermagneticitem.ActualRect.Left;
                                break;
                            case RectanglesCalculater.MagneticPosition.Bottom:
                                actualrect.X = othermagneticitem.InternalRect.Right - actualrect.Width;
                                dispx = othermagneticitem.ActualRect.Right - item.Width;
                                break;
                            case RectanglesCalculater.MagneticPosition.MostBottom:
                                actualrect.X = othermagneticitem.InternalRect.Right;
                                dispx = othermagneticitem.ActualRect.Right;
                                break;
                            default:
                                break;
                        }

                        // vertical-direction magnetic-arrignment
                        var vertmagnetic = horiz.Item2;
                        // Same four cases on Y, using Top and Bottom edges and heights; the two
                        // axes are chosen independently, so a tile can snap on one, both or
                        // neither.
                        switch (vertmagnetic)
                        {
                            case RectanglesCalculater.MagneticPosition.MostTop:
                                actualrect.Y = othermagneticitem.InternalRect.Top - actualrect.Height;
                                dispy = othermagneticitem.ActualRect.Top - item.Height;
                                break;
                            case RectanglesCalculater.MagneticPosition.Top:
                                actualrect.Y = othermagneticitem.InternalRect.Top;
                                dispy = othermagneticitem.ActualRect.Top;
                                break;
                            case RectanglesCalculater.MagneticPosition.Bottom:
                                actualrect.Y = othermagneticitem.InternalRect.Bottom - actualrect.Height;
                                dispy = othermagneticitem.ActualRect.Bottom - item.Height;
                                break;
                            case RectanglesCalculater.MagneticPosition.MostBottom:
                                actualrect.Y = othermagneticitem.InternalRect.Bottom;
                                dispy = othermagneticitem.ActualRect.Bottom;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            // Data coordinates become whole numbers, with halves rounded away from zero: 2.5
            // becomes 3 and -2.5 becomes -3. The screen coordinates stay unrounded.
            dispx = Math.Round(dispx, MidpointRounding.AwayFromZero);
            dispy = Math.Round(dispy, MidpointRounding.AwayFromZero);

            return new Tuple<double, double, double, double>(actualrect.X, actualrect.Y, dispx, dispy);
        }

        /// <summary>
        /// Only a press whose original source is a Border with a DisplayItemViewType DataContext
        /// starts a drag, and only in Extend topology.
        /// </summary>
        private void mainItems_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            if (BoundTopology != Topology.Extend) return;
            if (!(e.OriginalSource is Border)) return;
            _draggedItem = e.OriginalSource as Border;
            if (_draggedItem == null) return;

            var dataitem = _draggedItem.DataContext as DisplayItemViewType;
            if (dataitem == null) return;

            var itemblock = _mainItems.ItemContainerGenerator.ContainerFromItem(dataitem) as FrameworkElement;
            if (itemblock == null) return;

            var grid = FindVisualChild<Grid>(itemblock);
            if (grid == null) return;

            _draggedTrans = grid.RenderTransform as TranslateTransform;
            if (_draggedTrans == null) return;
            // Captured before any movement so UpdateMagneticXY can apply deltas to it.
            _draggedStartPos = new Point(_draggedTrans.X, _draggedTrans.Y);

            //make magnetic field
            makeMagneticFiled(dataitem);

            _mousePosDown = e.GetPosition(_mainItems);
            // Visual feedback during the drag; EndDragItem clears it.
            _draggedItem.Opacity = 0.8;
            //postion view
            double x = 0.0; double y = 0.0;
            // The main display always shows 0,0; others show their rounded current position.
            if (!dataitem.IsMainDisplay)
            {
                x = Math.Round(dataitem.X, MidpointRounding.AwayFromZero);
                y = Math.Round(dataitem.Y, MidpointRounding.AwayFromZero);
            }
            this._positionText.Text = string.Format("{0},{1}", x, y);
            this._postionBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs for moves over both _mainItems and _mainGrid. The label updates only for non-main
        /// displays, so the main display keeps 0,0.
        /// </summary>
        private void mainItems_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_draggedItem == null) return;
            var dataitem = _draggedItem.DataContext as DisplayItemViewType;
            if (dataitem == null) return;

            _mousePosMove = e.GetPosition(_mainItems);
            var magenticpos = UpdateMagneticXY(dataitem);

            _draggedTrans.X = magenticpos.Item1;
            _draggedTrans.Y = magenticpos.Item2;

            if (!dataitem.IsMainDisplay)
            {
                this._positionText.Text = string.Format("{0},{1}", magenticpos.Item3, magenticpos.Item4);
            }
        }

        /// <summary>
        /// Recomputes with the release point before committing; a release with no drag only hides
        /// the label.
        /// </summary>
        private void mainItems_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _mousePosMove = e.GetPosition(_mainItems);
            finishDroop();
        }

        /// <summary>
        /// Leaving the items area commits the current snapped position, as a release would.
        /// </summary>
        private void mainItems_MouseLeave(object sender, MouseEventArgs e)
        {
            _mousePosMove = e.GetPosition(_mainItems);
            finishDroop();
        }

        /// <summary>
        /// Applies the final snapped data position to the item, then clears the drag state.
        /// </summary>
        private void finishDroop()
        {
            if (_draggedItem != null)
            {
                var dataitem = _draggedItem.DataContext as DisplayItemViewType;
                if (dataitem != null)
                {
                    var magenticpos = UpdateMagneticXY(dataitem);
                    // Setting Position is the only point where the drag changes the data item.
                    dataitem.Position = new Point((double)(magenticpos.Item3), (double)(magenticpos.Item4));
                }
            }
            this.EndDragItem();
        }


        /// <summary>
        /// Leaving the whole grid ends the drag without writing a position.
        /// </summary>
        private void mainGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.EndDragItem();
        }

        // identifying drag ended
        private void EndDragItem()
        {
            if (_draggedItem != null)
            {
                // ClearValue, rather than setting 1.0, restores whatever opacity the style or
                // template supplies.
                _draggedItem.ClearValue(UIElement.OpacityProperty);
            }
            
            _draggedItem = null;

            // Hides the coordinate label shown on mouse down.
            _postionBorder.Visibility = Visibility.Collapsed;
        }
    }
}
