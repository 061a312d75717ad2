/*
 * The first instance's end of the IPC: the first use of Instance opens the session's IPC port and
 * publishes a RemoteDataInfo on it; AddHandler hands each received message to the handler.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace JalraLix.Base
{
	/// <summary>
	/// メッセージの受信側
	/// </summary>
	public class RemoteDataServer
	{
		private static RemoteDataServer _instance;

		private readonly RemoteDataInfo _info = new RemoteDataInfo();

		public static RemoteDataServer Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RemoteDataServer(RemoteDataInfo.DefaultPortName);
				}
				return _instance;
			}
		}

		public RemoteDataServer(string portName)
		{
			IDictionary properties = new Hashtable();
			properties["name"] = "RemoteDataServer." + portName;
			properties["portName"] = portName;
			ChannelServices.RegisterChannel(new IpcServerChannel(properties, null), false);
			RemotingServices.Marshal(_info, RemoteDataInfo.ObjectName, typeof(RemoteDataInfo));
		}

		/// <summary>
		/// 受信したメッセージを受け取るハンドラを追加する
		/// </summary>
		public void AddHandler(Action<RemoteDataInfo.RemoteDataInfoEventArg> handler)
		{
			_info.Received += handler;
		}
	}
}
