/*
 * On load, binds to the DisplayItemViewModel singleton and registers the main window for
 * device-interface notifications for three interface classes. It also hooks that window's message
 * procedure. A WM_DEVICECHANGE arrival or removal of a device interface makes ConfigurationModel
 * re-read the connected display devices. Registration handles are kept so that Unloaded can
 * unregister each one.
 */
using System;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Collections.Generic;
using Solvimex.Display.Configuration.ViewModel;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Configuration.View
{
	/// <summary>
	/// DisplayItemView.xaml の相互作用ロジック
	/// </summary>
	public partial class DisplayItemView : UserControl
	{
		#region fields
		private DisplayItemViewModel _viewmodel;
		/// <summary>
		/// Each class is registered separately, and each registration that succeeds adds one handle
		/// to _registerhandler.
		/// </summary>
		private readonly Guid[] _guid_displayevents = 
		{
			new Guid(0xE6F07B5F, 0xEE97, 0x4A90, 0xB0, 0x76, 0x33, 0xF5, 0x7B, 0xF4, 0xEA, 0xA7),
			new Guid(0x1AD9E4F0, 0xF88D, 0x4360, 0xBA, 0xB9, 0x4C, 0x2D, 0x55, 0xE5, 0x64, 0xCD),
			new Guid(0x5B45201D, 0xF2F2, 0x4F3B, 0x85, 0xBB, 0x30, 0xFF, 0x1F, 0x95, 0x35, 0x99)
		};
		private List<IntPtr> _registerhandler = new List<IntPtr>();
		private HwndSource _hooksource;

		private readonly IntPtr DBT_DEVICEARRIVAL = new IntPtr(0x8000);
		private readonly IntPtr DBT_DEVICEREMOVECOMPLETE = new IntPtr(0x8004);

		#endregion


		#region constructor
		public DisplayItemView()
		{
			InitializeComponent();

			Loaded += DisplayItemView_Loaded;
			Unloaded += DisplayItemView_Unloaded;
		}

		#endregion

		#region handlers
		private void DisplayItemView_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			_viewmodel = DisplayItemViewModel.Instance;
			DataContext = _viewmodel;

			//親ウィンドウのハンドルを取得
			HwndSource source = HwndSource.FromHwnd(
				(new WindowInteropHelper(System.Windows.Application.Current.MainWindow)).Handle);

			// ウィンドウズメッセージ受信用に構造体を登録
			var di = new Solvimex.Utility.Misc.NativeMethods.DEV_BROADCAST_DEVICEINTERFACE();
			// The device type is set once and the same structure is reused for every class; only
			// the GUID changes per pass.
			di.dbcc_devicetype = Solvimex.Utility.Misc.NativeMethods.DBT_DEVTYP_DEVICEINTERFACE;
			

			foreach (var guid in _guid_displayevents)
			{
				di.dbcc_classguid = guid;
				// dbcc_size must hold the marshaled structure size, and the same value sizes the
				// unmanaged buffer handed to the system.
				di.dbcc_size = Marshal.SizeOf(di);

				IntPtr buf = Marshal.AllocHGlobal(di.dbcc_size);
				Marshal.StructureToPtr(di, buf, true);

				// A failed registration returns IntPtr.Zero and is skipped without a retry, so
				// some classes may go unwatched.
				IntPtr h = NativeMethods.RegisterDeviceNotification(source.Handle, buf, NativeMethods.DEVICE_NOTIFY_WINDOW_HANDLE);
				Marshal.FreeHGlobal(buf);

				//登録が成功したことを確認
				if (h != IntPtr.Zero)
				{
					_registerhandler.Add(h);
				}
			}

			// ウィンドウズメッセージハンドラの登録
			source.AddHook(WndProc);
			_hooksource = source;

			// モデルの更新
			_viewmodel.RaiseEventIfUpdated();
		}

		private void DisplayItemView_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			foreach (var h in _registerhandler)
			{
				NativeMethods.UnregisterDeviceNotification(h);
			}

			_registerhandler.Clear();

			if (_hooksource != null)
			{
				_hooksource.RemoveHook(WndProc);
				_hooksource = null;
			}
		}

		#endregion

		#region private method
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case NativeMethods.WM_DEVICECHANGE:
					if (wParam == DBT_DEVICEARRIVAL || wParam == DBT_DEVICEREMOVECOMPLETE)
					{
						// lParam points at a broadcast header, which is read first so that only
						// device-interface broadcasts trigger a refresh.
						NativeMethods.DEV_BROADCAST_HDR di =
							(NativeMethods.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(NativeMethods.DEV_BROADCAST_HDR));

						if (di.dbch_DeviceType == NativeMethods.DBT_DEVTYP_DEVICEINTERFACE)
						{
                            Solvimex.Display.Configuration.Model.ConfigurationModel.Instance.UpdateConnectedDisplayDevices();
                            LogHelper.Write("Device Arraival / Removal");
                        }
					}
					break;
			}

			// handled is left false, so the message still reaches other hooks and default
			// processing.
			return IntPtr.Zero;
		}
		#endregion

	}

}
