// <summary>
// 分割エリアUIコントロールのクラス定義
// </summary>
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Solvimex.Display.SplitScreen.Forms
{
    /// <summary>
    /// 分割エリア１つ分のUIコントロール。
    /// 中央の縦線（列の追加）と横線（行の追加）をクリックすると分割を、右上の×ボタンで閉じるを通知する。
    /// </summary>
    public class SplitPanelControl : UserControl
    {
        /// <summary>閉じる通知</summary>
        public delegate void NotifyCloseFunc(Point matrixIndex);
        /// <summary>
        /// Called with this area's MatrixIndex when the × button is clicked; left null, the click
        /// does nothing.
        /// </summary>
        public NotifyCloseFunc notifyCloseFunc;

        /// <summary>分割通知（Vertical:列を追加、Horizontal:行を追加）</summary>
        public delegate void NotifySplitFunc(Point matrixIndex, Orientation orient);
        /// <summary>
        /// Called on a left click within HitWidth of a shown splitter, with Vertical for the middle
        /// vertical line and Horizontal for the middle horizontal one.
        /// </summary>
        public NotifySplitFunc notifySplitFunc;

        /// <summary>分割線のフォーカス変化通知</summary>
        public delegate void NotifyFocusSplitFunc(Point matrixIndex, Orientation orient, bool isFocus);
        /// <summary>
        /// Raised only for the vertical line, and only when its focus changes, so a listener can
        /// mirror it on other areas through SetFocusSplitter.
        /// </summary>
        public NotifyFocusSplitFunc notifyFocusSplitFunc;

        /// <summary>分割線からこの距離以内をクリックすると分割する</summary>
        private const int HitWidth = 8;

        /// <summary>閉じるボタン</summary>
        private Button buttonClose;

        /// <summary>フォーカス中の縦線・横線</summary>
        private bool m_focusV;
        private bool m_focusH;

        /// <summary>[列, 行]の位置</summary>
        public Point MatrixIndex { get; set; }

        /// <summary>縦の分割線（列の追加）を表示するか</summary>
        public bool IsShowVSplitter { get; set; }

        /// <summary>横の分割線（行の追加）を表示するか</summary>
        public bool IsShowHSplitter { get; set; }

        /// <summary>閉じるボタンを表示するか</summary>
        public bool VisibleCloseButton
        {
            get { return buttonClose.Visible; }
            set { buttonClose.Visible = value; }
        }

        /// <summary>コンストラクタ</summary>
        public SplitPanelControl()
        {
            // Double buffering keeps the repaint on every mouse move from flickering, and
            // ResizeRedraw repaints the whole control on resize because the splitters sit at its
            // centre.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            buttonClose = new Button();
            buttonClose.Text = "×";
            buttonClose.Size = new Size(24, 24);
            buttonClose.BackColor = SystemColors.ButtonFace;
            buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // The position comes from the size at construction; the Top|Right anchor then keeps
            // the button 4 px from the right edge as the area is resized.
            buttonClose.Location = new Point(Width - buttonClose.Width - 4, 4);
            buttonClose.Click += (s, e) => { if (notifyCloseFunc != null) notifyCloseFunc(MatrixIndex); };
            Controls.Add(buttonClose);
        }

        /// <summary>
        /// 分割線のフォーカス表示を切り替える（同じ列の他のエリアからの通知）
        /// </summary>
        public void SetFocusSplitter(Orientation orient, bool isFocus)
        {
            // Only changes the drawing and calls no delegate, so a listener relaying focus between
            // areas does not start a loop.
            if (orient == Orientation.Vertical) m_focusV = isFocus;
            else m_focusH = isFocus;
            Invalidate();
        }

        /// <summary>指定位置にある分割線（なければnull）</summary>
        private Orientation? HitTest(Point pt)
        {
            // Each line has a 17 px hit band centred on it; with Width 200, X from 92 to 108 hits.
            // Vertical is tested first, so where the lines cross it wins.
            if (IsShowVSplitter && System.Math.Abs(pt.X - Width / 2) <= HitWidth) return Orientation.Vertical;
            if (IsShowHSplitter && System.Math.Abs(pt.Y - Height / 2) <= HitWidth) return Orientation.Horizontal;
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Orientation? hit = HitTest(e.Location);
            bool focusV = (hit == Orientation.Vertical);
            // The old state is compared before it is overwritten, so the listener hears of
            // entering and leaving once each rather than on every move.
            if (focusV != m_focusV && notifyFocusSplitFunc != null) notifyFocusSplitFunc(MatrixIndex, Orientation.Vertical, focusV);
            m_focusV = focusV;
            m_focusH = (hit == Orientation.Horizontal);
            Cursor = (hit == null) ? Cursors.Default : (focusV ? Cursors.VSplit : Cursors.HSplit);
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // Sends the matching false only when a true was sent, keeping the listener's view
            // paired with OnMouseMove.
            if (m_focusV && notifyFocusSplitFunc != null) notifyFocusSplitFunc(MatrixIndex, Orientation.Vertical, false);
            m_focusV = m_focusH = false;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Orientation? hit = HitTest(e.Location);
            // The hit is recomputed at the click point, and other mouse buttons never split.
            if (e.Button == MouseButtons.Left && hit != null && notifySplitFunc != null)
            {
                notifySplitFunc(MatrixIndex, hit.Value);
            }
        }

        /// <summary>枠と分割線を描く（フォーカス中の線は実線）</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // Width - 1 and Height - 1 because a 1 px rectangle also covers its far edge, which
            // would otherwise fall outside the control.
            g.DrawRectangle(System.Drawing.Pens.White, 0, 0, Width - 1, Height - 1);
            using (Pen pen = new Pen(System.Drawing.Color.White, 2))
            {
                if (IsShowVSplitter)
                {
                    // Lines are dashed at rest and solid while focused; both share the 2 px pen,
                    // so each sets its own style before drawing.
                    pen.DashStyle = m_focusV ? DashStyle.Solid : DashStyle.Dash;
                    g.DrawLine(pen, Width / 2, 0, Width / 2, Height);
                }
                if (IsShowHSplitter)
                {
                    pen.DashStyle = m_focusH ? DashStyle.Solid : DashStyle.Dash;
                    g.DrawLine(pen, 0, Height / 2, Width, Height / 2);
                }
            }
        }
    }
}
