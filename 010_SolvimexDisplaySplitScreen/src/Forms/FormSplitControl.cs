/*
 * Builds the screen-split editor. It places one FormSplitScreen per connected display, seeded from
 * a copy of the profile's monitor entry, plus a black Form2ndScreen backdrop per display, while
 * this form itself sits off-screen. A one-shot 10 ms timer invalidates the form, and the next
 * Paint stacks the split forms topmost over each working area and makes them opaque. The primary
 * display's split form owns the checkbox that shows or hides the other displays and the OK/Cancel
 * close. On OK the edited monitor layouts are written back into ProfileItem.Monitors. A
 * display-settings change closes everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solvimex.Display.DataType;
using Solvimex.Display.SplitScreen.DataType;
using Solvimex.Display.Tools;
using Solvimex.Utility.Misc;
using Microsoft.Win32;

namespace Solvimex.Display.SplitScreen.Forms
{
    // Color: System.Drawing's, not the namespace Solvimex.Display.Color of the display core
    using Color = System.Drawing.Color;

    /// <summary>画面分割設定画面</summary>
    public partial class FormSplitControl : Form
    {
        /// <summary>
        /// 画面分割設定用Form
        /// </summary>
        private FormSplitScreen[] fss;

        /// <summary>分割設定情報</summary>
        public ProfileItemType ProfileItem;

        /// <summary>分割されていれば「true」</summary>
        private bool m_bCheckAvail;

        /// <summary>Click状態</summary>
        private bool m_bChecked;

        /// <summary>入れ替え判定用</summary>
        private bool m_bSwaped;

        /// <summary>１画面or不適合だった時の表示切替判定用</summary>
        private bool IsShowSplitScreen = true;

        /// <summary>ディスプレイのプライマリインデックス</summary>
        private int primaryIdxT = -1;
        /// <summary>ディスプレイの数</summary>
        private int screencnt = 0;

        /// <summary>２画面目用黒背景用Form</summary>
        private Form2ndScreen[] m_extScreen;

        /// <summary>
        /// Screenの位置情報を入れ替える
        /// </summary>
        public void SwapMonInfo()
        {
            // The swap happens only with two or more displays where the first enumerated screen is
            // not the primary one. It exchanges the monitor settings of split forms 0 and 1.
            int monCnt = Screen.AllScreens.Length;
            if ((1 < monCnt) && (false == Screen.AllScreens[0].Primary))
            {
                //プライマリ以外にする
                ProfileItemType.MonitorType work = fss[0].monInfo;
                fss[0].monInfo = fss[1].monInfo;
                fss[1].monInfo = work;
            }
        }

        /// <summary>
        /// プライマリを左上に持ってくるために並び替え（プロファイルの設定順番に並び変え）
        /// </summary>
        public void SortMonInfo()
        {
        }

        /// <summary>依存性オブジェクトを参照</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>タイマー</summary>
        private System.Windows.Forms.Timer timer1;

        /// <summary>コンストラクタ</summary>
        public FormSplitControl(ProfileItemType profileItem)
        {
            // The form is built before the empty-profile check, so the early Close still has a
            // valid form to close.
            InitializeComponent();
            if (profileItem.Monitors.Length <= 0)
            {
                this.Close();
                return;
            }

            SuspendLayout();
            this.ProfileItem = profileItem;
            // The kind is forced to Custom as soon as the dialog opens, whichever way it is later
            // closed.
            this.ProfileItem.SplitKind = SplitScreenType.Custom;
            m_bChecked = false;
            m_bSwaped = false;

            //ディスプレイの数を取得
            screencnt = Screen.AllScreens.Length;

            //プライマリのディスプレイの大きさを取得
            Rectangle r = Screen.PrimaryScreen.Bounds;
            // Right and Bottom of the primary bounds equal its width and height only because the
            // primary screen starts at (0,0).
            int screenWidth = r.Right;
            int screenHeight = r.Bottom;

            //画面分割設定用ディスプレイの数だけ生成
            fss = new FormSplitScreen[screencnt];

            int cnt = 0;

            // Stays -1 if no display source sits at the desktop origin (0,0).
            primaryIdxT = -1;

            //２画面目用のForm作成（プライマリ以外）
            m_extScreen = new Form2ndScreen[screencnt];

            // Holds the source IDs already handled, so several display paths that share one source
            // produce only one split form and one backdrop.
            List<int> workList = new List<int>();

            foreach (DisplayPathInfo item in DisplayTools.GetCurrentDisplays())
            {
                if (false == workList.Contains((int)item.SourceID))
                {
                    // The source at desktop position (0,0) is taken as the primary display, and
                    // its index in enumeration order is kept.
                    if (item.SourceMode.Position.X == 0 && item.SourceMode.Position.Y == 0) primaryIdxT = cnt;
                    // Displays beyond the number of profile entries get a one-region layout
                    // covering their full resolution. For example, a 1920x1080 source gives HSize
                    // {1920} and VSize {{1080}}.
                    if (cnt >= ProfileItem.Monitors.Length)
                    {
                        //プロファイルに設定がないモニタ
                        ProfileItemType.MonitorType mi = new ProfileItemType.MonitorType();
                        mi.Resolution = new System.Windows.Size(item.SourceMode.Width, item.SourceMode.Height);
                        mi.HSize = new uint[] { (uint)mi.Resolution.Width };
                        mi.VSize = new uint[][] { new uint[] { (uint)mi.Resolution.Height } };
                        fss[cnt] = new FormSplitScreen(mi, cnt, (primaryIdxT == cnt));
                    }
                    else
                    {
                        // A deep copy is edited, so the profile stays unchanged unless the user
                        // confirms with OK.
                        fss[cnt] = new FormSplitScreen(ProfileItem.Monitors[cnt].DeepCopy(), cnt, (primaryIdxT == cnt));
                    }
                    this.AddOwnedForm(fss[cnt]);

                    //２画面目用のForm作成（プライマリ以外）
                    m_extScreen[cnt] = new Form2ndScreen();
                    // The backdrop is sized from Screen.AllScreens at the same index, which pairs
                    // the display-path order with the Screen order.
                    Screen targetScreen = Screen.AllScreens[cnt];
                    if (cnt == primaryIdxT) //プライマリ
                    {
                        m_extScreen[cnt].SetBounds(targetScreen.Bounds.Left, targetScreen.Bounds.Top, targetScreen.Bounds.Width, targetScreen.Bounds.Height);
                    }
                    else //プライマリ以外
                    {
                        m_extScreen[cnt].SetBounds(targetScreen.Bounds.Left, targetScreen.Bounds.Top, targetScreen.Bounds.Width, targetScreen.Bounds.Height);
                    }
                    // Every backdrop is shown once. The primary's is hidden straight away and
                    // shown again in the position step below.
                    m_extScreen[cnt].Show();
                    if (cnt == primaryIdxT)//プライマリは非表示
                    {
                        m_extScreen[cnt].Hide();
                    }

                    // cnt advances only for new sources, so it is both the array index and the
                    // count of distinct displays.
                    workList.Add((int)item.SourceID);
                    cnt++;
                }
            }

            //プライマリ用のNotifyClose登録
            fss[primaryIdxT].NotifyClose += new FormSplitScreen.NotifyCloseFunc(NotifyClose);
            //プライマリ用のNotifyChecked登録
            fss[primaryIdxT].NotifyChecked += new FormSplitScreen.NotifyCheckedFunc(NotifyChecked);

            //位置調整
            {
                // The primary backdrop is re-bounded and shown again here, after the loop has
                // hidden it.
                Screen targetScreen = Screen.AllScreens[primaryIdxT];
                m_extScreen[primaryIdxT].SetBounds(targetScreen.Bounds.Left, targetScreen.Bounds.Top, targetScreen.Bounds.Width, targetScreen.Bounds.Height);
                m_extScreen[primaryIdxT].Show();

                //本Formは画面外に置く
                this.SetBounds(-9999, -9999, 10, 10);

                {
                    // With a single display there are no other screens to toggle, so the checkbox
                    // is hidden.
                    if (screencnt < 2)
                    {
                        //１画面しかない場合
                        fss[0].checkBox1_Show(false);                       //checkBox1の非表示
                        timer1.Interval = 10;                               //タイマーイベント処理呼び出し間隔指定
                        timer1.Enabled = true;                              //タイマー有効化
                    }
                    else
                    {
                        //複数画面がある場合
                        bool isSplit = false;
                        // Index 0 is skipped. A display counts as split when it has more than one
                        // horizontal region or more than one vertical region in its first column.
                        // For example, HSize {960,960} sets isSplit.
                        for (int i = 0; i < fss.Length; i++)
                        {
                            if (i == 0) continue;   //1枚目は判定しない
                            bool isWidthMulti = (fss[i].monInfo.HSize.Length > 1);
                            bool isHeightMulti = false;
                            if ((fss[i].monInfo.VSize != null)
                                && (fss[i].monInfo.VSize[0] != null)
                                && (fss[i].monInfo.VSize[0].Length > 1))
                            {
                                isHeightMulti = true;
                            }
                            if (isWidthMulti || isHeightMulti)
                            {
                                isSplit = true;
                                break;
                            }
                        }
                        // Used after the timer fires to set the primary checkbox, so other split
                        // displays start visible.
                        m_bCheckAvail = isSplit;    //分割されているか

                        // All split forms start fully transparent. Paint raises them to opacity 1
                        // once they are placed.
                        for (int i = 0; i < screencnt; i++)
                        {
                            if (i == primaryIdxT)
                            {
                                fss[i].checkBox1_Show(true);	//プライマリのcheckBox1表示
                                fss[i].Opacity = 0;		        //プライマリの透明度 0～1
                            }
                            else
                            {
                                fss[i].checkBox1_Show(false);   //プライマリ以外のcheckBox1非表示
                                fss[i].Opacity = 0;		        //プライマリ以外の透明度 0～1
                            }
                        }

                        //プライマリを左上に持ってくるために並び替え（プロファイルの設定順番に並び変え）
                        SortMonInfo();

                        // The timer defers the placement of the split forms to the first Paint
                        // after construction.
                        timer1.Interval = 10;       //タイマーイベント処理呼び出し間隔指定
                        timer1.Enabled = true;      //タイマー有効化
                    }
                    // SystemEvents is static and keeps this handler alive until Dispose removes
                    // it.
                    SystemEvents.DisplaySettingsChanged += displaySettingChanged;
                    ResumeLayout();
                }
            }
        }

        /// <summary>OKまたはキャンセルが押されたとき</summary>
        /// <param name="result">ダイアログの結果</param>
        private void NotifyClose(DialogResult result)
        {
            // Only OK copies the edits back. Each form first commits its UI state with
            // UpdateToProfile, and Monitors is then rebuilt in split-form order.
            if (result == DialogResult.OK)
            {
                //各画面の分割情報を取得
                List<ProfileItemType.MonitorType> monInfoList = new List<ProfileItemType.MonitorType>();
                for (int i = 0; i < fss.Length; i++)
                {
                    fss[i].UpdateToProfile();
                    monInfoList.Add(fss[i].monInfo);
                }

                //分割情報を適用
                ProfileItem.Monitors = monInfoList.ToArray();

            }

            //FormSplitScreen画面を閉じる
            if (fss != null)
            {
                for (int i = 0; i < fss.Length; i++)
                {
                    fss[i].Close();
                }
            }

            // The result is set before the backdrops and this form are closed, so the caller of
            // ShowDialog receives it.
            this.DialogResult = result;

            for (int i = 0; i < m_extScreen.Length; i++)
            {
                if (m_extScreen[i] != null)
                {
                    m_extScreen[i].Close();
                }
            }

            this.Close();
        }

        /// <summary>チェック状態が変わったとき</summary>
        /// <param name="bChecked">チェック状態</param>
        private void NotifyChecked(bool bChecked)
        {
            // Only non-primary split forms are shown or hidden. The primary keeps its checkbox
            // visible.
            m_bChecked = bChecked;
            if (true == bChecked)
            {
                for (int i = 0; i < fss.Length; i++)
                {
                    if (primaryIdxT != i)
                    {
                        fss[i].Visible = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < fss.Length; i++)
                {
                    if (primaryIdxT != i)
                    {
                        fss[i].Visible = false;
                    }
                }
            }
        }

        /// <summary>外で閉じるから使っていない</summary>
        private void buttonOK_Click(object sender, EventArgs e) { }

        /// <summary>外で閉じるから使っていない</summary>
        private void buttonCancel_Click(object sender, EventArgs e) { }

        /// <summary>
        /// 背景グラフィック
        /// Form1のOnPaintではなくPaint
        /// </summary>
        /// <remarks>背景の緑と黒</remarks>
        private void FormSplitControl_Paint(object sender, PaintEventArgs e)
        {
            //タイマーイベント後の初回描画時
            if (IsShowSplitScreen == false && fss != null)
            {
                //すべてのForm1をTopMostにして、
                NativeMethods.SetWindowTopmost(this.Handle);

                // Each split form is placed over its screen's working area, so the taskbar stays
                // uncovered. It is put above this form and made topmost. At this point only the
                // primary becomes opaque.
                for (int i = 0; i < fss.Length; i++)
                {
                    Screen srn = Screen.AllScreens[i];
                    NativeMethods.SetWindowPos(fss[i].Handle, this.Handle, srn.WorkingArea.Left, srn.WorkingArea.Top, srn.WorkingArea.Width, srn.WorkingArea.Height, NativeMethods.SetWindowPosFlags.SWP_SHOWWINDOW);
                    // Form1の実体を見せるところは、プライマリだけにする。
                    if (true == Screen.AllScreens[i].Primary)
                    {
                        fss[i].Show();
                        fss[i].Opacity = 1;
                    }
                    NativeMethods.SetWindowTopmost(fss[i].Handle);
                }
                // Reset at once, so later repaints skip this setup and only redraw the background.
                IsShowSplitScreen = true;

                //プライマリのform1nのcheckbox1は、２画面目以降が分割されていればチェック、なければ外す
                fss[primaryIdxT].checkBox1_Check(m_bCheckAvail);

                // プライマリ以外は透明度を変更する。
                for (int i = 0; i < fss.Length; i++)
                {
                    if (false == Screen.AllScreens[i].Primary)
                    {
                        fss[i].Opacity = 1;
                    }
                }
            }

            // Drawing uses CreateGraphics rather than e.Graphics. The graphics object is disposed
            // in finally even if a fill throws.
            Graphics g = this.CreateGraphics();
            try
            {
                //ブラシの作成
                Brush b1 = new SolidBrush(Color.Black);
                Brush b2 = new SolidBrush(Color.Green);
                // Screens without a taskbar are filled black. Otherwise only the strips between
                // the bounds and the working area are filled green, which TransparencyKey makes
                // see-through. For example, on a 1920x1080 screen with a 1040-high working area,
                // the strip is y=1040 with height 40.
                foreach (Screen screen in Screen.AllScreens)
                {
                    //スクリーンのサイズと作業領域の差異がない場合
                    if (screen.Bounds == screen.WorkingArea)
                    {
                        g.FillRectangle(b1, screen.Bounds);
                    }
                    else
                    {

                        //タスクバーの左、上、右、下の場合
                        if (screen.Bounds.Left < screen.WorkingArea.Left) //左
                        {
                            //描画領域
                            g.FillRectangle(b2, new Rectangle(screen.Bounds.Location, new Size(screen.WorkingArea.Left - screen.Bounds.Left, screen.Bounds.Height)));
                        }
                        if (screen.Bounds.Top < screen.WorkingArea.Top) //上
                        {
                            g.FillRectangle(b2, new Rectangle(new Point(screen.Bounds.X, screen.Bounds.Y), new Size(screen.Bounds.Width, screen.WorkingArea.Top - screen.Bounds.Top)));
                        }
                        if (screen.WorkingArea.Right < screen.Bounds.Right) //右
                        {
                            g.FillRectangle(b2, new Rectangle(new Point(screen.WorkingArea.Right, screen.Bounds.Y), new Size(screen.Bounds.Right - screen.WorkingArea.Right, screen.Bounds.Height)));
                        }
                        if (screen.WorkingArea.Bottom < screen.Bounds.Bottom) //下
                        {
                            g.FillRectangle(b2, new Rectangle(new Point(screen.Bounds.X, screen.WorkingArea.Bottom), new Size(screen.Bounds.Width, screen.Bounds.Bottom - screen.WorkingArea.Bottom)));
                        }
                    }
                }
                b1.Dispose();
                b2.Dispose();
            }
            finally
            {
                if (g != null) ((IDisposable)g).Dispose();
            }
        }

        /// <summary>
        /// ディスプレイ設定変更アクション
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void displaySettingChanged(object sender, EventArgs e)
        {
            // Any display change closes the editor and all backdrops without updating the profile.
            this.Close();
            for (int i = 0; i < m_extScreen.Length; i++)
            {
                if (m_extScreen[i] != null)
                {
                    m_extScreen[i].Close();
                }
            }
        }

        /// <summary>
        /// タイマーのイベント関数
        /// </summary>
        /// <param name="sender">タイマー</param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Disabling the timer first makes the tick run only once. The checkbox is then set to
            // true, and Paint later sets it to the computed split state.
            timer1.Enabled = false;
            fss[primaryIdxT].checkBox1_Check(true);
            IsShowSplitScreen = false;
            this.Invalidate();  //再描画要求を出す
        }

        /// <summary>
        /// Form1の破棄
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Detaching the static SystemEvents handler lets this form be collected after it
                // closes.
                SystemEvents.DisplaySettingsChanged -= displaySettingChanged;
            }
            //FormSplitScreen画面を閉じる
            if (disposing && (fss != null))
            {
                // The split forms are disposed here, along with this form.
                for (int i = 0; i < fss.Length; i++)
                {
                    fss[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// コンポーネントの作成
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSplitControl));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(571, 486);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormSplitControl";
            this.Opacity = 0.6;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FormSplitControl";
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.Green;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormSplitControl_Paint);
            this.ResumeLayout(false);

        }
    }
}
