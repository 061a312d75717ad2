/*
 * A confirmation dialog with a countdown, centered on the application's main window. It shows the
 * remaining seconds on each one-second tick and treats a timeout like Cancel (DialogResult false),
 * while OK sets true. DialogResult can be set only when the window was opened with ShowDialog;
 * otherwise WPF throws InvalidOperationException.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Configuration
{
	/// <summary>
	/// MessageBoxWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MessageBoxWindow : Window
	{
		#region fields
		private int _nowtime = 0;
		private int _countdown = 15;
		private DispatcherTimer _dispatchTimer;
		private DelegateCommand _OKCommand;
		private DelegateCommand _CancelCommand;
		#endregion

		#region constructor
		public MessageBoxWindow(int countdown = 15)
		{
			InitializeComponent();
			Title = Properties.Resources.Plugin_Caption;

			// メインウィンドウの中央に配置
			Left = Application.Current.MainWindow.Left + Application.Current.MainWindow.Width / 2 - this.Width / 2;
			// Uses the fixed 400×165 size from the XAML, and requires
			// Application.Current.MainWindow to exist.
			Top = Application.Current.MainWindow.Top + Application.Current.MainWindow.Height / 2 - this.Height / 2;

			// The argument replaces the field's default of 15 seconds.
			_countdown = countdown;

			Loaded += MessageBoxWindow_Loaded;
			this.Closed += MessageBoxWindow_Closed;
		}
		#endregion

		#region event handler
		private void MessageBoxWindow_Closed(object sender, EventArgs e)
		{
			if (_dispatchTimer != null)
			{
				_dispatchTimer.Stop();
			}
		}

		private void MessageBoxWindow_Loaded(object sender, RoutedEventArgs e)
		{
			_dispatchTimer = new DispatcherTimer(DispatcherPriority.Normal);
			_dispatchTimer.Interval = new TimeSpan(0, 0, 1);
			_dispatchTimer.Tick += dispatcherTimer_Tick;
			_dispatchTimer.Start();

			// Setting DataContext to this lets the OKCommand and CancelCommand bindings resolve.
			DataContext = this;
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			_nowtime++;
			// The text stays empty until the first tick. Example: with 15, the first tick shows
			// "14" and the fifteenth shows "0" just before the window closes.
			MessageCountdown.Text = string.Format("{0}", _countdown - _nowtime);

			// 時間切れの場合はキャンセル扱い
			if (_nowtime >= _countdown)
			{
				_dispatchTimer.Stop();
				DialogResult = false;
				Close();
			}
		}
		#endregion

		#region Commands
		/// <summary>
		/// OKコマンドを取得します。
		/// </summary>
		public DelegateCommand OKCommand
		{
			get
			{
				if (_OKCommand == null)
				{
					_OKCommand = new DelegateCommand(DoOK, canDoOk);
				}

				return _OKCommand;
			}
		}

		private bool canDoOk()
		{
			return true;
		}

		private void DoOK()
		{
			DialogResult = true;
			Close();
		}

		/// <summary>
		/// キャンセルコマンドを取得します。
		/// </summary>
		public DelegateCommand CancelCommand
		{
			get
			{
				if (_CancelCommand == null)
				{
					_CancelCommand = new DelegateCommand(DoCancel, canDoCancel);
				}

				return _CancelCommand;
			}
		}

		private bool canDoCancel()
		{
			return true;
		}

		private void DoCancel()
		{
			DialogResult = false;
			Close();
		}
		#endregion
	}
}
