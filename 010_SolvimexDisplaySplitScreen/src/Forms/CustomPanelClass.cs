// <summary>
// パネルUIコントロールをまとめるクラス定義
// </summary>
using System.Windows.Forms;

namespace Solvimex.Display.SplitScreen.Forms
{
    /// <summary>
    /// パネルUIコントロールをまとめるクラス定義
    /// </summary>
    public class CustomPanelClass : System.Windows.Forms.Panel
    {
        /// <summary>
        /// 上スプリッタ
        /// </summary>
        public Splitter TopSplitter { get; set; }
        /// <summary>
        /// 左スプリッタ
        /// </summary>
        public Splitter LeftSplitter { get; set; }
        /// <summary>
        /// 右スプリッタ
        /// </summary>
        public Splitter RightSplitter { get; set; }
        /// <summary>
        /// 下スプリッタ
        /// </summary>
        public Splitter BottomSplitter { get; set; }

        /// <summary>
        /// 横幅を算出後、設定する。
        /// </summary>
        /// <param name="width">内部に設定する横幅</param>
        public void SetWidth(int width)
        {
            // Half of each visible side splitter's width is taken from the panel, and null or
            // hidden splitters are ignored. For example, 800 with visible 6-pixel left and right
            // splitters gives 800-3-3=794. Integer division means a 5-pixel splitter takes 2.
            if (LeftSplitter != null && LeftSplitter.Visible) { width -= LeftSplitter.Width / 2; }
            if (RightSplitter != null && RightSplitter.Visible) { width -= RightSplitter.Width / 2; }
            Width = width;
        }

        /// <summary>
        /// 縦幅を算出後、設定する
        /// </summary>
        /// <param name="height">内部に設定する縦幅</param>
        public void SetHeight(int height)
        {
            // The same halving applies vertically with the top and bottom splitter heights. For
            // example, 600 with a visible 4-pixel top splitter and a hidden bottom one gives 598.
            if (TopSplitter != null && TopSplitter.Visible) { height -= TopSplitter.Height / 2; }
            if (BottomSplitter != null && BottomSplitter.Visible) { height -= BottomSplitter.Height / 2; }
            Height = height;
        }

    }
}
