/*
 * Shows a display name in large text on one screen and closes it after a few seconds. The
 * constructor picks the Screen whose Bounds top-left equals (x, y) exactly, and with no match the
 * window closes as soon as it loads. On load it centers itself in that screen's working area,
 * converting device pixels to WPF units, then starts a one-second timer that closes it after
 * _countdown ticks.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Screen = System.Windows.Forms.Screen;

namespace Solvimex.Display.Configuration
{
    /// <summary>
    /// IdentifyWindow.xaml の相互作用ロジック
    /// </summary>
	public partial class IdentifyWindow : Window
	{
		#region fields
		private int _nowtime = 0;
		/// <summary>
		/// Three one-second ticks, so the window stays open about three seconds.
		/// </summary>
		private int _countdown = 3;
		private bool _isdisplay;
		private Screen _screen;
		private DispatcherTimer _dispatchTimer;
		#endregion

		#region constructor
		public IdentifyWindow(int x, int y, string displayname)
		{
			InitializeComponent();
			_displayTextBlock.Text = displayname;

			foreach (Screen s in Screen.AllScreens)
			{
				var r = s.Bounds;
				if (r.Left == x)
				{
					if (s.Bounds.Top == y)
					{
						_screen = s;
						_isdisplay = true;
						break;
					}
				}
			}

			Loaded += IdentifyWindow_Load;
			this.Closed += IdentifyWindow_Close;
		}

		private void IdentifyWindow_Close(object sender, System.EventArgs e)
		{
			// Stops the timer when the window is closed some other way, so a pending tick cannot
			// call Close on a closed window.
			if (_dispatchTimer != null)
			{
				_dispatchTimer.Stop();
			}
		}
		#endregion

		#region event handler
		private void IdentifyWindow_Load(object sender, RoutedEventArgs e)
		{
			var pTrans = new Solvimex.Utility.View.Misc.PixelScaleTransformer(this);

			if (!_isdisplay)
			{
				Close();
				return;
			}

			// Screenの座標系からWPFに座標系に変換。
			// 経験上、一つ目のディスプレイが0, 0の時のみ、下記の方法で計算し、移動先の位置を求めることが出来る。
			// 上記の条件を外れた時は、あっていない。
			var p1 = pTrans.DeviceToWpf(new Point(_screen.WorkingArea.Left, _screen.WorkingArea.Top));
			var p2 = pTrans.DeviceToWpf(new Point(_screen.WorkingArea.Width, _screen.WorkingArea.Height));
			// Example: p1 = (0, 0), p2 = (1920, 1040) and ActualWidth 300 give Left = 0 + 960 -
			// 150 = 810.
			this.Left = p1.X + (p2.X/2) - this.ActualWidth/2;
			this.Top = p1.Y + (p2.Y/2) - this.ActualHeight/2;

			_dispatchTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_dispatchTimer.Interval = new System.TimeSpan(0, 0, 1);
			_dispatchTimer.Tick +=dispatcherTimer_Tick;
			_dispatchTimer.Start();
		}

		private void dispatcherTimer_Tick(object sender, System.EventArgs e)
		{
			_nowtime++;

			if (_nowtime >= _countdown)
			{
				_dispatchTimer.Stop();
				Close();
			}
		}
		#endregion

	}
}
