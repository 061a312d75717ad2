/*
 * Drives a three-by-three grid of resizable areas on one monitor, where columns and rows are shown
 * or hidden rather than created. The constructor picks the target screen, wires the designer's
 * panels, splitters and areas into index arrays addressed as [column][row], and closes every cell
 * but the center one. On the first paint, UpdateFromProfile replays the profile's splits through
 * NotifySplit and scales its sizes from profile resolution to the screen's working area.
 * UpdateToProfile later measures the splitter midpoints and scales them back. Split, close and
 * focus requests from the area controls go through NotifySplit, NotifyCloseSplit and
 * NotifyFocusSplit, and each change ends in UpdateCutterLine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solvimex.Display.SplitScreen.DataType;
using Solvimex.Display.DataType;
using Solvimex.Display.Tools;
using Solvimex.Utility.Misc;
using Solvimex.Display.SplitScreen.Properties;

namespace Solvimex.Display.SplitScreen.Forms
{
    public partial class FormSplitScreen : Form
    {
        /// <summary>
        /// Row index, used as the second subscript of every [column][row] array; Center (value 1)
        /// also serves as a row count of one in UpdateFromProfile.
        /// </summary>
        private enum Vertical { Top, Center, Bottom, };
        /// <summary>
        /// Column index, the first subscript of every grid array; the Center column is the one that
        /// is never hidden.
        /// </summary>
        private enum Horizontal { Left, Center, Right, };
        /// <summary>
        /// Length of every index array and the limit for both columns and rows; profile entries
        /// beyond three are ignored.
        /// </summary>
        private const int MaxSplitCount = 3;

        /// <summary>
        /// Given to each splitter as both MinSize and MinExtra, so a drag cannot make the resized
        /// panel or the space left beside it smaller than 128 pixels.
        /// </summary>
        public static readonly int MinimumSplitSize = 128;

        /// <summary>
        /// The click handlers only invoke this delegate; nothing else in this class acts on OK or
        /// Cancel.
        /// </summary>
        public delegate void NotifyCloseFunc(DialogResult result);
        public NotifyCloseFunc NotifyClose;

        /// <summary>
        /// Receives the checkbox state on every change, including changes made through
        /// checkBox1_Check.
        /// </summary>
        public delegate void NotifyCheckedFunc(bool bChecked);
        public NotifyCheckedFunc NotifyChecked;

        /// <summary>
        /// All nine areas always exist, addressed as [column][row]; a layout is only a pattern of
        /// which of them are visible.
        /// </summary>
        private SplitPanelControl[][] areas;
        /// <summary>
        /// Column panels; their widths are what column splits and profile loading set.
        /// </summary>
        private CustomPanelClass[] panelsH;
        /// <summary>
        /// Top and bottom row panels per column; the Center entries are null, so height setters
        /// ignore the center row.
        /// </summary>
        private CustomPanelClass[][] panelsV;
        /// <summary>
        /// Top and bottom row splitters per column, with null at the Center row.
        /// </summary>
        private Splitter[][] splitterV;
        /// <summary>
        /// Column splitters: Left lies between the left and center columns, Right between the
        /// center and right columns, and Center is null.
        /// </summary>
        private Splitter[] splitterH;
        private bool m_isShowButton;
        public Form2ndScreen m_filterScreen;

        /// <summary>
        /// Read on the first paint and replaced by UpdateToProfile; HSize holds column widths and
        /// VSize the row heights of each column, both in profile-resolution pixels.
        /// </summary>
        public DataType.ProfileItemType.MonitorType monInfo;
        /// <summary>
        /// Monitor whose working area is the scale for every profile size.
        /// </summary>
        private Screen screen;

        /// <summary>
        /// Wires the grid and reduces it to the single center area; the profile itself is applied
        /// later, on the first Paint.
        /// </summary>
        public FormSplitScreen(DataType.ProfileItemType.MonitorType moninfo, int scrn, bool isShowButton)
        {
            m_isShowButton = isShowButton;
            InitializeComponent();

            this.SuspendLayout();

            buttonOK.Text = Resources.IDS_OK;
            buttonCancel.Text = Resources.IDS_CANCEL;
            checkBox1.Text = Resources.IDS_ENABLE2ND;

            // A screen index past the known screens falls back to the primary screen.
            if (scrn < Screen.AllScreens.Length)
            {
                screen = Screen.PrimaryScreen;
                // Only the origin of the requested display is used. A display at (0,0) maps to the
                // Screen whose bounds start at (0,0), and any other display maps to the Screen
                // whose bounds start at the display's source position.
                var disps = DisplayTools.GetCurrentDisplays();
                var disp = disps[scrn];

                if ((disp.SourceMode.Position.X == 0) && (disp.SourceMode.Position.Y == 0))
                {
                    for (int i = 0; i < Screen.AllScreens.Length; i++)
                    {
                        var scr = Screen.AllScreens[i];

                        if ((scr.Bounds.X == 0) && (scr.Bounds.Y == 0))
                        {
                            screen = scr;
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < Screen.AllScreens.Length; i++)
                    {
                        var scr = Screen.AllScreens[i];

                        if ((scr.Bounds.X == disp.SourceMode.Position.X) && (scr.Bounds.Y == disp.SourceMode.Position.Y))
                        {
                            screen = scr;
                            break;
                        }
                    }
                }
            }
            else
            {
                screen = Screen.PrimaryScreen;
            }

            monInfo = moninfo;
            NotifyClose = null;
            NotifyChecked = null;

            // Null entries mark grid lines that have no splitter, and every loop below checks for
            // null before using an entry.
            splitterH = new Splitter[MaxSplitCount];
            splitterH[(int)Horizontal.Left] = splitterH1;
            splitterH[(int)Horizontal.Center] = null;
            splitterH[(int)Horizontal.Right] = splitterH3;

            splitterV = new Splitter[MaxSplitCount][];
            splitterV[(int)Horizontal.Left] = new Splitter[MaxSplitCount];
            splitterV[(int)Horizontal.Left][(int)Vertical.Top] = splitterH1V1;
            splitterV[(int)Horizontal.Left][(int)Vertical.Center] = null;
            splitterV[(int)Horizontal.Left][(int)Vertical.Bottom] = splitterH1V3;
            splitterV[(int)Horizontal.Center] = new Splitter[MaxSplitCount];
            splitterV[(int)Horizontal.Center][(int)Vertical.Top] = splitterH2V1;
            splitterV[(int)Horizontal.Center][(int)Vertical.Center] = null;
            splitterV[(int)Horizontal.Center][(int)Vertical.Bottom] = splitterH2V3;
            splitterV[(int)Horizontal.Right] = new Splitter[MaxSplitCount];
            splitterV[(int)Horizontal.Right][(int)Vertical.Top] = splitterH3V1;
            splitterV[(int)Horizontal.Right][(int)Vertical.Center] = null;
            splitterV[(int)Horizontal.Right][(int)Vertical.Bottom] = splitterH3V3;

            // MinSize guards the panel a splitter resizes and MinExtra the space that remains;
            // both are set to MinimumSplitSize.
            for (int h = 0; h < MaxSplitCount; h++)
            {
                if (splitterH[h] != null)
                {
                    splitterH[h].MinSize = MinimumSplitSize;
                    splitterH[h].MinExtra = MinimumSplitSize;
                }

                for (int v = 0; v < MaxSplitCount; v++)
                {
                    if (splitterV[h][v] != null)
                    {
                        splitterV[h][v].MinSize = MinimumSplitSize;
                        splitterV[h][v].MinExtra = MinimumSplitSize;
                    }
                }
            }

            areas = new SplitPanelControl[MaxSplitCount][];
            areas[(int)Horizontal.Left] = new SplitPanelControl[MaxSplitCount];
            areas[(int)Horizontal.Left][(int)Vertical.Top] = splitPanelControlH1V1;
            areas[(int)Horizontal.Left][(int)Vertical.Center] = splitPanelControlH1V2;
            areas[(int)Horizontal.Left][(int)Vertical.Bottom] = splitPanelControlH1V3;
            areas[(int)Horizontal.Center] = new SplitPanelControl[MaxSplitCount];
            areas[(int)Horizontal.Center][(int)Vertical.Top] = splitPanelControlH2V1;
            areas[(int)Horizontal.Center][(int)Vertical.Center] = splitPanelControlH2V2;
            areas[(int)Horizontal.Center][(int)Vertical.Bottom] = splitPanelControlH2V3;
            areas[(int)Horizontal.Right] = new SplitPanelControl[MaxSplitCount];
            areas[(int)Horizontal.Right][(int)Vertical.Top] = splitPanelControlH3V1;
            areas[(int)Horizontal.Right][(int)Vertical.Center] = splitPanelControlH3V2;
            areas[(int)Horizontal.Right][(int)Vertical.Bottom] = splitPanelControlH3V3;

            panelsH = new CustomPanelClass[MaxSplitCount];
            panelsH[(int)Horizontal.Left] = panelH1;
            // Each side column and each row panel is told which splitter borders it.
            panelH1.RightSplitter = splitterH1;
            panelsH[(int)Horizontal.Center] = panelH2;
            panelsH[(int)Horizontal.Right] = panelH3;
            panelH3.LeftSplitter = splitterH3;

            panelsV = new CustomPanelClass[MaxSplitCount][];
            panelsV[(int)Horizontal.Left] = new CustomPanelClass[MaxSplitCount];
            panelsV[(int)Horizontal.Left][(int)Vertical.Top] = panelH1V1;
            panelH1V1.BottomSplitter = splitterH1V1;
            panelsV[(int)Horizontal.Left][(int)Vertical.Center] = null;
            panelsV[(int)Horizontal.Left][(int)Vertical.Bottom] = panelH1V3;
            panelH1V3.TopSplitter = splitterH1V3;
            panelsV[(int)Horizontal.Center] = new CustomPanelClass[MaxSplitCount];
            panelsV[(int)Horizontal.Center][(int)Vertical.Top] = panelH2V1;
            panelH2V1.BottomSplitter = splitterH2V1;
            panelsV[(int)Horizontal.Center][(int)Vertical.Center] = null;
            panelsV[(int)Horizontal.Center][(int)Vertical.Bottom] = panelH2V3;
            panelH2V3.TopSplitter = splitterH2V3;
            panelsV[(int)Horizontal.Right] = new CustomPanelClass[MaxSplitCount];
            panelsV[(int)Horizontal.Right][(int)Vertical.Top] = panelH3V1;
            panelH3V1.BottomSplitter = splitterH3V1;
            panelsV[(int)Horizontal.Right][(int)Vertical.Center] = null;
            panelsV[(int)Horizontal.Right][(int)Vertical.Bottom] = panelH3V3;
            panelH3V3.TopSplitter = splitterH3V3;

            // MatrixIndex replaces the designer's (0,0) so that every callback reports the cell it
            // came from.
            for (int h = 0; h < MaxSplitCount; h++)
            {
                for (int v = 0; v < MaxSplitCount; v++)
                {
                    areas[h][v].MatrixIndex = new Point(h, v);
                    areas[h][v].notifyCloseFunc = NotifyCloseSplit;
                    areas[h][v].notifySplitFunc = NotifySplit;
                    areas[h][v].notifyFocusSplitFunc = NotifyFocusSplit;
                }
            }

            // Closes every cell except the center one: right, left, then center across columns,
            // and bottom, top, then center within each. Outer rows go first so that
            // NotifyCloseSplit does not redirect a center-row close to a still visible row. The
            // break stops at (1,1), leaving one visible area.
            foreach (var h in new int[] { 2, 0, 1 })
            {
                foreach (var v in new int[] { 2, 0, 1 })
                {
                    if ((h == 1) && (v == 1)) break;
                    NotifyCloseSplit(new Point(h, v));
                }
            }
            // With one area left, the center area must not offer closing; SetAreaVisible keeps
            // this flag up to date afterwards.
            areas[(int)Horizontal.Center][(int)Vertical.Center].VisibleCloseButton = false;

            // OK, Cancel and the checkbox sit in one row at the bottom left, 16 pixels from the
            // edges and from each other.
            buttonOK.Left = ClientRectangle.Left + 16;
            buttonOK.Top = ClientRectangle.Bottom - buttonOK.Height - 16;
            buttonCancel.Left = buttonOK.Right + 16;
            buttonCancel.Top = buttonOK.Top;
            checkBox1.Left = buttonCancel.Right + 16;
            checkBox1.Top = buttonOK.Top;
            if (isShowButton)
            {
                this.buttonOK.BringToFront();
                this.buttonCancel.BringToFront();
                this.checkBox1.BringToFront();
                // Clearing the designer's checked default raises CheckedChanged, but NotifyChecked
                // is still null here, so nothing is forwarded.
                this.checkBox1.Checked = false;
            }
            else
            {
                this.buttonOK.Visible = false;
                this.buttonCancel.Visible = false;
                this.checkBox1.Visible = false;
            }
            ResumeLayout();
        }

        /// <summary>
        /// Replays the profile through the same NotifySplit calls a user would make, then applies
        /// the scaled sizes. The splits have to come first, because a newly shown row panel starts
        /// at size zero.
        /// </summary>
        private void UpdateFromProfile()
        {
            // screen size
            int hsize = monInfo.HSize.Length > MaxSplitCount ? MaxSplitCount : monInfo.HSize.Length; // horizontal
            // A single-column layout on a non-primary screen hides the whole overlay, but the
            // layout below is still built.
            if((hsize == 1) && (screen.Primary == false))
            {
                this.Visible = false;
            }
            // Splitting the center column reveals the left column first and the right column
            // second. Two entries therefore give left and center, and three give all columns, so
            // profile index x matches panelsH[x].
            for (int i = 0; i < (hsize-1); i++)
            {
                NotifySplit(new Point((int)Horizontal.Center, (int)Vertical.Center), Orientation.Vertical);
            }

            //// adjust width
            int scalingOffset = 0;
            for (int x = 0; x < hsize; x++)
            {
                int w = (int)monInfo.HSize[x] - scalingOffset;
                // Integer scaling from profile pixels to working-area pixels: 1280 of a 2560-wide
                // resolution on a 1920-wide working area becomes 1280*1920/2560 = 960.
                w = w * screen.WorkingArea.Width / (int)monInfo.Resolution.Width;
                LogHelper.Write("{2} Set Area Real Width x={0} w={1}", x, w, screen.DeviceName);
                SetAreaRealWidth(x, w);
            }

            // vertical
            for (int x = 0; x < hsize; x++)
            {
                // A column without row data keeps its single row.
                if (monInfo.VSize[x] == null) continue;
                var vsize = monInfo.VSize[x].Length > MaxSplitCount ? MaxSplitCount : monInfo.VSize[x].Length;
                // One row (Vertical.Center is 1) needs no split; an empty row array falls through
                // both branches below and adds nothing.
                if (vsize == (int)Vertical.Center) continue;
                // For three rows the calls trace as follows: Top with the bottom hidden reveals
                // Bottom, Center with the top hidden reveals Top, and Bottom shows Bottom again.
                if (vsize == MaxSplitCount)
                {
                    for (int y = 0; y < vsize; y++)
                    {
                        // With a single column, the visible column is Center rather than index 0,
                        // so the split is sent there.
                        if (hsize == 1)
                        {
                            NotifySplit(new Point((int)Horizontal.Center, y), Orientation.Horizontal);
                        }
                        else
                        {
                            NotifySplit(new Point(x, y), Orientation.Horizontal);
                        }
                    }
                }
                else
                {
                    // Two rows need one split of the center row, which reveals Top while the top
                    // row is hidden.
                    for (int i = 0; i < (vsize - 1); i++)
                    {
                        if ((i == 0) && (hsize == 1))
                        {
                            NotifySplit(new Point((int)Horizontal.Center, (int)Vertical.Center), Orientation.Horizontal);
                        }
                        else
                        {
                            NotifySplit(new Point(x, (int)Vertical.Center), Orientation.Horizontal);
                        }
                    }
                }
            }

            //// adjust height
            for (int x = 0; x < hsize; x++)
            {
                if (monInfo.VSize[x] == null) continue;
                var vsize = monInfo.VSize[x].Length > MaxSplitCount ? MaxSplitCount : monInfo.VSize[x].Length;
                for (int y = 0; y < vsize; y++)
                {
                    int margin = 0;
                    int h = (int)monInfo.VSize[x][y] - margin;
                    // Heights scale the same way: 540 of a 1080-high resolution on a 1040-high
                    // working area gives 540*1040/1080 = 520.
                    h = h * screen.WorkingArea.Height / (int)monInfo.Resolution.Height;
                    if (vsize == MaxSplitCount)
                    {
                        if (hsize == 1)
                        {
                            SetAreaRealHeight((int)Horizontal.Center, y, h);
                        }
                        else
                        {
                            SetAreaRealHeight(x, y, h);
                        }
                    }
                    else
                    {
                        // SetAreaRealHeight does nothing for the center row, because its panelsV
                        // entry is null. With one or two rows, only a top-row value can take
                        // effect here.
                        if ((y == 0) && (vsize == (int)Vertical.Center))
                        {
                            SetAreaRealHeight(x, (int)Vertical.Center, h);
                        }
                        else
                        {
                            SetAreaRealHeight(hsize == 1 ? (int)Horizontal.Center : x, y, h);
                        }
                    }
                }
            }

            // Brings every area's split flags in line with the final grid.
            UpdateCutterLine();
        }

        /// <summary>
        /// Measures the live layout back into monInfo. Each visible splitter's midpoint ends one
        /// size and the client edge ends the last, then every size is scaled to the profile
        /// resolution. Example with client area and working area both 1000 wide and a resolution of
        /// 1920: sizes 333, 333 and 334 scale to 639, 639 and 641. Their sum is 1919, so the last
        /// size becomes 642.
        /// </summary>
        public void UpdateToProfile()
        {
            List<UInt32> widths = new List<UInt32>();
            UInt32 prev = 0;
            for (int x = 0; x < MaxSplitCount; x++)
            {
                if ((splitterH[x] != null) && (splitterH[x].Visible))
                {
                    // Taking the splitter's midpoint counts half of its thickness on each side.
                    UInt32 r = (UInt32)splitterH[x].Left + (UInt32)splitterH[x].Width / 2;
                    widths.Add(r - prev);
                    prev = r;
                }
            }
            widths.Add((UInt32)ClientRectangle.Width - prev);
            UInt32 sum = 0;
            for (int i = 0; i < widths.Count; i++)
            {
                widths[i] = widths[i] * (UInt32)monInfo.Resolution.Width / (UInt32)screen.WorkingArea.Width;
                sum += widths[i];
            }
            if (sum != monInfo.Resolution.Width) widths[widths.Count - 1] += ((UInt32)monInfo.Resolution.Width - sum); // revise rounding error
            monInfo.HSize = widths.ToArray();

            // One row array per visible column, written in left-to-right order through j.
            // SetAreaVisible never hides the center column panel, so that column is always
            // counted.
            monInfo.VSize = new UInt32[widths.Count][];
            int j = 0;
            for (int x = 0; x < MaxSplitCount; x++)
            {
                if ((panelsH[x] != null) && (panelsH[x].Visible))
                {
                    List<UInt32> heights = new List<UInt32>();
                    prev = 0;
                    for (int y = 0; y < MaxSplitCount; y++)
                    {
                        if ((splitterV[x][y] != null) && (splitterV[x][y].Visible))
                        {
                            // Row sizes are measured the same way, from the midpoints of the
                            // visible top and bottom splitters down to the client bottom.
                            UInt32 r = (UInt32)splitterV[x][y].Top + (UInt32)splitterV[x][y].Height / 2;
                            heights.Add(r - prev);
                            prev = r;
                        }
                    }
                    heights.Add((UInt32)ClientRectangle.Height - prev);
                    sum = 0;
                    for (int i = 0; i < heights.Count; i++)
                    {
                        heights[i] = heights[i] * (UInt32)monInfo.Resolution.Height / (UInt32)screen.WorkingArea.Height;
                        sum += heights[i];
                    }
                    if (sum != monInfo.Resolution.Height) heights[heights.Count - 1] += ((UInt32)monInfo.Resolution.Height - sum); // revise rounding error
                    monInfo.VSize[j++] = heights.ToArray();
                }
            }
        }

        private void splitPanelControl1_MouseHover(object sender, EventArgs e)
        {
        }

        private void splitPanelControl1_Load(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        private void splitPanelControl1_MouseHover_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Enter also arrives here, because the designer makes buttonOK the form's AcceptButton.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (NotifyClose != null)
            {
                NotifyClose(DialogResult.OK);
            }
        }

        /// <summary>
        /// Escape also arrives here, because the designer makes buttonCancel the form's
        /// CancelButton.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (NotifyClose != null)
            {
                NotifyClose(DialogResult.Cancel);
            }
        }

        /// <summary>
        /// Reveals one hidden neighbour of the given cell and divides the cell's size with it.
        /// Horizontal adds a row within column X, and Vertical adds a column. The new area is shown
        /// before any size is written, because showing a row panel resets it to size zero.
        /// </summary>
        private void NotifySplit(Point matrixIndex, Orientation orient)
        {
            Point index = matrixIndex;
            if (orient == Orientation.Horizontal)
            {
                // Rows past Bottom are ignored.
                if (matrixIndex.Y > (int)Vertical.Bottom) return;
                int[] heights = new int[MaxSplitCount];
                for (int i = 0; i < MaxSplitCount; i++)
                {
                    heights[i] = GetAreaHeight(matrixIndex.X, i);
                }
                switch (matrixIndex.Y)
                {
                    case (int)Vertical.Top:
                        // Top with a hidden bottom reveals Bottom. The top height is halved minus
                        // half a splitter, the old center height moves to the bottom, and the
                        // center takes the halved value. If the bottom is visible, index stays Top
                        // and the top row itself is shown.
                        if (!areas[matrixIndex.X][(int)Vertical.Bottom].Visible)
                        {
                            index.Y = (int)Vertical.Bottom;
                            heights[0] = heights[0] / 2 - (splitterH[0].Width / 2);
                            heights[(int)Vertical.Bottom] = heights[(int)Vertical.Center];
                            heights[(int)Vertical.Center] = heights[0];
                        }
                        break;
                    case (int)Vertical.Center:
                        // Center reveals Top first, otherwise Bottom, halving the center height.
                        // With a 600 center and a 4-pixel splitter thickness, both the center and
                        // the new row get 300 - 2 = 298.
                        if (!areas[matrixIndex.X][(int)Vertical.Top].Visible)
                        {
                            index.Y = (int)Vertical.Top;
                            heights[(int)Vertical.Top] = heights[(int)Vertical.Center] / 2 - (splitterH[0].Width / 2);
                            heights[(int)Vertical.Center] = heights[0];
                        }
                        else if (!areas[matrixIndex.X][(int)Vertical.Bottom].Visible)
                        {
                            index.Y = (int)Vertical.Bottom;
                            heights[(int)Vertical.Center] = heights[(int)Vertical.Center] / 2 - (splitterH[0].Width / 2);
                            heights[(int)Vertical.Bottom] = heights[(int)Vertical.Center];
                        }
                        break;
                    // Bottom changes no heights and only shows the bottom row.
                    default:
                        break;
                }
                SetAreaVisible(index.X, index.Y, true);

                for (int i = 0; i < MaxSplitCount; i++)
                {
                    SetAreaHeight(matrixIndex.X, i, heights[i]);
                }
            }
            else
            {
                // Column splits always act on the center row, whose visibility stands for the
                // whole column.
                index.Y = (int)Vertical.Center;
                int[] widths = new int[MaxSplitCount];
                for (int i = 0; i < MaxSplitCount; i++)
                {
                    widths[i] = GetAreaWidth(i);
                }
                switch (matrixIndex.X)
                {
                    // Left, with the right column hidden, reveals Right. The left width is halved,
                    // the old center width moves to the right, and the center takes the halved
                    // value.
                    case (int)Horizontal.Left:
                        if (!areas[(int)Horizontal.Right][(int)Vertical.Center].Visible)
                        {
                            index.X = (int)Horizontal.Right;
                            widths[(int)Horizontal.Left] = widths[(int)Horizontal.Left] / 2 - (splitterV[0][0].Height / 2);
                            widths[(int)Horizontal.Right] = widths[(int)Horizontal.Center];
                            widths[(int)Horizontal.Center] = widths[(int)Horizontal.Left];
                        }
                        break;
                    case (int)Horizontal.Center:
                        // Center reveals Left first, otherwise Right. A 1920-wide center with a
                        // 4-pixel gap becomes 960 - 2 = 958 for both columns.
                        if (!areas[(int)Horizontal.Left][(int)Vertical.Center].Visible)
                        {
                            index.X = (int)Horizontal.Left;
                            widths[(int)Horizontal.Left] = widths[(int)Horizontal.Center] / 2 - (splitterV[0][0].Height / 2);
                            widths[(int)Horizontal.Center] = widths[(int)Horizontal.Left];

                        }
                        else if (!areas[(int)Horizontal.Right][(int)Vertical.Center].Visible)
                        {
                            index.X = (int)Horizontal.Right;
                            widths[(int)Horizontal.Center] = widths[(int)Horizontal.Center] / 2 - (splitterV[0][0].Height / 2);
                            widths[(int)Horizontal.Right] = widths[(int)Horizontal.Center];
                        }
                        break;
                    case (int)Horizontal.Right:
                        // Right, with the left column hidden, reveals Left. The old center width
                        // moves left, and the right width is halved between center and right.
                        if (!areas[(int)Horizontal.Left][(int)Vertical.Center].Visible)
                        {
                            index.X = (int)Horizontal.Left;
                            widths[(int)Horizontal.Left] = widths[(int)Horizontal.Center];
                            widths[(int)Horizontal.Center] = widths[(int)Horizontal.Right] / 2 - (splitterV[0][0].Height / 2);
                            widths[(int)Horizontal.Right] = widths[(int)Horizontal.Center];
                        }
                        break;
                    default:
                        break;
                }
                // Showing the right column also moves row layouts one column over; SetAreaVisible
                // does this.
                SetAreaVisible(index.X, index.Y, true);
                for (int i = 0; i < MaxSplitCount; i++)
                {
                    SetAreaWidth(i, widths[i]);
                }
            }
            UpdateCutterLine();
        }

        /// <summary>
        /// Tells every area whether more columns are possible (fewer than three visible center-row
        /// areas) and whether more rows are possible in its own column (fewer than three visible
        /// there). An area is invalidated only when one of its flags actually changes, so unchanged
        /// areas do not repaint.
        /// </summary>
        private void UpdateCutterLine()
        {
            int visCenterCount = 0;
            int[] visibleCount = new int[]{0,0,0};
            for (int i = 0; i < MaxSplitCount; i++)
            {
                if (areas[i][(int)Vertical.Center].Visible) visCenterCount++;
                visibleCount[i] = 0;
                for (int j = 0; j < MaxSplitCount; j++)
                {
                    if (areas[i][j].Visible) visibleCount[i]++;
                }
            }
            for (int i = 0; i < MaxSplitCount; i++)
            {
                for (int j = 0; j < MaxSplitCount; j++)
                {
                    if (visCenterCount < MaxSplitCount)
                    {
                        if (!areas[i][j].IsShowVSplitter)
                        {
                            areas[i][j].IsShowVSplitter = true;
                            areas[i][j].Invalidate();
                        }
                    }
                    else
                    {
                        if (areas[i][j].IsShowVSplitter)
                        {
                            areas[i][j].IsShowVSplitter = false;
                            areas[i][j].Invalidate();
                        }
                    }
                    if (visibleCount[i] < MaxSplitCount)
                    {
                        if (!areas[i][j].IsShowHSplitter)
                        {
                            areas[i][j].IsShowHSplitter = true;
                            areas[i][j].Invalidate();
                        }
                    }
                    else
                    {
                        if (areas[i][j].IsShowHSplitter)
                        {
                            areas[i][j].IsShowHSplitter = false;
                            areas[i][j].Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the visible areas; a count of one means only the center remains, and this drives
        /// its close button.
        /// </summary>
        private int VisibleSplitCount
        {
            get
            {
                int cnt = 0;
                for (int i = 0; i < MaxSplitCount; i++)
                {
                    for (int j = 0; j < MaxSplitCount; j++)
                    {
                        if (areas[i][j].Visible) cnt++;
                    }
                }
                return cnt;
            }
        }

        /// <summary>
        /// Top and bottom rows report the height of their row panel; the center row has no panel
        /// and reports its area's height.
        /// </summary>
        private int GetAreaHeight(int x, int y)
        {
            if (panelsV[x][y] != null)
            {
                return panelsV[x][y].Height;
            }
            return areas[x][y].Height;
        }

        /// <summary>
        /// The panelsV center entries are always null, so this returns the width of the column's
        /// center area.
        /// </summary>
        private int GetAreaWidth(int x)
        {
            if (panelsV[x][(int)Vertical.Center] != null)
            {
                return panelsV[x][(int)Vertical.Center].Width;
            }
            return areas[x][(int)Vertical.Center].Width;
        }
        /// <summary>
        /// Only top and bottom row panels are written; a height given for the center row is
        /// dropped.
        /// </summary>
        private void SetAreaHeight(int x, int y, int height)
        {
            if (panelsV[x][y] != null)
            {
                panelsV[x][y].Height = height;
            }
        }
        private void SetAreaWidth(int x, int width)
        {
            if (panelsH[x] != null)
            {
                panelsH[x].Width = width;
            }
        }
        /// <summary>
        /// Profile loading goes through CustomPanelClass.SetHeight and SetWidth, not through the
        /// plain Height and Width setters used while splitting.
        /// </summary>
        private void SetAreaRealHeight(int x, int y, int height)
        {
            if (panelsV[x][y] != null)
            {
                panelsV[x][y].SetHeight(height);
            }
        }
        private void SetAreaRealWidth(int x, int width)
        {
            if (panelsH[x] != null)
            {
                panelsH[x].SetWidth(width);
            }
        }
        private void DeleteSplitX(int x)
        {
        }

        /// <summary>
        /// Shows or hides one cell together with the row panel and splitter that belong to it, and
        /// the center cell is always kept shown.
        /// </summary>
        private void SetAreaVisible(int x, int y, bool visible)
        {
            // A request to hide the center cell instead moves a side column into the center,
            // preferring the right column and then the left. That column's outer-row visibility
            // and heights are copied, and the side column is hidden. With neither side column
            // visible nothing is hidden, so the last area cannot disappear.
            if ((x == (int)Horizontal.Center) && (y == (int)Vertical.Center) && (visible == false))
            {
                int aliveX = -1;
                if (areas[(int)Horizontal.Right][(int)Vertical.Center].Visible)
                {
                    aliveX = (int)Horizontal.Right;
                }
                else if (areas[(int)Horizontal.Left][(int)Vertical.Center].Visible)
                {
                    aliveX = (int)Horizontal.Left;
                }
                if (aliveX >= 0)
                {
                    SetAreaHeight((int)Horizontal.Center, (int)Vertical.Center,
                        GetAreaHeight(aliveX, (int)Vertical.Center));
                    int[] remainder = { (int)Vertical.Top, (int)Vertical.Bottom };
                    foreach (int yy in remainder)
                    {
                        if (areas[aliveX][yy].Visible)
                        {
                            if (yy != (int)Vertical.Center) SetAreaVisible((int)Horizontal.Center, yy, true);
                            SetAreaHeight((int)Horizontal.Center, yy, GetAreaHeight(aliveX, yy));
                        }
                    }
                    for (int i = 0; i < MaxSplitCount; i++)
                    {
                        SetAreaVisible(aliveX, i, false);
                    }
                }
            }
            else if (((0 <= x) && (x < MaxSplitCount)) && ((0 <= y) && (y < MaxSplitCount)))
            {
                if (areas[x][y] != null)
                {
                    areas[x][y].Visible = visible;
                    // A hidden area is set to size zero, so a later GetAreaHeight on it returns 0.
                    if (!visible) areas[x][y].Size = new Size(0, 0);
                }
                if (panelsV[x][y] != null)
                {
                    panelsV[x][y].Visible = visible;
                    // The row panel is set to size zero even when it is being shown; callers set
                    // its height right after.
                    panelsV[x][y].Size = new Size(0, 0);
                }
                if (splitterV[x][y] != null)
                {
                    splitterV[x][y].Visible = visible;
                }
                // Showing the right column moves row layouts one column to the right. The center
                // column's outer rows pass to the right column, and the left column's outer-row
                // visibility and heights pass to the center.
                if ((x == (int)Horizontal.Right) && (y == (int)Vertical.Center))
                {
                    if (visible)
                    {
                        int[] remainder = { (int)Vertical.Top, (int)Vertical.Bottom };
                        foreach (int yy in remainder)
                        {
                            if (areas[(int)Horizontal.Center][yy].Visible)
                            {
                                SetAreaVisible((int)Horizontal.Right, yy, true);
                                SetAreaHeight((int)Horizontal.Right, yy,
                                    GetAreaHeight((int)Horizontal.Center, yy));
                            }
                            SetAreaVisible((int)Horizontal.Center, yy, areas[(int)Horizontal.Left][yy].Visible);
                            SetAreaHeight((int)Horizontal.Center, yy, GetAreaHeight((int)Horizontal.Left, yy));
                        }
                    }
                }
            }
            // Center-row visibility stands for the whole column, so the column splitter and the
            // side column panel follow it. The center column panel is never hidden.
            if (y == (int)Vertical.Center)
            {
                if (splitterH[x] != null)
                {
                    splitterH[x].Visible = visible;
                }
                if ((x != (int)Horizontal.Center) && (panelsH[x] != null))
                {
                    panelsH[x].Visible = visible;
                    panelsH[x].Size = new Size(0, 0);
                }
            }
            // The center area offers a close button only while another area is visible.
            if (VisibleSplitCount == 1)
            {
                areas[(int)Horizontal.Center][(int)Vertical.Center].VisibleCloseButton = false;
            }
            else
            {
                areas[(int)Horizontal.Center][(int)Vertical.Center].VisibleCloseButton = true;
            }
        }

        /// <summary>
        /// Handles a close request from an area. Closing a center row hides a visible bottom row in
        /// its place, or else the top row, so the center row stays as long as its column has other
        /// rows.
        /// </summary>
        private void NotifyCloseSplit(Point matrixIndex)
        {
            Point index = matrixIndex;
            int prev = 0;
            if (index.Y == (int)Vertical.Center)
            {
                int[] remainder = { (int)Vertical.Bottom, (int)Vertical.Top };
                foreach (int yy in remainder)
                {
                    if (areas[matrixIndex.X][yy].Visible)
                    {
                        index.Y = yy;
                        break;
                    }
                }
            }
            // Only a center close redirected to Bottom takes this path. The top panel is later set
            // to top + splitter + center, for example 298 + 4 + 298 = 600.
            if ((index.Y == (int)Vertical.Bottom) && (matrixIndex.Y != (int)Vertical.Bottom))
            {
                prev = GetAreaHeight(matrixIndex.X, (int)Vertical.Center);
                prev += GetAreaHeight(matrixIndex.X, (int)Vertical.Top);
                if (splitterV[matrixIndex.X][(int)Vertical.Top] != null)
                {
                    prev += splitterV[matrixIndex.X][(int)Vertical.Top].Height;
                }
            }
            else if ((matrixIndex.X == (int)Horizontal.Center) && (matrixIndex.Y == (int)Vertical.Center) &&
                (areas[(int)Horizontal.Left][(int)Vertical.Center].Visible) &&
                (index.Y != (int)Horizontal.Left))
            {
                // Closing the center cell while the left column is visible: left, splitter and
                // center widths are added before the hide (958 + 4 + 958 = 1920) and given to the
                // left column afterwards. index.Y is compared with Horizontal.Left, whose value 0
                // equals Vertical.Top.
                prev = GetAreaWidth((int)Horizontal.Left);
                prev += GetAreaWidth((int)Horizontal.Center);
                prev += splitterH[(int)Horizontal.Left].Width;
            }
            // The sizes above are read before this call, because hiding sets the hidden controls'
            // sizes to zero.
            SetAreaVisible(index.X, index.Y, false);
            if ((index.Y == (int)Vertical.Bottom) && (matrixIndex.Y != (int)Vertical.Bottom))
            {
                SetAreaHeight(matrixIndex.X, (int)Vertical.Top, prev);
            }
            else if ((matrixIndex.X == (int)Horizontal.Center) && (matrixIndex.Y == (int)Vertical.Center) &&
                (areas[(int)Horizontal.Left][(int)Vertical.Center].Visible) && (index.Y != (int)Horizontal.Left))
            {
                SetAreaWidth((int)Horizontal.Left, prev);
            }

            UpdateCutterLine();
        }

        /// <summary>
        /// Repaints the two areas that share the moved row splitter.
        /// </summary>
        private void splitterH1V1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH1V1.Invalidate();
            splitPanelControlH1V2.Invalidate();
        }

        private void splitterH1V3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH1V2.Invalidate();
            splitPanelControlH1V3.Invalidate();
        }

        private void splitterH2V1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH2V1.Invalidate();
            splitPanelControlH2V2.Invalidate();
        }

        private void splitterH2V3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH2V2.Invalidate();
            splitPanelControlH2V3.Invalidate();
        }

        private void splitterH3V1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH3V1.Invalidate();
            splitPanelControlH3V2.Invalidate();
        }

        private void splitterH3V3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            splitPanelControlH3V2.Invalidate();
            splitPanelControlH3V3.Invalidate();
        }

        /// <summary>
        /// A column splitter repaints every row of both neighbouring columns.
        /// </summary>
        private void splitterH1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            for (int i = 0; i < MaxSplitCount; i++)
            {
                areas[(int)Horizontal.Left][i].Invalidate();
                areas[(int)Horizontal.Center][i].Invalidate();
            }
        }

        private void splitterH3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            for (int i = 0; i < MaxSplitCount; i++)
            {
                areas[(int)Horizontal.Center][i].Invalidate();
                areas[(int)Horizontal.Right][i].Invalidate();
            }
        }

        /// <summary>
        /// Set on the first paint, so the profile is applied only once.
        /// </summary>
        bool IsFirstInitalize = false;
        /// <summary>
        /// Applies the profile during the first paint rather than in the constructor, with layout
        /// suspended so that the many size changes settle together. Later paints do nothing.
        /// </summary>
        private void FormSplitScreen_Paint(object sender, PaintEventArgs e)
        {
            if (IsFirstInitalize == false)
            {
                IsFirstInitalize = true;
                this.SuspendLayout();

                UpdateFromProfile();

                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Passes the focus state to every other visible area in the same column, always with
        /// Orientation.Vertical.
        /// </summary>
        private void NotifyFocusSplit(Point matrixIndex, Orientation orient, bool isFocus)
        {
            for (int i = 0; i < MaxSplitCount; i++)
            {
                if ((i != matrixIndex.Y) && (areas[matrixIndex.X][i].Visible))
                {
                    areas[matrixIndex.X][i].SetFocusSplitter(Orientation.Vertical, isFocus);
                }
            }
        }

        /// <summary>
        /// Forwards every change, whether it comes from a click or from checkBox1_Check.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (NotifyChecked != null)
            {
                NotifyChecked(checkBox1.Checked);
            }
        }

        public void checkBox1_Show(bool bShow)
        {
            if (bShow) this.checkBox1.Show();
            else this.checkBox1.Hide();
        }

        /// <summary>
        /// Setting a different value raises CheckedChanged, which then reaches NotifyChecked.
        /// </summary>
        public void checkBox1_Check(bool bCheck)
        {
            this.checkBox1.Checked = bCheck;
        }
        public bool IsCheckBox1() { return this.checkBox1.Checked; }
    }
}
