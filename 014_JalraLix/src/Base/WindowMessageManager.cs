/*
 * Window messages to the program's other instance: PostActiveWindow posts a restore command to the
 * main window of every other process of this program, which brings that window back and makes it
 * the active one.
 */
using System;
using System.Diagnostics;
using Solvimex.Utility.Misc;

namespace JalraLix.Base
{
	/// <summary>
	/// ウィンドウメッセージの送信
	/// </summary>
	public class WindowMessageManager
	{
		private const uint WM_SYSCOMMAND = 0x0112;
		private const int SC_RESTORE = 0xF120;

		private static readonly WindowMessageManager _instance = new WindowMessageManager();

		public static WindowMessageManager Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// 起動中の他のインスタンスのウィンドウをアクティブにする
		/// </summary>
		public void PostActiveWindow()
		{
			Process current = Process.GetCurrentProcess();
			foreach (Process process in Process.GetProcessesByName(current.ProcessName))
			{
				if (process.Id != current.Id && process.MainWindowHandle != IntPtr.Zero)
				{
					NativeMethods.PostMessage(process.MainWindowHandle, WM_SYSCOMMAND, new IntPtr(SC_RESTORE), IntPtr.Zero);
				}
			}
		}
	}
}
