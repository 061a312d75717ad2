/*
 * Builds a two-line toast and decides whether it should appear at all. Initalize must run first:
 * it fills the caption, picks the mode and debug flag from the arguments, applies the opt-out and
 * new-connector checks from DisplayTools, and returns false to suppress the toast. ToastActivate
 * relies on the mode chosen there to either launch the configuration tool or show the warning
 * dialog. The culture set by ChangeCulture is passed to both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Solvimex.Display.ConfigurationNotify.Properties;
using Solvimex.Display.MessageWindow.Base;
using Solvimex.Display.MessageWindow.Defines;
using Solvimex.Utility.Notification;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace Solvimex.Display.ConfigurationNotify.Model
{
	public class ConfigurationNotifyModel : INotificationModel
	{

		/// <summary>
		/// Stays null until ChangeCulture is called, and then the tool is launched without a locale
		/// argument.
		/// </summary>
		private CultureInfo _cultureino = null;

		private bool _isdebug = false;

		private XmlDocument _xml = null;
		public XmlDocument XML { get { return _xml; } }

		public string Name
		{
			get { return "Configuration"; }
		}

		public string NameSpace
		{
			get { return "Solvimex.Display"; }
		}

		#region 通知モード


		private NotifyMode _notifymode = NotifyMode.Configuration;

		private enum NotifyMode
		{
			Configuration,
			Warning
		}

		#endregion

		public void ChangeCulture(CultureInfo ci)
		{
			Resources.Culture = ci;
			this._cultureino = ci;
		}

		public bool Initalize(string[] args)
		{
			// The ToastText02 template has two text elements: the first takes the caption, and the
			// second takes the message added at the end of this method.
			_xml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText02);
			XmlNodeList nodes = _xml.GetElementsByTagName("text");
			nodes[0].AppendChild(_xml.CreateTextNode(Resources.Plugin_Caption));
			
			string msg = string.Empty;

			if (args != null)
			{
				foreach (string arg in args)
				{
					// Arguments are matched case-insensitively, later ones override earlier ones,
					// and unknown ones are ignored. For example, "warn conf" ends in Configuration
					// mode.
					switch (arg.ToLower())
					{
					case "warn":			// 通知モード(外部出力禁止端子警告)
						_notifymode = NotifyMode.Warning;
						break;
					case "conf":			// 通知モード(構成変更)
						_notifymode = NotifyMode.Configuration;
						break;
					case "debug":
						_isdebug = true;
						break;
					default:
						break;
					}
				}

			}

			switch (_notifymode)
			{
			case NotifyMode.Configuration:

				// 通知されなくする設定ならfalse
				if (_isdebug == false)
				{
					// Debug mode skips every check. The opt-out is tested first, and because of
					// short-circuiting, IsNewConnectorAvailable is called only when always-show is
					// off, so with always-show set, new paths are not recorded.
					if (DisplayTools.IsDisappearConfigurationMessage())
					{
						return false;
					}

					// 新しい端子がないならfalse(ただし常に通知する設定なら判定をスルー)
					if ((DisplayTools.IsAlwaysShowConfigurationMessage() == false) && (DisplayTools.IsNewConnectorAvailable() == false))
					{
						return false;
					}
				}
				msg = Resources.Toast_Configuration;
				break;

			case NotifyMode.Warning:
				if (_isdebug == false)
				{
					// 警告を表示しない設定にされていたらfalse
					if (DisplayTools.IsDisappearWarningMessage())
					{
						return false;
					}
				}
				// Only the warning toast is given the long display duration.
				msg = Resources.Toast_Warning;

				// トーストの表示を継続させる
				IXmlNode toast = _xml.SelectSingleNode("/toast");
				((XmlElement)toast).SetAttribute("duration", "long");
				
				break;
			}

			// メッセージを最後に設定
			nodes[1].AppendChild(_xml.CreateTextNode(msg));

			// A true result means the caller should show the prepared XML.
			return true;
		}

		#region Activateメソッド

		public void ToastActivate(ToastNotification sender, Object args)
		{

			switch (_notifymode)
			{
			case NotifyMode.Configuration:
				LaunchDisplayConfiguration();
				break;
			case NotifyMode.Warning:
				// An empty result is passed to the dialog as is, except in debug mode, where
				// sample groups replace it.
				List<List<DisplayDevice>> displayDevices = DisplayTools.GetExculusivePorts();
				if (_isdebug)
				{
					if ((displayDevices == null) || (displayDevices.Count <= 0))
					{
						displayDevices = new List<List<DisplayDevice>>();

						List<DisplayDevice> d = new List<DisplayDevice>();
						d.Add(DisplayDevice.DISPLAYPORT);
						d.Add(DisplayDevice.HDMI);
						d.Reverse();

						List<DisplayDevice> d2 = new List<DisplayDevice>();
						d2.Add(DisplayDevice.DISPLAYPORT);
						d2.Add(DisplayDevice.DVI);
						d2.Add(DisplayDevice.ANALOGRGB);
						d2.Reverse();

						displayDevices.Add(d);
						displayDevices.Add(d2);
						// After the reversals the sample reads [[ANALOGRGB, DVI, DISPLAYPORT],
						// [HDMI, DISPLAYPORT]], matching the descending order GetExculusivePorts
						// produces.
						displayDevices.Reverse();
					}
				}
				// ShowDialog is modal, so the activation handler does not return until the dialog
				// closes.
				ShowWarnMsgDialog(displayDevices);
				break;
			default:
				break;
			}

		}

		/// <summary>
		/// The only member that touches WPF types, so that the Configuration path of ToastActivate also runs where
		/// WPF is absent (Mono).
		/// </summary>
		private void ShowWarnMsgDialog(List<List<DisplayDevice>> displayDevices)
		{
			WarnMsgDialogProxy.GetWarnMsgDialog(displayDevices, this._cultureino).ShowDialog();
		}
		#endregion

		#region Dismissedメソッド

		public void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs args)
		{
		}

		#endregion

		#region Failedメソッド

		public void ToastFailed(ToastNotification sender, ToastFailedEventArgs args)
		{
		}

		#endregion

		/// <summary>
		/// 画面の設定を起動
		/// </summary>
		private void LaunchDisplayConfiguration()
		{
			//exeと同じフォルダか親フォルダにあるか調べる
			String CurrentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The tool is looked for beside this assembly first and then in the parent folder. If
			// it is found in neither, nothing is launched.
			String JalraLixPath = Path.Combine(CurrentDir, "JalraLix.exe");

			if (!File.Exists(JalraLixPath))
			{
				DirectoryInfo ParentDir = Directory.GetParent(CurrentDir);
				JalraLixPath = Path.Combine(ParentDir.FullName, "JalraLix.exe");

				if (!File.Exists(JalraLixPath))
				{
					return;	//起動してもどうしようもないので
				}
			}

			using (Process proc = new Process())
			{
				proc.StartInfo.FileName = JalraLixPath;
				proc.StartInfo.Arguments = "/launch Solvimex.Display.Configuration";
				if (_cultureino != null)
				{
					// The locale is the two-letter language code, for example " /locale ja".
					proc.StartInfo.Arguments += string.Format(" /locale {0}", this._cultureino.TwoLetterISOLanguageName);
				}
				// Disposing the Process object after Start only releases the handle; the launched
				// tool keeps running and is not waited for.
				proc.Start();
			}
		}

	}
}
