/*
 * Hosts the application's main window: it keeps a fixed 859×488 design area fitted to the monitor,
 * lets the user drag the window, and reacts to remote events and scrollbar changes. On load it
 * attaches the view model, sizes the window, subscribes to remote events and watches scrollbar
 * visibility. Sizing turns the design size into device pixels, centers or clamps the window in the
 * working area with native calls, and then sets the viewbox size to match. The view model field is
 * null until Loaded runs, and the pixel transformer is rebuilt whenever the display settings
 * change.
 */
namespace JalraLix
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Solvimex.Utility.Misc;
    using JalraLix.Base;
    using JalraLix.Properties;
    using JalraLix.ViewModel;
    using System.Windows.Forms;
    using System.Windows.Controls.Primitives;
    using Solvimex.Utility.View.Misc;
    using Microsoft.Win32;

    public partial class MainWindow : Window
    {
        #region Private メンバ変数

        /// <summary>
        /// ViewModel
        /// </summary>
        private MainWindowViewModel _viewmodel;

        /// <summary>
        /// ピクセル操作用
        /// </summary>
        private PixelScaleTransformer pixelScaleTransformer;

        #endregion

        #region ctor

        public MainWindow()
        {
            InitializeComponent();

            // This transformer is replaced in SystemEvents_DisplaySettingsChanged, so later
            // WpfToDevice and DeviceToWpf conversions use the new display settings.
            this.pixelScaleTransformer = new PixelScaleTransformer(this);

            this.MouseLeftButtonDown += new MouseButtonEventHandler(this.Drag_MouseLeftButtonDown);
            // Clicks on the content area go through a separate handler, so the current content
            // object can block dragging.
            this.MainContents.MouseLeftButtonDown += new MouseButtonEventHandler(this.Drag_MouseLeftButtonDownForContent);
            this.contentObj.MouseLeftButtonDown += new MouseButtonEventHandler(this.Drag_MouseLeftButtonDownForContent);
            this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
            // Closing the window shuts down the whole application, not just this window.
            this.Closed += this.MainWindow_Closed;
            this.Title = Properties.Resources.App_Name;    // タイトルをリソースから取得し、再設定

            this.DataContext = null;            // ViewModelの初期化で設定する
            // This is a static, system-wide event, so display changes made while the window is
            // open start a full re-layout.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        #endregion // ctor

        #region Closed

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            LogHelper.Write("MainWindow Closed");
            System.Windows.Application.Current.Shutdown();
        }

        #endregion

        #region ドラッグ移動に関する処理

        /// <summary>
        /// ウィンドウ移動用ドラッグ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drag_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            LogHelper.Write("DragMove");
            try
            {
                // WPF's DragMove throws InvalidOperationException when the left button is no
                // longer pressed; that case is only logged.
                this.DragMove();
            }
            catch (InvalidOperationException ioe)
            {
                LogHelper.Write(ioe.Message);
            }
        }

        /// <summary>
        /// コンテント用ドラッグ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Drag_MouseLeftButtonDownForContent(Object sender, MouseButtonEventArgs e)
        {

            LogHelper.Write("DragMove");
            try
            {
                // Content opts out of dragging by exposing a property named IsDisableDragMove that
                // returns true. A null content object, a missing property, or a null or non-bool
                // value all fall through to DragMove.
                if(_viewmodel.ContentObject != null)
                {
                    Type t = _viewmodel.ContentObject.GetType();
                    System.Reflection.PropertyInfo prop = t.GetProperty("IsDisableDragMove");
                    if (prop != null)
                    {
                        bool? result = prop.GetValue(_viewmodel.ContentObject) as bool?;
                        if(result.HasValue)
                        {
                            if (result.HasValue && result == true)
                            {
                                return;
                            }
                        }
                    }
                } 

                this.DragMove();
            }
            catch (InvalidOperationException ioe)
            {
                LogHelper.Write(ioe.Message);
            }
        }

        #endregion

        #region ウィンドウ/解像度チェンジイベント

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                //解像度調整のタイミングがわからない為、一度ウィンドウサイズを変えるようにして調整させる
                this.Width += 1;
                this.Width -= 1;
                this.MaxWidth += 1;
                this.MaxWidth -= 1;
                
                //ウィンドウ位置やサイズ再設定を行う
                this.pixelScaleTransformer = new PixelScaleTransformer(this);
                // Runs after the transformer is rebuilt, so the size and position are recomputed
                // against the new scale.
                resizeWindow();
                
            }
            catch (Exception ex)
            {
                // Any failure while adjusting is only logged, so a display change never throws out
                // of this handler.
                LogHelper.Write(ex.Message);
            }
            
        }

        /// <summary>
        /// ウィンドウ再配置/再サイズ
        /// </summary>
        private void resizeWindow()
        {
            // The design size is converted to device pixels because MoveWindow works in physical
            // pixels. For example, if the transformer's factor were 1.5, the result would be
            // 1288×732 after truncation to int.
            Point wpfPoint = this.pixelScaleTransformer.WpfToDevice(new Point(859, 488));

            //ウィンドウ位置とサイズ調整を行う
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Item1 is true only when the requested size had to be clamped to the working area;
            // Item2 and Item3 then hold the clamped pixel size.
            Tuple<bool, int, int> result = WrapResizeWindow(handle, (int)wpfPoint.X, (int)wpfPoint.Y);
        
            //サイズ等に変更がある場合はデバイスピクセルにて設定する。
            if (result.Item1)
            {
                // When clamped, the size is converted back to WPF units and the viewbox is pinned
                // top-left at that size, so the content shrinks to fit the smaller window.
                Point devPoint = this.pixelScaleTransformer.DeviceToWpf(new Point(result.Item2, result.Item3));
                this.mainVB.Width = devPoint.X;
                this.mainVB.Height = devPoint.Y;
                this.mainVB.MinWidth = devPoint.X;
                this.mainVB.MinHeight = devPoint.Y;
                this.mainVB.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                this.mainVB.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            }
            else
            {

                // When nothing was clamped, the viewbox keeps the design size and is centered.
                this.mainVB.Width = 859;
                this.mainVB.Height = 488;
                this.mainVB.MinWidth = 859;
                this.mainVB.MinHeight = 488;
                this.mainVB.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                this.mainVB.VerticalAlignment = System.Windows.VerticalAlignment.Center;
        }
        }
        /// <summary>
        /// ウィンドウ再配置/再サイズ(地デジリモコン用)
        /// </summary>
        public static Tuple<bool,int,int> WrapResizeWindowByHeight(IntPtr handle, int width, int height)
        {
            //ウィンドウハンドルが存在しない場合は何もしない
            if (handle == IntPtr.Zero)
            {
                // A zero handle returns (false, 0, 0) and makes no native call.
                return new Tuple<bool, int, int>(false, 0, 0);
            }

            //変更対象となるウィンドウの情報を取得する
            NativeMethods.RECT windowRect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(handle, out windowRect);
            // The monitor is chosen by where the window's center would be if it kept its current
            // top-left but had the requested size. For example, a window at (100,50) with a
            // requested size of 800×600 gives the point (500,350).
            System.Drawing.Point point = new System.Drawing.Point(windowRect.left + (width / 2), windowRect.top + (height / 2));

            //変更先の座標/サイズ調整用に作業領域の情報を取得する
            var workingArea = System.Windows.Forms.Screen.GetWorkingArea(point);

            bool isAdjustment = false;
            // The default position centers the requested size. With a working area at Top 0 and
            // Height 1040, a height of 600 gives locateY = 0 + 520 − 300 = 220.
            int locateY = (int)(workingArea.Top + (workingArea.Height / 2) - (height / 2));
            int locateX = (int)(workingArea.Left + (workingArea.Width / 2) - (width / 2));

            //指定されたサイズが作業領域より大きい場合は調整する。
            if(height > workingArea.Height)
            {
                // Width is checked only inside the height branch. A window that is too wide but
                // has a fitting height returns false and is not moved.
                isAdjustment = true;
                // An overflowing height pins the window to the top of the working area. X stays
                // centered on the original width unless the width overflows too.
                locateY = (int)workingArea.Top;
                height = workingArea.Height;

                if (width > workingArea.Width)
                {
                    locateX = (int)workingArea.Left;
                    width = workingArea.Width;
                }
            }

            //座標の更新がある場合には指定した座標/サイズに更新する
           
                if (isAdjustment && handle != IntPtr.Zero && width > 0 && height > 0)
                {
                    // The window moves only when something was clamped. Otherwise the computed
                    // position is discarded.
                    NativeMethods.MoveWindow(handle, locateX, locateY, width, height, true);
                }
            

            //戻り値に寄って座標を調整した場合の調整後のサイズを渡す。
            return new Tuple<bool, int, int>(isAdjustment, width, height);
        }

        /// <summary>
        /// ウィンドウ再配置/再サイズ
        /// </summary>
        public static Tuple<bool, int, int> WrapResizeWindow(IntPtr handle, int width, int height)
        {
            //ウィンドウハンドルが存在しない場合は何もしない
            if (handle == IntPtr.Zero)
            {
                // As in the height variant, a zero handle returns zeros and nothing is moved.
                return new Tuple<bool, int, int>(false, 0, 0);
            }

            //変更対象となるウィンドウの情報を取得する
            NativeMethods.RECT windowRect = new NativeMethods.RECT();
            NativeMethods.GetWindowRect(handle, out windowRect);
            System.Drawing.Point point = new System.Drawing.Point(windowRect.left + (width / 2), windowRect.top + (height / 2));

            //変更先の座標/サイズ調整用に作業領域の情報を取得する
            var workingArea = System.Windows.Forms.Screen.GetWorkingArea(point);

            bool isAdjustment = false;

            //指定されたサイズが作業領域より大きい場合は調整する。
            if (height > workingArea.Height)
            {
                // Height and width are clamped independently, and either one sets the flag.
                isAdjustment = true;
                height = workingArea.Height;
            }
            if (width > workingArea.Width)
            {
                isAdjustment = true;
                width = workingArea.Width;
            }
            // The position is computed after clamping, so a clamped dimension starts at the
            // working-area edge. For example, with a 1920×1040 area at (0,0) and a request of
            // 1288×1200: height becomes 1040, locateY = 0, and locateX = 960 − 644 = 316.
            int locateY = (int)(workingArea.Top + (workingArea.Height / 2) - (height / 2));
            int locateX = (int)(workingArea.Left + (workingArea.Width / 2) - (width / 2));

            //作業領域の中央に指定した座標/サイズで配置する
                if (handle != IntPtr.Zero && width > 0 && height > 0)
                {
                    // Unlike the height variant, this moves the window on every call, re-centering
                    // it even when no clamping occurred.
                    NativeMethods.MoveWindow(handle, locateX, locateY, width, height, true);
                }

            //戻り値に寄って座標を調整した場合の調整後のサイズを渡す。
            return new Tuple<bool, int, int>(isAdjustment, width, height);
        }

        #endregion

        #region ウィンドウ操作に関するイベント

        /// <summary>
        /// MainWindowロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //ViewModel を取得し、バインディング登録を行う
            this._viewmodel = MainWindowViewModel.Instance;

            // Bindings resolve only from here, because the constructor leaves DataContext null.
            this.DataContext = this._viewmodel;

            // Sizing runs in Loaded, when the window handle that WrapResizeWindow needs is already
            // available.
            this.resizeWindow();

            // -- くりっけ　イベント(TVREMOTEから呼ばれる)
            RemoteDataServer.Instance.AddHandler(this.OnTrance);


            // -- スクロールバーの表示状態の変化を監視する
            var vew = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedHorizontalScrollBarVisibilityProperty, typeof(ScrollViewer));
            // The computed scrollbar visibilities are watched through property descriptors. Both
            // handlers call the same recompute.
            vew.AddValueChanged(this.MainContentsScrollViewer, this.HorizontalScrollBarIsChanged);
            var vev = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer));
            vev.AddValueChanged(this.MainContentsScrollViewer, this.VerticalScrollBarIsChanged);
        }

        private void ScrollBarIsChanged()
        {
            // Panning follows the visible scrollbars: both visible gives Both, only horizontal
            // gives HorizontalFirst, only vertical gives VerticalFirst, and neither gives None.
            if (this.MainContentsScrollViewer.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible && this.MainContentsScrollViewer.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                this.MainContentsScrollViewer.PanningMode = System.Windows.Controls.PanningMode.Both;
            }
            else if (this.MainContentsScrollViewer.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                this.MainContentsScrollViewer.PanningMode = System.Windows.Controls.PanningMode.HorizontalFirst;
            }
            else if (this.MainContentsScrollViewer.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                this.MainContentsScrollViewer.PanningMode = System.Windows.Controls.PanningMode.VerticalFirst;
            }
            else
            {
                this.MainContentsScrollViewer.PanningMode = System.Windows.Controls.PanningMode.None;
            } 
        }

        private void VerticalScrollBarIsChanged(object sender, EventArgs e)
        {
            ScrollBarIsChanged();
        }

        private void HorizontalScrollBarIsChanged(object sender, EventArgs e)
        {
            ScrollBarIsChanged();
        }

        /// <summary>
        /// Via start tablet exe
        /// </summary>
        /// <param name="e"></param>
        private void OnTrance(RemoteDataInfo.RemoteDataInfoEventArg e)
        {
            // The raw mode is cast to the enum. Values other than 0 and 1 reach default and are
            // ignored.
            RemoteEventMode mode = (RemoteEventMode)e.Mode;
            switch (mode)
            {
                case RemoteEventMode.ActiveWindow:
                    LogHelper.Write("ActiveWindow Event");
                    // The work is queued on the window's dispatcher with BeginInvoke, so it runs
                    // on the UI thread and this handler does not wait for it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.WindowState = WindowState.Normal;
                        this.Activate();
                        // Setting Topmost to true and then false raises the window to the front
                        // without leaving it always on top.
                        Topmost = true;
                        Topmost = false;
                        this.Focus();
                    }));
                    break;
                case RemoteEventMode.ActiveMenu:
                    LogHelper.Write("ActiveMenu Event");
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (this._viewmodel != null)
                        {
                            // The remote message is passed as-is to the view model to choose the
                            // menu item.
                            this._viewmodel.SelectItem(e.Message);
                        }
                    }));
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region ボタン

        //ウィンドウ最小化・終了
        private void ButtonMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The close button shuts down the application directly, the same result as the Closed
            // handler.
            System.Windows.Application.Current.Shutdown();
        }

        #endregion

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // The raw wheel delta becomes the offset change, so a standard 120-unit notch scrolls
            // 120 units. A positive delta, from wheeling up, decreases the offset.
            var scrollViewer = (ScrollViewer)sender;
            //見やすい
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);            
            // Marking the event handled stops the ScrollViewer's default wheel scrolling, so only
            // this offset change applies.
            e.Handled = true;
        }

    }
}
