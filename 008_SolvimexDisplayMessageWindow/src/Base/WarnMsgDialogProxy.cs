/*
 * Entry of the shared-port warning for other assemblies: turns the port groups (one list of
 * connector kinds per group of connectors that share hardware) into the dialog's rows, each
 * connector paired with its caption in the requested culture, and hands back the dialog window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using Solvimex.Display.MessageWindow.Defines;
using Solvimex.Display.MessageWindow.Properties;

namespace Solvimex.Display.MessageWindow.Base
{
	/// <summary>
	/// 排他ポート警告ダイアログの生成
	/// </summary>
	public static class WarnMsgDialogProxy
	{
		/// <summary>
		/// 警告ダイアログを生成する
		/// </summary>
		/// <param name="displayDevices">排他関係にあるポートのグループ</param>
		/// <param name="culture">表示言語(null は現在の UI 言語)</param>
		/// <returns>警告ダイアログ</returns>
		public static Window GetWarnMsgDialog(List<List<DisplayDevice>> displayDevices, CultureInfo culture)
		{
			Resources.Culture = culture;
			var groups = new ObservableCollection<ObservableCollection<KeyValuePair<string, DisplayDevice>>>();
			foreach (List<DisplayDevice> group in displayDevices)
			{
				var items = new ObservableCollection<KeyValuePair<string, DisplayDevice>>();
				foreach (DisplayDevice device in group)
				{
					items.Add(new KeyValuePair<string, DisplayDevice>(
						Resources.ResourceManager.GetString("Port_" + device, culture), device));
				}
				groups.Add(items);
			}
			return new WarnMsgDialog(groups);
		}
	}
}
