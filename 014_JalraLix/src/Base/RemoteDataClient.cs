/*
 * A second instance's end of the IPC: SendMessage hands a number and a text to the first
 * instance's RemoteDataInfo. The first instance reads the number as RemoteEventMode, so EventsId
 * takes its values from there. Without a first instance listening, the failure is logged.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using Solvimex.Utility.Misc;

namespace JalraLix.Base
{
	/// <summary>
	/// メッセージの送信側
	/// </summary>
	public class RemoteDataClient
	{
		/// <summary>
		/// 送るメッセージの種類
		/// </summary>
		public enum EventsId
		{
			//二重起動 (ウィンドウをアクティブにする)
			Duplicate = RemoteEventMode.ActiveWindow,
			//メニュー切り替え
			Launch = RemoteEventMode.ActiveMenu,
		}

		private static RemoteDataClient _instance;

		private static bool _isregistered = false;

		private readonly string _portName;

		public static RemoteDataClient Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RemoteDataClient(RemoteDataInfo.DefaultPortName);
				}
				return _instance;
			}
		}

		public RemoteDataClient(string portName)
		{
			_portName = portName;
		}

		/// <summary>
		/// 起動中のインスタンスへメッセージを送る
		/// </summary>
		public void SendMessage(int mode, string message)
		{
			try
			{
				if (!_isregistered)
				{
					IDictionary properties = new Hashtable();
					properties["name"] = "RemoteDataClient";
					ChannelServices.RegisterChannel(new IpcClientChannel(properties, null), false);
					_isregistered = true;
				}
				RemoteDataInfo info = (RemoteDataInfo)Activator.GetObject(typeof(RemoteDataInfo), string.Format("ipc://{0}/{1}", _portName, RemoteDataInfo.ObjectName));
				info.SendMessage(mode, message);
				LogHelper.Write("Sent message {0} {1}", mode, message);
			}
			catch (Exception e)
			{
				LogHelper.Write("Cannot send message {0}: {1}", mode, e.Message);
			}
		}
	}
}
