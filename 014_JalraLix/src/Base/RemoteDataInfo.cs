/*
 * The object the first instance publishes over IPC (.NET remoting on an IPC channel): a second
 * instance calls SendMessage on it, and the first instance's handlers receive the message's number
 * (read as RemoteEventMode) and text, on a remoting thread. The port is named for the user's
 * session, as the single-instance mutex is.
 */
using System;
using System.Diagnostics;

namespace JalraLix.Base
{
	/// <summary>
	/// 起動中のインスタンスへ渡すメッセージ
	/// </summary>
	public class RemoteDataInfo : MarshalByRefObject
	{
		/// <summary>
		/// 受信したメッセージ
		/// </summary>
		public class RemoteDataInfoEventArg : EventArgs
		{
			public int Mode { get; private set; }

			public string Message { get; private set; }

			public RemoteDataInfoEventArg(int mode, string message)
			{
				Mode = mode;
				Message = message;
			}
		}

		/// <summary>
		/// 公開するオブジェクトの名前
		/// </summary>
		public const string ObjectName = "RemoteDataInfo";

		/// <summary>
		/// IPC ポート名 (セッションごと)
		/// </summary>
		public static string DefaultPortName
		{
			get { return string.Format("SOLVIMEX_SmartView_Utility.{0}", Process.GetCurrentProcess().SessionId); }
		}

		public event Action<RemoteDataInfoEventArg> Received;

		/// <summary>
		/// メッセージを受信側のハンドラへ渡す
		/// </summary>
		public void SendMessage(int mode, string message)
		{
			Action<RemoteDataInfoEventArg> handler = Received;
			if (handler != null)
			{
				handler(new RemoteDataInfoEventArg(mode, message));
			}
		}

		/// <summary>
		/// プロセスが終わるまで公開を続ける
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
