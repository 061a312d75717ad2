/*
 * Holds the plugin configuration read from a XAML file, and converts resolution status and output
 * mode values into display strings. The static Instance property reads the config file on first
 * access and caches the resulting object, which later reads return. StatusToString and
 * StringToStatus map between ResolutionStatus values and fixed names, and GetDisplayValueParam
 * uses StatusToString to build a string-keyed dictionary for display.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using RPlusPluginCommon;
using RPlusPluginCommon.Enums;

namespace RPlusPlugin.Settings
{
	/// <summary>
	/// 読み込み先
	/// <para>AppConfig.xml</para>
	/// 必ず、XAMLの定義順を保証すること。
	/// </summary>
	public class Configration
	{
		/// <summary>
		/// 固有フィールド
		/// </summary>
		private static Configration _Instance;

		/// <summary>
		///  コンストラクタ
		/// </summary>
		public Configration()
		{
			// Both collections start empty so that items declared in the XAML can be added to them
			// while it loads.
			AppUI     = new Collection<UIPage>();
			Resources = new Collection<ResourceDictionary>();
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 名前空間
		/// </summary>
		public string NameSpace { get; set; }

		/// <summary>
		/// キャプション
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// リソースURI
		/// </summary>
		public string ResourceURI { get; set; }

		/// <summary>
		/// アプリUI
		/// </summary>
		public Collection<UIPage> AppUI { get; set; }

		/// <summary>
		/// デフォルトの言語ディレクトリのパス
		/// </summary>
		public string DefaultLangPath { get; set; }

		/// <summary>
		/// リソース群
		/// </summary>
		public Collection<ResourceDictionary> Resources { get; set; }

		/// <summary>
		/// 状態から文字列に変換を行います。
		/// </summary>
		/// <param name="status">状態</param>
		/// <returns>文字列</returns>
		public static string StatusToString(ResolutionStatus status)
		{
			var result = string.Empty;
			switch (status)
			{
				case ResolutionStatus.None:
				// Other shares the name "None", so it comes back from StringToStatus as None
				// rather than Other.
				case ResolutionStatus.Other:
					result = "None";
					break;
				case ResolutionStatus.RPlusOnly:
					result = "RPlusOnly";
					break;
				case ResolutionStatus.RPlusDemo:
					result = "RPlusDemo";
					break;
				// Any other status value yields an empty string.
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// 文字列から状態に変換を行います。
		/// </summary>
		/// <param name="status">文字列</param>
		/// <returns>状態</returns>
		public static ResolutionStatus StringToStatus(string status)
		{
			// Unknown text, including null, matches no case and falls back to None.
			var result = ResolutionStatus.None;
			switch (status)
			{
				case "None":
					result = ResolutionStatus.None;
					break;
				case "RPlusOnly":
					result = ResolutionStatus.RPlusOnly;
					break;
				case "RPlusDemo":
					result = ResolutionStatus.RPlusDemo;
					break;
				default:
					break;
			}
			return result;
		}

		public IDictionary<string, object> GetDisplayValueParam(ResolutionStatus status, bool isInternal, OutputMode outputMode)
		{
			var outputModeMessage = string.Empty;
			// An OutputMode not listed below leaves the message empty.
			switch(outputMode)
			{
				case OutputMode.PCOnly:
					outputModeMessage = "PC screen only";
					break;
				case OutputMode.Duplicate:
					outputModeMessage = "Duplicate";
					break;
				case OutputMode.Extend:
					outputModeMessage = "Extend";
					break;
				case OutputMode.SecondonlyOnly:
					outputModeMessage = "Second screen only";
					break;
			}
			var settingMessage = StatusToString(status);
			// IsInternal is stored as the text "True" or "False", not as a bool.
			var result = new Dictionary<string, object>
			{
				{"OutputMode", outputModeMessage },
				{"Setting", settingMessage },
				{"IsInternal", isInternal.ToString()}
			};
			return result;
		}


		/// <summary>
		/// 初期化
		/// </summary>
		public static Configration Instance
		{
			get
			{
				// If the file's root element is not a Configration, the "as" cast gives null, so
				// the next access reads the file again.
				if (_Instance == null)
				{
					// File.OpenRead throws if the config file is missing, and nothing is cached in
					// that case.
					using (var stream = File.OpenRead(RPlusPluginCommon.ConfigHelper.GetConfigFilePath()))
					{
						_Instance = XamlReader.Load(stream) as Configration;
					}
				}
				return _Instance;
			}
		}
	}
}
