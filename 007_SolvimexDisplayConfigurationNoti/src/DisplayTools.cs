/*
 * Decides when the display notifier should speak and what it reports. IsNewConnectorAvailable
 * records every non-internal display path not yet saved, so it returns true once per newly seen
 * connection and false on later calls. The two port methods read the BIOS digital-port groups,
 * where a group with more than one connector is treated as ports sharing hardware. The three flag
 * readers read the same per-user registry key, and a missing key, a missing or non-integer value,
 * or any error counts as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Solvimex.BIOS;
using Solvimex.Display;
using Solvimex.Display.DataType;
using Solvimex.Display.MessageWindow.Defines;

namespace Solvimex.Display.ConfigurationNotify
{
	public class DisplayTools
	{
		#region method

		public static bool IsNewConnectorAvailable()
		{
			// Counts only paths saved by this call, not paths saved earlier.
			int NewConnectorCount = 0;
			using (DisplayManager displayManager = new DisplayManager())
			{
				try
				{
					// Hold is set before enumerating, and the finally block always sets Apply, so
					// the mode is switched back even if enumeration or saving throws.
					displayManager.SetTransaction(TransactionMode.Start);

					DisplayItem availableDisplays = displayManager.GetAvailableDisplays();
					foreach (DisplayPathInfo displayPathInfo in availableDisplays)
					{
						// The built-in panel is never counted as a new connector.
						if ((int)displayPathInfo.OutputConnector == (int)OutputTechnology.INTERNAL)
						{
							continue;
						}

						// The save is attempted only for unsaved paths, and a path counts only
						// when the save returns true. A failed save is not counted, and the path
						// is tried again on the next call.
						if ((displayManager.IsSavedDisplayPathInfo(displayPathInfo) == false) && displayManager.SaveDisplahPathInfo(displayPathInfo))
						{
							NewConnectorCount++;
						}
					}

				}
				finally
				{
					displayManager.SetTransaction(TransactionMode.Stop);
				}
			}
			return (NewConnectorCount > 0);
		}

		/// <summary>
		/// Returns one device list per BIOS group that has more than one connector. The result is
		/// empty when the BIOS lacks support or returns no data.
		/// </summary>
		public static List<List<DisplayDevice>> GetExculusivePorts()
		{
			List<List<DisplayDevice>> displayDevices = new List<List<DisplayDevice>>();

			using (BIOSHandler biosHandler = new BIOSHandler())
			{
				try
				{
					if (biosHandler.IsSupportGetDigitalDisplayPortInfo() == false)
					{
						return displayDevices;
					}

					// デジタル映像ポート情報を取得
					SortedDictionary<int, DigitalDisplayGroupInfo> digitalPortDic = biosHandler.GetDigitalDisplayPortInfo();
					if (digitalPortDic == null)
					{
						return displayDevices;
					}

					// Groupキーをループ
					foreach (KeyValuePair<int, DigitalDisplayGroupInfo> group in digitalPortDic)
					{
						// Connectorキーをループ
						if (group.Value.Connectors.Count > 1)
						{
							// Connectors of any type outside the five mapped below are skipped, so
							// a list can be shorter than the group's connector count, or even
							// empty.
							List<DisplayDevice> d = new List<DisplayDevice>();
							foreach (KeyValuePair<int, DigitalDisplayPortInfo> conn in group.Value.Connectors)
							{
								switch (conn.Value.OutputConnector)
								{
								case OutputTechnology.INTERNAL:
									d.Add(DisplayDevice.INTERNALLCD);
									break;
								case OutputTechnology.HD15:
									d.Add(DisplayDevice.ANALOGRGB);
									break;
								case OutputTechnology.DVI:
									d.Add(DisplayDevice.DVI);
									break;
								case OutputTechnology.HDMI:
									d.Add(DisplayDevice.HDMI);
									break;
								case OutputTechnology.DISPLAYPORT_EXTERNAL:
									d.Add(DisplayDevice.DISPLAYPORT);
									break;
								}
							}
							// Both reversals turn the ascending key order of the sorted
							// dictionaries into descending order. For example, groups 1 and 2 come
							// back as [group 2, group 1], each with its connectors last-key-first.
							d.Reverse();
							displayDevices.Add(d);
						}
					}
					displayDevices.Reverse();
				}
				catch (Exception)
				{
				}
				// After an exception, this returns whatever was built before the throw, which may
				// be partial and not yet reversed.
				return displayDevices;
			}
		}

		/// <summary>
		/// Returns the connected devices of the first group, in ascending key order, that has two
		/// or more connected. It returns null when no group qualifies or an exception occurs, and
		/// an empty list when the BIOS is unsupported or returns no data.
		/// </summary>
		public static List<DisplayDevice> GetExculusivedPorts()
		{
			List<DisplayDevice> displayDevices = new List<DisplayDevice>();

			using (BIOSHandler biosHandler = new BIOSHandler())
			{
				try
				{
					if (biosHandler.IsSupportGetDigitalDisplayPortInfo() == false)
					{
						return displayDevices;
					}

					// デジタル映像ポート情報を取得
					SortedDictionary<int, DigitalDisplayGroupInfo> digitalPortDic = biosHandler.GetDigitalDisplayPortInfo();
					if (digitalPortDic == null)
					{
						return displayDevices;
					}

					// Groupキーをループ
					foreach (int group in digitalPortDic.Keys)
					{
						// The single list is reused and cleared for each group, so only the group
						// being returned keeps its contents.
						displayDevices.Clear();

						// Connectorキーをループ
						foreach (KeyValuePair<int, DigitalDisplayPortInfo> conn in digitalPortDic[group].Connectors)
						{
							// 接続されていれば追加
							if (conn.Value.IsConnected)
							{
								switch (conn.Value.OutputConnector)
								{
								case OutputTechnology.INTERNAL:
									displayDevices.Add(DisplayDevice.INTERNALLCD);
									break;
								case OutputTechnology.HD15:
									displayDevices.Add(DisplayDevice.ANALOGRGB);
									break;
								case OutputTechnology.DVI:
									displayDevices.Add(DisplayDevice.DVI);
									break;
								case OutputTechnology.HDMI:
									displayDevices.Add(DisplayDevice.HDMI);
									break;
								case OutputTechnology.DISPLAYPORT_EXTERNAL:
									displayDevices.Add(DisplayDevice.DISPLAYPORT);
									break;
								}
							}
						}

						// 2つ以上接続されていれば復帰
						if (displayDevices.Count > 1)
						{
							return displayDevices;
						}
					}
				}
				catch (Exception)
				{
				}
				return null;
			}
		}

		/// <summary>
		/// 警告メッセージを表示しない設定になっているか
		/// </summary>
		/// <returns></returns>
		public static bool IsDisappearWarningMessage()
		{
			try
			{
				// The same key is read by all three flag methods, opened read-only.
				string _ConfigRegKeyTree = string.Format(@"Software\SOLVIMEX\DisplayUtility\{0}", "Solvimex.Display.Configuration");
				using (RegistryKey cfgKey = Registry.CurrentUser.OpenSubKey(_ConfigRegKeyTree, false))
				{
					if (cfgKey == null)
					{
						return false;
					}

					// Only a value that reads back as an int passes the as int? conversion. A
					// string "1" or any other type becomes null and yields false.
					int? val = cfgKey.GetValue("DisappearWarningMessage") as int?;
					if (val.HasValue == true)
					{
						int? v = val;
						// Any positive value means the warning is hidden, while 0 or a negative
						// value shows it.
						if ((v.GetValueOrDefault() > 0) && v.HasValue)
						{
							return true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}


		/// <summary>
		/// 通知メッセージを表示しない設定になっているか
		/// </summary>
		/// <returns></returns>
		public static bool IsDisappearConfigurationMessage()
		{
			try
			{
				string _ConfigRegKeyTree = string.Format(@"Software\SOLVIMEX\DisplayUtility\{0}", "Solvimex.Display.Configuration");
				using (RegistryKey cfgKey = Registry.CurrentUser.OpenSubKey(_ConfigRegKeyTree, false))
				{
					if (cfgKey == null)
					{
						return false;
					}

					// The same rule applies here: a positive integer suppresses the configuration
					// toast.
					int? val = cfgKey.GetValue("DisappearConfigurationMessage") as int?;
					if (val.HasValue == true)
					{
						int? v = val;
						if ((v.GetValueOrDefault() > 0) && v.HasValue)
						{
							return true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// 新しい端子を検出しなくても通知メッセージを表示する設定になっているか
		/// </summary>
		/// <returns></returns>
		public static bool IsAlwaysShowConfigurationMessage()
		{
			try
			{
				string _ConfigRegKeyTree = string.Format(@"Software\SOLVIMEX\DisplayUtility\{0}", "Solvimex.Display.Configuration");
				using (RegistryKey cfgKey = Registry.CurrentUser.OpenSubKey(_ConfigRegKeyTree, false))
				{
					if (cfgKey == null)
					{
						return false;
					}

					// A positive value makes the toast appear even when no new connector was
					// found.
					int? val = cfgKey.GetValue("AlwaysShowConfigurationMessage") as int?;
					if (val.HasValue == true)
					{
						int? v = val;
						if ((v.GetValueOrDefault() > 0) && v.HasValue)
						{
							return true;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}


		#endregion

	}
}
