/*
 * Computes screen-layout geometry: the bounding area of a stored configuration and of the
 * on-screen view items, a shift that puts a chosen display at the origin, and rectangle tests for
 * overlap, touching and intersection. ArrangeDisplayPostion is the entry point after a drag.
 * AttachToNearestDisplay, through GetNearestDisplay and getMagneticDirection, snaps the dragged
 * item flush against its closest neighbour. Any other item it now overlaps is pushed along the
 * snap axis, together with every item chained to it by GetAttachedDisplays, and detached items are
 * then snapped back onto the dragged item's connected group one at a time. Arranging methods move
 * DisplayItemViewType objects in place through X and Y and tell items apart by SourceID, while
 * GetMagneticCorner and GetMagneticPosition form a separate corner-box test that classifies a
 * target's placement beside a handle using the two lookup tables.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solvimex.Display.DataType;
using Solvimex.Display.Configuration.Model;
using System.Linq;
using Rect = System.Windows.Rect;

namespace Solvimex.Display.Configuration
{
    /// <summary>
    /// Has only static members; the two tables below are the only shared data, and they are only
    /// read.
    /// </summary>
    internal class RectanglesCalculater
    {
        /// <summary>
        /// Maps a (target corner, handle corner) pair whose snap boxes met to the target's
        /// horizontal placement: MostTop when the target lies right of the handle, MostBottom when
        /// it lies left, Top when their left edges line up and Bottom when their right edges line
        /// up. Its 12 keys are every ordered pair of two different corners, which is exactly what
        /// GetMagneticPosition looks up.
        /// </summary>
        private static Dictionary<KeyValuePair<MagneticDirection, MagneticDirection>, MagneticPosition> _magneticH =
            new Dictionary<KeyValuePair<MagneticDirection, MagneticDirection>, MagneticPosition>{
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.LeftDown),MagneticPosition.Top},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.LeftUpper),MagneticPosition.Top},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.RightUpper),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.RightDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.RightUpper),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.RightDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.LeftUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.LeftDown),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.LeftUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.LeftDown),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.RightDown),MagneticPosition.Bottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.RightUpper),MagneticPosition.Bottom},
            };

        /// <summary>
        /// Same 12 keys, giving the vertical placement: MostTop when the target lies below the
        /// handle (its top corner met the handle's bottom corner), MostBottom when it lies above,
        /// Top when top edges line up side by side and Bottom when bottom edges do. For example
        /// (LeftUpper, LeftDown) reads as horizontally Top and vertically MostTop.
        /// </summary>
        private static Dictionary<KeyValuePair<MagneticDirection, MagneticDirection>, MagneticPosition> _magneticV =
            new Dictionary<KeyValuePair<MagneticDirection, MagneticDirection>, MagneticPosition>{
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.RightUpper),MagneticPosition.Top},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.LeftUpper),MagneticPosition.Top},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.LeftDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftUpper,MagneticDirection.RightDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.LeftDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightUpper,MagneticDirection.RightDown),MagneticPosition.MostTop},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.LeftUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.RightUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.LeftUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.RightUpper),MagneticPosition.MostBottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.LeftDown,MagneticDirection.RightDown),MagneticPosition.Bottom},
                {new KeyValuePair<MagneticDirection,MagneticDirection>(MagneticDirection.RightDown,MagneticDirection.LeftDown),MagneticPosition.Bottom},
            };

        /// <summary>
        /// Says where the second rect goes relative to the first: the four sides mean an
        /// edge-to-edge snap and the four corners mean a diagonal snap that touches only at a
        /// corner; GetMagneticCorner and the tables use only the corners.
        /// </summary>
        public enum MagneticDirection
        {
            /// <summary>
            /// Reported by GetNearestDisplay when there is no other item to pick.
            /// </summary>
            None,
            Left,
            Right,
            Upper,
            Down,
            LeftUpper,
            LeftDown,
            RightUpper,
            RightDown,

        }

        /// <summary>
        /// Placement class used by the tables and getSurfaceMagneticPosition; None means the rects
        /// are not separated along that axis.
        /// </summary>
        public enum MagneticPosition
        {
            None,
            MostTop,
            Top,
            Bottom,
            MostBottom,
        }

        /// <summary>
        /// Axis along which ArrangeDisplayPostion pushes overlapped items; only Upper and Down
        /// snaps give Vertical.
        /// </summary>
        private enum PushDirection
        {
            Horizontal,
            Vertical,
        }

        /// <summary>
        /// get max rect from # Key DisplauItem.
        /// </summary>
        /// <param name="item"> display config data</param>
        /// <returns>return max position.</returns>
        public static Tuple<double, double, double, double> GetMaxRect(DisplayItem item)
        {
            // The extremes start at 0 rather than at the first display, so the origin always lies
            // inside the result: displays at X 1920 and 3840, each 1920 wide, give minx 0 and maxx
            // 5760. An empty item yields (0, 0, 0, 0).
            double minx = 0;
            double miny = 0;
            double maxx = 0;
            double maxy = 0;

            foreach (DisplayPathInfo displayitem in item)
            {
                if (minx > displayitem.SourceMode.Position.X)
                {
                    minx = displayitem.SourceMode.Position.X;
                }
                if (miny > displayitem.SourceMode.Position.Y)
                {
                    miny = displayitem.SourceMode.Position.Y;
                }
                if (maxx < displayitem.SourceMode.Position.X + displayitem.SourceMode.Width)
                {
                    maxx = displayitem.SourceMode.Position.X + displayitem.SourceMode.Width;
                }
                if (maxy < displayitem.SourceMode.Position.Y + displayitem.SourceMode.Height)
                {
                    maxy = displayitem.SourceMode.Position.Y + displayitem.SourceMode.Height;
                }
            }

            // The tuple holds two corners, (left, top, right, bottom), not a size.
            return new Tuple<double, double, double, double>(minx, miny, maxx, maxy);
        }

        /// <summary>
        /// get max rect from #Key all DisplauItem.
        /// </summary>
        /// <param name="item">display config data</param>
        /// <returns>return max position.</returns>
        public static Rect GetMaxRectForArrange(ObservableCollection<DisplayItemViewType> item)
        {
            // An empty collection gives a zero-size Rect at the origin, with no margin added.
            if (item.Count <= 0)
            {
                return new Rect(0, 0, 0, 0);
            }

            // As in GetMaxRect, the bounds start at 0, so the result always covers the origin.
            double minx = 0;
            double miny = 0;
            double maxx = 0;
            double maxy = 0;
            // Largest single width and height, used only for the margin below.
            double maxw = 0;
            double maxh = 0;

            foreach (var displayitem in item)
            {
                if (minx > displayitem.X)
                {
                    minx = displayitem.X;
                }
                if (miny > displayitem.Y)
                {
                    miny = displayitem.Y;
                }
                if (maxx < displayitem.X + displayitem.Width)
                {
                    maxx = displayitem.X + displayitem.Width;
                }
                if (maxy < displayitem.Y + displayitem.Height)
                {
                    maxy = displayitem.Y + displayitem.Height;
                }
                if (maxw < displayitem.Width)
                {
                    maxw = displayitem.Width;
                }
                if (maxh < displayitem.Height)
                {
                    maxh = displayitem.Height;
                }
            }

            // Adds a margin of one eighth of the largest screen on each side: two 1920x1080
            // screens at (0,0) and (1920,0) give bounds 0..3840 by 0..1080, margins 240 and 135,
            // and Rect(-240, -135, 4320, 1350).
            maxw /= 8;
            maxh /= 8;
            minx -= maxw;
            miny -= maxh;
            maxx += maxw;
            maxy += maxh;

            return new Rect(minx, miny, maxx - minx, maxy - miny);
        }

        /// <summary>
        /// get main display from #KEY display config data.
        /// </summary>
        /// <param name="item">display config data</param>
        /// <returns>source id</returns>
        public static uint GetMainDisplay(DisplayItem item)
        {
            // Returns the SourceID of the first path positioned at exactly (0, 0); when no path is
            // there the result is InvalidSourceID.
            foreach (DisplayPathInfo displayItem in item)
            {
                if (displayItem.SourceMode.Position.X == 0)
                {
                    if (displayItem.SourceMode.Position.Y == 0)
                    {
                        return displayItem.SourceID;
                    }
                }
            }

            return DisplayPathInfo.InvalidSourceID;
        }

        /// <summary>
        ///     adjust display item ant to make main display be zero position.
        /// </summary>
        /// <param name="sourceid">main display id</param>
        /// <param name="item">display config data</param>
        public static void SetMainDisplay(uint sourceid, DisplayItem item)
        {
            // Only an extended topology is shifted; for any other topology positions are left as
            // they are.
            if (item.TopologyId != Topology.Extend)
            {
                return;
            }
            // If sourceid is not found, the offset stays (0, 0) and the loop below leaves every
            // position unchanged.
            int x = 0;
            int y = 0;

            // The offset comes from the first path with the given SourceID.
            foreach (DisplayPathInfo displayItem in item)
            {
                if (displayItem.SourceID == sourceid)
                {
                    x = displayItem.SourceMode.Position.X;
                    y = displayItem.SourceMode.Position.Y;
                    break;
                }
            }

            // Every path is shifted by the same offset, so the relative layout is kept: the main
            // display at (1920, 0) and another at (0, 0) become (0, 0) and (-1920, 0). Position is
            // assigned a new PointL each time rather than having its fields edited.
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i].SourceID == sourceid)
                {
                    item[i].SourceMode.Position = new PointL(0, 0);
                }
                else
                {
                    int tmpPosX = item[i].SourceMode.Position.X;
                    int tmpPosY = item[i].SourceMode.Position.Y;
                    item[i].SourceMode.Position = new PointL(tmpPosX - x, tmpPosY - y);
                }
            }
        }

        /// <summary>
        /// Hit test two #Key rect
        /// </summary>
        /// <param name="item1">rect1</param>
        /// <param name="item2">rect2</param>
        /// <returns>true:hit</returns>
        public static bool IsHit(Rect item1, Rect item2)
        {
            // Strict comparisons, so rects that only share an edge or a corner do not hit:
            // Rect(0,0,100,100) and Rect(100,0,100,100) fail on 100 < 100.
            if ((item1.X < (item2.X + item2.Width)) &&
                (item2.X < (item1.X + item1.Width)) &&
                (item1.Y < (item2.Y + item2.Height)) &&
                (item2.Y < (item1.Y + item1.Height)))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        ///  Hit or attached test two #Key rect
        /// </summary>
        /// <param name="item1">rect1</param>
        /// <param name="item2">rect2</param>
        /// <returns>true:hit</returns>
        public static bool IsHitOrAttached(Rect item1, Rect item2)
        {
            // Inclusive comparisons, so shared edges and corners count: the two rects in the
            // example above pass here. GetAttachedDisplays relies on this to treat flush-snapped
            // items, even corner-to-corner ones, as chained.
            if ((item1.X <= (item2.X + item2.Width)) &&
                (item2.X <= (item1.X + item1.Width)) &&
                (item1.Y <= (item2.Y + item2.Height)) &&
                (item2.Y <= (item1.Y + item1.Height)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Is Overlop Horizontal
        /// </summary>
        /// <param name="item1">rect1</param>
        /// <param name="item2">rect2</param>
        /// <returns>true:has line of overlop</returns>
        public static bool IsOverlapHorizontal(Rect item1, Rect item2)
        {
            // True when the X ranges overlap by a positive length, whichever rect starts further
            // left; ranges that only meet at one X give false. getMagneticDirection reads true as
            // the rects being stacked one above the other.
            if ((item1.Left <= item2.Left && item1.Right - item2.Left > 0)
                || (item2.Left < item1.Left && item2.Right - item1.Left > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Is Overlop Vertical
        /// </summary>
        /// <param name="item1">rect1</param>
        /// <param name="item2">rect2</param>
        /// <returns>true:has line of overlop</returns>
        public static bool IsOverlapVertical(Rect item1, Rect item2)
        {
            // Same test on the Y ranges; getMagneticDirection reads true as the rects sitting side
            // by side.
            if ((item1.Top <= item2.Top && item1.Bottom - item2.Top > 0)
                || (item2.Top < item1.Top && item2.Bottom - item1.Top > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// get intersect #Key area
        /// </summary>
        /// <param name="item1">rect1</param>
        /// <param name="item2">rect2</param>
        /// <returns>rect area of the two intersect</returns>
        public static Rect GetInterSect(Rect item1, Rect item2)
        {
            // The intersection runs from the larger left and top to the smaller right and bottom.
            // When the rects are apart or only touch, width or height is not positive and a zero
            // Rect at the origin comes back, so getMagneticDirection sees Width and Height both 0
            // for separated rects.
            double itemleft = Math.Max(item1.Left, item2.Left);
            double itemtop = Math.Max(item1.Top, item2.Top);
            double itemright = Math.Min(item1.Right, item2.Right);
            double itembottom = Math.Min(item1.Bottom, item2.Bottom);

            double itemwidth = itemright - itemleft;
            double itemheight = itembottom - itemtop;
            if ((itemwidth > 0) && (itemheight > 0))
            {
                return new Rect(itemleft, itemtop, itemwidth, itemheight);
            }
            else
            {
                return new Rect(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// get magnetic corner position.
        /// </summary>
        /// <param name="rect">target rect</param>
        /// <param name="magneticsizeX">magnetic width</param>
        /// <param name="magneticsizeY">magnetic height</param>
        /// <returns>every corner position</returns>
        public static Dictionary<MagneticDirection, Rect> GetMagneticCorner(Rect rect, double magneticsizeX, double magneticsizeY)
        {
            // Each corner gets a box centred on it, 2*magneticsizeX wide and 2*magneticsizeY tall.
            // Boxes of two rects hit when their corners are less than twice the magnetic size
            // apart on both axes; with size 10, corners 15 apart on X and 5 on Y hit.
            Dictionary<MagneticDirection, Rect> rectcorner = new Dictionary<MagneticDirection, Rect>();

            rectcorner.Add(MagneticDirection.LeftUpper, new Rect(rect.Left - magneticsizeX, rect.Top - magneticsizeY, magneticsizeX * 2, magneticsizeY * 2));
            rectcorner.Add(MagneticDirection.LeftDown, new Rect(rect.Left - magneticsizeX, rect.Bottom - magneticsizeY, magneticsizeX * 2, magneticsizeY * 2));
            rectcorner.Add(MagneticDirection.RightUpper, new Rect(rect.Right - magneticsizeX, rect.Top - magneticsizeY, magneticsizeX * 2, magneticsizeY * 2));
            rectcorner.Add(MagneticDirection.RightDown, new Rect(rect.Right - magneticsizeX, rect.Bottom - magneticsizeY, magneticsizeX * 2, magneticsizeY * 2));

            return rectcorner;
        }

        /// <summary>
        /// get magnetic position
        /// </summary>
        /// <param name="target">target rect</param>
        /// <param name="handle">handle rect</param>
        /// <param name="targetcorners">target rect corner positons</param>
        /// <param name="handlecorners">handle rect corner positons</param>
        /// <returns>target rect magnertic position to handle rect(H/V)</returns>
        public static Tuple<MagneticPosition, MagneticPosition> GetMagneticPosition(Rect target, Rect handle, Dictionary<MagneticDirection, Rect> targetcorners, Dictionary<MagneticDirection, Rect> handlecorners)
        {
            // Order of both loops; the first matching pair in this order wins, so the target's
            // LeftUpper box is tried against every handle corner before any other target corner.
            MagneticDirection[] corners = new MagneticDirection[4]{
                MagneticDirection.LeftUpper,
                MagneticDirection.LeftDown,
                MagneticDirection.RightDown,
                MagneticDirection.RightUpper,
            };

            MagneticPosition H = MagneticPosition.None;
            MagneticPosition V = MagneticPosition.None;
            foreach (var i in corners)
            {
                foreach (var j in corners)
                {
                    // Equal corner names are skipped, and every other ordered pair exists in both
                    // tables, so the lookups below find their key. Both dictionaries must hold all
                    // four corner keys, as GetMagneticCorner produces.
                    if (i != j)
                    {
                        if (IsHit(targetcorners[i], handlecorners[j]))
                        {
                            H = _magneticH[new KeyValuePair<MagneticDirection, MagneticDirection>(i, j)];
                            V = _magneticV[new KeyValuePair<MagneticDirection, MagneticDirection>(i, j)];
                            return new Tuple<MagneticPosition, MagneticPosition>(H, V);
                        }
                    }
                }
            }

            // No pair of corners is close, so the placement is judged from the edges alone.
            return getSurfaceMagneticPosition(target, handle);
        }

        /// <summary>
        /// get surface magnet magnetic position
        /// </summary>
        /// <param name="target">target rect</param>
        /// <param name="handle">handle rect</param>
        private static Tuple<MagneticPosition, MagneticPosition> getSurfaceMagneticPosition(Rect target, Rect handle)
        {
            MagneticPosition H = MagneticPosition.None;
            MagneticPosition V = MagneticPosition.None;

            // Strict comparisons: a target touching or overlapping the handle on an axis gets None
            // for it. Left of the handle gives MostBottom and right gives MostTop; with Y growing
            // downward, below gives V MostTop and above gives MostBottom, the same meanings as in
            // the tables.
            if (target.Right < handle.Left)
            {
                H = MagneticPosition.MostBottom;
            }
            else if (target.Left > handle.Right)
            {
                H = MagneticPosition.MostTop;
            }

            if (target.Top > handle.Bottom)
            {
                V = MagneticPosition.MostTop;
            }
            else if (target.Bottom < handle.Top)
            {
                V = MagneticPosition.MostBottom;
            }

            return new Tuple<MagneticPosition, MagneticPosition>(H, V);
        }

        /// <summary>
        /// get magnet direction with the position of other rect
        /// </summary>
        /// <param name="target">target rect</param>
        /// <param name="magnetic">other rect</param>
        /// <returns>magneting direction,LeftUpper, LeftDown, RightUpper ,RightDown, None</returns>
        private static MagneticDirection getMagneticDirection(Rect target, Rect magnetic)
        {
            // The centres pick the quadrant, and the result says where the second rect lies
            // relative to the first: a first centre at or right of the second's yields Left, Upper
            // or LeftUpper as the Y test decides. Equal centre coordinates count as the second
            // rect being left of or above the first.
            Point targetCenter = new Point(target.X + target.Width / 2, target.Y + target.Height / 2);
            Point magneticCenter = new Point(magnetic.X + magnetic.Width / 2, magnetic.Y + magnetic.Height / 2);

            // For separated or touching rects this is the zero Rect, so Width equals Height and
            // the choice falls through to the range-overlap flags.
            Rect inter = GetInterSect(target, magnetic);

            // o means the X ranges overlap, v that the Y ranges overlap.
            bool o = IsOverlapHorizontal(target, magnetic);
            bool v = IsOverlapVertical(target, magnetic);

            // x大 -->第二、三象限
            if (targetCenter.X >= magneticCenter.X)
            {
                // x大 y大-->第二象限
                if (targetCenter.Y >= magneticCenter.Y)
                {
                    // An overlap wider than tall resolves vertically and one taller than wide
                    // resolves horizontally. Overlapping rects set both flags, so a square overlap
                    // resolves vertically; separated rects sharing no range on either axis get the
                    // diagonal.
                    if (inter.Width > inter.Height)
                        return MagneticDirection.Upper;
                    else if (inter.Width < inter.Height)
                        return MagneticDirection.Left;
                    else if (o)
                        return MagneticDirection.Upper;
                    else if (v)
                        return MagneticDirection.Left;
                    else
                        return MagneticDirection.LeftUpper;
                }
                // x大 y小-->第三象限
                else
                {
                    // Same rule with the second rect below the first.
                    if (inter.Width > inter.Height)
                        return MagneticDirection.Down;
                    else if (inter.Width < inter.Height)
                        return MagneticDirection.Left;
                    else if (o)
                        return MagneticDirection.Down;
                    else if (v)
                        return MagneticDirection.Left;
                    else
                        return MagneticDirection.LeftDown;

                }

            }
            // x小 -->第一、四象限
            else
            {
                // x小 y大-->第一象限
                if (targetCenter.Y >= magneticCenter.Y)
                {
                    // Same rule with the second rect right of and above the first.
                    if (inter.Width > inter.Height)
                        return MagneticDirection.Upper;
                    else if (inter.Width < inter.Height)
                        return MagneticDirection.Right;
                    else if (o)
                        return MagneticDirection.Upper;
                    else if (v)
                        return MagneticDirection.Right;
                    else
                        return MagneticDirection.RightUpper;
                }
                // x小 y小-->第四象限
                else
                {
                    // Example: first (0,0,1920,1080), second (1800,900,1920,1080): the
                    // intersection is 120 wide and 180 tall, the second centre lies right and
                    // below, so this branch returns Right.
                    if (inter.Width > inter.Height)
                        return MagneticDirection.Down;
                    else if (inter.Width < inter.Height)
                        return MagneticDirection.Right;
                    else if (o)
                        return MagneticDirection.Down;
                    else if (v)
                        return MagneticDirection.Right;
                    else
                        return MagneticDirection.RightDown;
                }
            }
        }

        /// <summary>
        /// get nearest display item
        /// </summary>
        /// <param name="item">target item</param>
        /// <param name="items">other items</param>
        /// <returns>nearest display item and it's direction</returns>
        private static Tuple<DisplayItemViewType, MagneticDirection> GetNearestDisplay(DisplayItemViewType item, List<DisplayItemViewType> items)
        {
            // Starts with no candidate and the largest distance, so when items holds no other
            // SourceID the result is (null, None).
            DisplayItemViewType nearestitem = null;
            double distance = double.MaxValue;
            MagneticDirection direction = MagneticDirection.None;

            Rect targetitem = item.Bounds;

            foreach (var magneticitem in items)
            {
                // Entries with the dragged item's SourceID, including the item itself, are
                // skipped.
                if (item.SourceID != magneticitem.SourceID)
                {
                    Rect magneticitemrect = magneticitem.Bounds;
                    double tmpdistance = double.MaxValue;

                    // The neighbour is passed first, so the direction tells where the dragged item
                    // should go beside that neighbour.
                    MagneticDirection tmpdirection = getMagneticDirection(magneticitemrect, targetitem);
                    switch (tmpdirection)
                    {
                        case MagneticDirection.Upper:
                            // A side direction measures the gap between the facing edges: a
                            // dragged bottom at 1000 and a neighbour top at 1080 give 80.
                            tmpdistance = Math.Abs(magneticitemrect.Top - targetitem.Bottom);
                            break;
                        case MagneticDirection.Left:
                            tmpdistance = Math.Abs(magneticitemrect.Left - targetitem.Right);
                            break;
                        case MagneticDirection.Right:
                            tmpdistance = Math.Abs(magneticitemrect.Right - targetitem.Left);
                            break;
                        case MagneticDirection.Down:
                            tmpdistance = Math.Abs(magneticitemrect.Bottom - targetitem.Top);
                            break;
                        case MagneticDirection.LeftUpper:
                            // A diagonal measures the straight-line distance between the facing
                            // corners: gaps of 30 and 40 give 50.
                            tmpdistance = Math.Sqrt(Math.Pow(magneticitemrect.Left - targetitem.Right, 2) + Math.Pow(magneticitemrect.Top - targetitem.Bottom, 2));
                            break;
                        case MagneticDirection.LeftDown:
                            tmpdistance = Math.Sqrt(Math.Pow(magneticitemrect.Left - targetitem.Right, 2) + Math.Pow(targetitem.Top - magneticitemrect.Bottom, 2));
                            break;
                        case MagneticDirection.RightUpper:
                            tmpdistance = Math.Sqrt(Math.Pow(targetitem.Left - magneticitemrect.Right, 2) + Math.Pow(magneticitemrect.Top - targetitem.Bottom, 2));
                            break;
                        case MagneticDirection.RightDown:
                            tmpdistance = Math.Sqrt(Math.Pow(targetitem.Left - magneticitemrect.Right, 2) + Math.Pow(targetitem.Top - magneticitemrect.Bottom, 2));
                            break;
                    }

                    // An overlapping neighbour gets -1, so it beats every separated one; because
                    // the comparison below is strict, the first in list order wins among equal
                    // distances, including several overlapping neighbours.
                    if (IsHit(magneticitemrect, targetitem))
                    {
                        tmpdistance = -1;
                    }

                    if (tmpdistance < distance)
                    {
                        distance = tmpdistance;
                        direction = tmpdirection;
                        nearestitem = magneticitem;
                    }
                }
            }

            return new Tuple<DisplayItemViewType, MagneticDirection>(nearestitem, direction);
        }

        /// <summary>
        /// adjust and attach target item to nearest position
        /// </summary>
        /// <param name="item">target item</param>
        /// <param name="items">other items</param>
        /// <returns>nearest display item and item's move direction</returns>
        private static Tuple<DisplayItemViewType, PushDirection> AttachToNearestDisplay(DisplayItemViewType item, List<DisplayItemViewType> items)
        {
            // The dragged item is moved in place so it sits flush against the neighbour's matching
            // edge or corner; side snaps keep the other coordinate unchanged.
            Tuple<DisplayItemViewType, MagneticDirection> result = GetNearestDisplay(item, items);
            DisplayItemViewType magneticitem = result.Item1;
            MagneticDirection direction = result.Item2;
            // Only Upper and Down switch to Vertical; side and diagonal snaps report Horizontal.
            PushDirection pushDirection = PushDirection.Horizontal;
            if (magneticitem != null)
            {
                switch (direction)
                {
                    case MagneticDirection.Upper:
                        // Bottom edge on the neighbour's top: a neighbour at Y 0 and an item 1080
                        // tall put the item at Y -1080.
                        item.Y = magneticitem.Y - item.Height;
                        pushDirection = PushDirection.Vertical;
                        break;
                    case MagneticDirection.Left:
                        // Right edge on the neighbour's left edge.
                        item.X = magneticitem.X - item.Width;
                        break;
                    case MagneticDirection.Right:
                        // Left edge on the neighbour's right edge.
                        item.X = magneticitem.X + magneticitem.Width;
                        break;
                    case MagneticDirection.Down:
                        item.Y = magneticitem.Y + magneticitem.Height;
                        pushDirection = PushDirection.Vertical;
                        break;
                    // Diagonal snaps meet only at one corner, which IsHitOrAttached still counts
                    // as attached.
                    case MagneticDirection.LeftUpper:
                        item.X = magneticitem.X - item.Width;
                        item.Y = magneticitem.Y - item.Height;
                        break;
                    case MagneticDirection.LeftDown:
                        item.X = magneticitem.X - item.Width;
                        item.Y = magneticitem.Y + magneticitem.Height;
                        break;
                    case MagneticDirection.RightUpper:
                        item.X = magneticitem.X + magneticitem.Width;
                        item.Y = magneticitem.Y - item.Height;
                        break;
                    case MagneticDirection.RightDown:
                        item.X = magneticitem.X + magneticitem.Width;
                        item.Y = magneticitem.Y + magneticitem.Height;
                        break;
                    // A null result makes ArrangeDisplayPostion return without changing anything
                    // else.
                    default:
                        return null;
                }
            }

            // With no neighbour the item stays where it was and Item1 is null.
            return new Tuple<DisplayItemViewType, PushDirection>(magneticitem, pushDirection);
        }

        /// <summary>
        /// get all items that linked with the target item
        /// </summary>
        /// <param name="item">target item</param>
        /// <param name="items">other items</param>
        /// <returns>list of items</returns>
        private static Dictionary<uint, DisplayItemViewType> GetAttachedDisplays(DisplayItemViewType item, List<DisplayItemViewType> items)
        {
            // Collects the connected group: first every item touching or overlapping the given
            // one, then, by recursion, everything touching those, with the items already found
            // removed from the candidates. Each recursive call gets a shorter list, so the
            // recursion ends. Keys are SourceIDs, so an item reached along several chains is
            // stored once.
            Rect targetitem = item.Bounds;
            Dictionary<uint, DisplayItemViewType> attachitem = new Dictionary<uint, DisplayItemViewType>();
            foreach (var magneticitem in items)
            {
                if ((item.SourceID != magneticitem.SourceID) && IsHitOrAttached(targetitem, magneticitem.Bounds))
                {
                    attachitem.Add(magneticitem.SourceID, magneticitem);
                }
            }

            // A copy, so the removals do not change the caller's list.
            List<DisplayItemViewType> leftitems = new List<DisplayItemViewType>(items);

            foreach (var i in attachitem)
            {
                leftitems.Remove(i.Value);
            }

            // The keys are copied to an array because the loop writes into attachitem, and
            // changing a Dictionary while enumerating it throws.
            uint[] itemkeys = attachitem.Keys.ToArray();
            foreach (var i in itemkeys)
            {
                foreach (var j in GetAttachedDisplays(attachitem[i], leftitems))
                {
                    attachitem[j.Key] = j.Value;
                }
            }

            // The starting item is always in the result, so the count is at least 1 even with
            // nothing attached.
            attachitem[item.SourceID] = item;

            return attachitem;
        }

        /// <summary>
        /// re have target item and other items
        /// </summary>
        /// <param name="item">target item</param>
        /// <param name="items">other items</param>
        public static void ArrangeDisplayPostion(DisplayItemViewType item, List<DisplayItemViewType> items)
        {
            // First step: snap the dragged item onto its nearest neighbour, which already moves
            // the item.
            Tuple<DisplayItemViewType, PushDirection> attachresult = AttachToNearestDisplay(item, items);
            if (attachresult == null || attachresult.Item1 == null)
            {
                return;
            }
            // Bounds are read after the snap: targetRect is the dragged item's new place and tmp
            // the neighbour's, which decides the push side.
            Rect targetRect = item.Bounds;
            Rect tmp = attachresult.Item1.Bounds;
            bool hit = false;
            // Push candidates are every item except the dragged one and the neighbour it was
            // snapped to.
            List<DisplayItemViewType> hititems = new List<DisplayItemViewType>();
            foreach (var i in items)
            {
                if ((item.SourceID != i.SourceID) && (attachresult.Item1.SourceID != i.SourceID))
                {
                    hititems.Add(i);
                }
            }
            // Each pass pushes every candidate that strictly overlaps the dragged item's new
            // place. hit is reassigned per candidate, so another pass runs only when the last
            // candidate examined overlapped; with no candidates there is a single pass.
            do
            {
                foreach (var magneticitem in hititems)
                {
                    if ((item.SourceID != magneticitem.SourceID) && (attachresult.Item1.SourceID != magneticitem.SourceID))
                    {
                        hit = IsHit(targetRect, magneticitem.Bounds);
                        double move;

                        if (hit)
                        {
                            move = 0;
                            switch (attachresult.Item2)
                            {
                                case PushDirection.Horizontal:
                                    // Neighbour on the left: push right so the candidate's left
                                    // edge meets the dragged item's right edge. With the neighbour
                                    // at (0,0,1920,1080) and the dragged item now at
                                    // (1920,0,1920,1080), a candidate at X 2500 gets move 3840 -
                                    // 2500 = 1340 and lands at 3840. Otherwise the candidate is
                                    // pushed left until its right edge meets the dragged item's
                                    // left edge.
                                    if (tmp.Right <= targetRect.Left)
                                    {
                                        move = targetRect.Right - magneticitem.X;
                                    }
                                    else
                                    {
                                        move = targetRect.Left - (magneticitem.X + magneticitem.Width);
                                    }
                                    break;

                                case PushDirection.Vertical:
                                    // Same rule on Y: a neighbour above pushes the candidate down,
                                    // otherwise it goes up.
                                    if (tmp.Bottom <= targetRect.Top)
                                    {
                                        move = targetRect.Bottom - magneticitem.Y;
                                    }
                                    else
                                    {
                                        move = targetRect.Top - (magneticitem.Y + magneticitem.Height);
                                    }
                                    break;
                            }

                            // The candidate's whole connected group among the candidates moves by
                            // the same amount, so screens chained to it stay joined; the dragged
                            // item and its neighbour are not candidates and do not move here.
                            Dictionary<uint, DisplayItemViewType> attachitem = GetAttachedDisplays(magneticitem, hititems);
                            foreach (var i in attachitem)
                            {
                                if (attachresult.Item2 == PushDirection.Horizontal)
                                {
                                    i.Value.X += move;
                                }
                                else
                                {
                                    i.Value.Y += move;
                                }
                            }
                        }
                    }
                }
            } while (hit);

            // Every item keyed by SourceID; its size is the count the connected group must reach.
            Dictionary<uint, DisplayItemViewType> result = new Dictionary<uint, DisplayItemViewType>();
            foreach (var i in items)
            {
                result[i.SourceID] = i;
            }

            // Last step: repeat until every item is joined to the dragged item's group. Each round
            // takes the items outside that group, picks the one nearest the dragged item and snaps
            // it flush onto its nearest group member, which leaves it attached for the next round.
            while (true)
            {
                Dictionary<uint, DisplayItemViewType> attachitem = GetAttachedDisplays(item, items);
                // Everything is reachable from the dragged item, so the layout is connected.
                if (attachitem.Count == result.Count)
                {
                    break;
                }

                List<DisplayItemViewType> leftitems = new List<DisplayItemViewType>();
                foreach (var i in result)
                {
                    if (!(attachitem.ContainsKey(i.Key)))
                    {
                        leftitems.Add(i.Value);
                    }
                }
                Tuple<DisplayItemViewType, MagneticDirection> nearest = GetNearestDisplay(item, leftitems);

                // No detached item is left to pick.
                if (nearest.Item1 == null)
                {
                    break;
                }

                // Only the chosen item moves; items that were attached to it stay put and are
                // handled in later rounds if they are now detached, and no overlap push is done
                // here.
                AttachToNearestDisplay(nearest.Item1, new List<DisplayItemViewType>(attachitem.Values));
            }
        }
    }
}
