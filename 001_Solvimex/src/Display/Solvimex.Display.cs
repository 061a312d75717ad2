/*
 * Keeps an ordered list of display-layout entries, each saved under a string key in
 * registry-backed storage, and uses it to find, apply and save monitor setups. The OrderKeys list
 * sets the menu order and is written back under "Order" after each change to it.
 * GetAvailableDisplayKeys clears the cache storage and refills it with copies of entries adjusted
 * to the connected outputs. GetDisplayItem then reads the cache before the main storage, and both
 * of them rewrite the result through conversionMap. Entries are applied through DisplayDevice, and
 * after a successful apply the zoom baseline in storagezoom is cleared.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Solvimex.Display.Type;
using Solvimex.Display.Control;
using Solvimex.Display.Storage.RegistryKeyDB;
using Solvimex.Display.WorkAround;

namespace Solvimex.Display
{
	/// <summary>
	/// ディスプレイのマネージャ
	/// </summary>
	public partial class DisplayManager : IDisposable
	{
		/// <summary>
		/// 検索マッピング登録用ストレージ
		/// </summary>
		private StorageRegistryKey storage;

		/// <summary>
		/// 現在設定キャッシュ用ストレージ
		/// </summary>
		private StorageRegistryKey storagecache;

		/// <summary>
		/// 自動オリエンテーション用ストレージ
		/// </summary>
		private StorageRegistryKey storageauto;

		/// <summary>
		/// ズーム解像度復元用ストレージ
		/// </summary>
		private StorageRegistryKey storagezoom;

		/// <summary>
		/// ドライバへアクセスするコントローラ
		/// </summary>
		private DisplayDevice displayDevice;

		/// <summary>
		/// 並び順管理キー配列
		/// </summary>
		private List<string> OrderKeys;

		/// <summary>
		/// 変換マップ
		/// </summary>
		private ItemConversion commonConConversion;
		/// <summary>
		/// Path map used by GetDisplayItem and GetDisplayItemInfo to rewrite stored entries for the
		/// present hardware. GetAvailableDisplayKeys and SaveCurrentDisplayState rebuild it from
		/// all display paths, disposing the old one first. SetDisplayState builds it only when it
		/// is still null.
		/// </summary>
		private DisplayItem conversionMap;

		/// <summary>
		/// インプレースセットアップが行われたマシンであり、マルチモニタができるかどうか
		/// </summary>
		private bool IsSupportMM;

		#region プライベート関数

		/// <summary>
		/// インデックスで番号を取得して登録済みDispalyItemを返す。コールバック用。
		/// <note>
		/// Disposeの忘れに気をつけること。
		/// </note>
		/// </summary>
		/// <param name="index">0～n-1</param>
		/// <returns>成功ならデータが入っている。範囲外ならnull</returns>
		private  DisplayItem GetDisplayMultiPath(int index)
		{
			// Passed as a callback to displayDevice.GetAvailableDisplays, so an index outside
			// 0..Count-1 gives null rather than an empty item.
			if(0<=index && index<OrderKeys.Count)
				return GetDisplayItem(OrderKeys[index]);
			return null;
		}
	
		/// <summary>
		/// 基本的なマルチモニタセットアップで設定替え等がないもののマッピングテーブル生成。
		/// </summary>
		private void MakeGeneralMapping()
		{
			// Rebuilds the built-in entries. Each selectable built-in is first passed through
			// DeleteDisplayItem, which removes every copy of its key from OrderKeys, so re-adding
			// it leaves no duplicates. A key is appended only when WriteItem reports success. The
			// order of the appends fixes the default menu order: internal, clone, external, then
			// extend and switch.
			DisplayItem clone = null;
			DisplayItem ext = null;
			//デギュレーションのみの設定
			DisplayItem degr = new DisplayItem();
			degr.Key = "internal";
			// DeleteDisplayItem also persists "Order" at once, so the stored order briefly lacks
			// this key until the final WriteKeys below.
			DeleteDisplayItem(degr.Key);
			degr.Name = string.Empty;
			degr.IsSourceResolution = false;
			degr.IsTargetMonitor = false;
			degr.TopologyId = Topology.Single;
			degr.IsSticky = true;
			degr.IsFavorite = false;
			// The script has one Display element per output, with the source index and a device
			// filter. This one drives only source 0 on the LCD.
			degr.Generator = new string[]{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
				};
			if(storage.WriteItem(degr.Key,degr))
				OrderKeys.Add(degr.Key);
			degr.Dispose();

			//クローンのみの設定
			clone = new DisplayItem();
			clone.Key = "clone";
			DeleteDisplayItem(clone.Key);
			clone.Name = string.Empty;
			clone.IsSourceResolution = false;
			clone.IsTargetMonitor = false;
			clone.TopologyId = Topology.Clone;
			clone.IsSelectable = true;
			clone.IsSticky = true;
			clone.IsFavorite = false;
			// Both displays share source 0, which is what makes this layout a clone: one output is
			// matched as LCD or any, the other as not LCD.
			clone.Generator = new string[]{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"LCD,ANY\" />\n",
				"<Display source=\"0\" device=\"!LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
				};
			if(storage.WriteItem(clone.Key,clone))
				OrderKeys.Add(clone.Key);
			clone.Dispose();

			//外部ディスプレイのみの設定
			ext = new DisplayItem();
			//作成するたびに削除する
			ext.Key = "external";
			DeleteDisplayItem(ext.Key);
			ext.Name = string.Empty;
			ext.IsSourceResolution = false;
			ext.IsTargetMonitor = false;
			ext.TopologyId = Topology.Single_External;
			ext.IsSelectable = true;
			ext.IsSticky = true;
			ext.IsFavorite = false;
			ext.Generator = new string[]{
				"<?xml version=\"1.0\"?>\n",
				"<Generator>\n",
				"<Displays>\n",
				"<Display source=\"0\" device=\"!LCD\" />\n",
				"</Displays>\n",
				"</Generator>\n"
				};
			if(storage.WriteItem(ext.Key,ext))
				OrderKeys.Add(ext.Key);
			ext.Dispose();

			// Extend and switch are created only on multi-monitor capable setups.
			// GetAvailableDisplayKeys also hides them again when IsSupportMM is false.
			if(IsSupportMM)
			{
				//拡張
				DisplayItem extend = new DisplayItem();
				extend.Key = "extend";
				DeleteDisplayItem(extend.Key);
				extend.Name = string.Empty;
				extend.IsSourceResolution = false;
				extend.IsTargetMonitor = false;
				extend.TopologyId = Topology.Extend;
				extend.IsSelectable = true;
				extend.IsSticky = true;
				extend.IsFavorite = false;
				extend.Generator = new string[]{
					"<?xml version=\"1.0\"?>\n",
					"<Generator>\n",
					"<Displays>\n",
					"<Display source=\"0\" device=\"?:PRIMARY_WHEN_EXTEND:LCD,DISPLAYPORT,DVI,HDMI,RGB\" />\n",
					"<Display source=\"1\" device=\"ANY\" />\n",
					"</Displays>\n",
					"</Generator>\n"
					};
				if(storage.WriteItem(extend.Key,extend))	// 「画面の拡張」をOrderKeysに加えます
					OrderKeys.Add(extend.Key);
				extend.Dispose();

				//切り換え
				DisplayItem sw = new DisplayItem();
				sw.Key = "switch";
				DeleteDisplayItem(sw.Key);
				sw.Name = string.Empty;
				sw.IsSourceResolution = false;
				sw.IsTargetMonitor = false;
				sw.IsSticky = true;									// BB4問題409対応
				sw.IsFavorite = false;
				// No Generator is set here. GetAvailableDisplayKeys decides whether switch is
				// shown, from whether the current state is a two-path Extend.
				sw.TopologyId = Topology.Swap12;
				if(storage.WriteItem(sw.Key,sw))
					OrderKeys.Add(sw.Key);
				sw.Dispose();
			}

			//設定
			DisplayItem confset = new DisplayItem();
			confset.Key = "conf";
			confset.Name = string.Empty;
			confset.IsSourceResolution = false;
			confset.IsTargetMonitor = false;
			confset.IsSticky = true;
			confset.IsFavorite = false;
			confset.TopologyId = Topology.Configuration;
			// conf and save are stored but never added to OrderKeys. GetAvailableDisplayKeys
			// appends them at the end when their IsShown is true, and RenameDisplayItem refuses
			// them.
			storage.WriteItem(confset.Key,confset);
			confset.Dispose();

			//よく使う設定に追加
			DisplayItem addfavorite = new DisplayItem();
			addfavorite.Key = "save";
			addfavorite.Name = string.Empty;
			addfavorite.IsSourceResolution = false;
			addfavorite.IsTargetMonitor = false;
			addfavorite.IsSticky = true;
			// Whether the favorite entry starts out shown depends on the running OS.
			if(WorkAroundFramework.GetNowOS()==OSType.XP)
				addfavorite.IsShown = true;		// XPはよく使う設定がデフォルトでON
			else
				addfavorite.IsShown = false;
			addfavorite.IsFavorite = false;
			addfavorite.TopologyId = Topology.AddFavorite;
			storage.WriteItem(addfavorite.Key,addfavorite);

    		// Persists the final order, which now includes every built-in key whose write
    		// succeeded.
    		storage.WriteKeys("Order",OrderKeys);
			addfavorite.Dispose();
		}

		/// <summary>
		/// 同一性のチェックを行います。
		/// </summary>
		/// <param name="item1">比較対象1</param>
		/// <param name="item2">比較対象2</param>
		/// <param name="isnamechk">名称をみる</param>
		/// <returns></returns>
		private bool IsSameDisplayItem(DisplayItem item1,DisplayItem item2,bool isnamechk)
		{
			// Requires the structural match of the two-argument overload plus equal names. Two
			// null names also count as equal, but a null name against a non-null one gives false.
			bool equal = false;
			if(IsSameDisplayItem(item1,item2)) {
				if(item1.Name!=null && item2.Name!=null && item1.Name==item2.Name ) {
					equal = true;
				} else if(item1.Name==null && item2.Name==null) {
					equal = true;
				}
			}
			return equal;
		}
		
		/// <summary>
		/// 同一性のチェックを行います。
		/// </summary>
		/// <param name="item1">比較対象1</param>
		/// <param name="item2">比較対象2</param>
		/// <returns></returns>
		private bool IsSameDisplayItem(DisplayItem item1,DisplayItem item2)
		{
			//Key、Nameも含めてオブジェクトの中身をみて同一判定をしないのがポイント
			if((item1.TopologyId)!=(item2.TopologyId))
				return false;
			// Different topology or path count rules out a match before any per-path work. Key and
			// Name are deliberately not compared.
			if(item1.Count!=item2.Count)
				return false;
			// ここまでで
			//　全体としては、トポロジー Idと、解像度の数についてみてること
			
			int i;
			// トポロジータイプと見る対象数が同じだったら、Foreach解像度
			int count = 0;	// 同じ数をカウント
			// Counts the path pairs that share TargetID and SourceID. Source mode and target
			// device are compared only when item2's IsSourceResolution or IsTargetMonitor flag
			// asks for it, so the test is not symmetric. Example: item1 has two paths, target A on
			// source 0 and B on source 1. If item2 holds the same two pairs and has no flags set,
			// count reaches 2, which equals Count, so the result is true.
			for(i=0;i<item1.Count;i++) {
				for(int j=0;j<item2.Count;j++) {
					if(item1[i].TargetID==item2[j].TargetID) {
						if(item1[i].SourceID == item2[j].SourceID) {
							//セーブされていてほしい解像度を比べる
							if(item2.IsSourceResolution) {
								if(!(item1[i].SourceMode == item2[j].SourceMode))
									continue;
							}
							//セーブされていてほしいモニタを比べる
							if(item2.IsTargetMonitor) {
								if(!(item1[i].TargetDevice == item2[j].TargetDevice))
									continue;
							}
							count++;
                        }
                    }
                }
            }
			
            // True only when count equals item1.Count exactly, so a single failed path comparison
            // makes the whole result false.
            return (count==item1.Count) ? true : false;
        }

		/// <summary>
		/// 設定XMLと現在の描画状態を比較して機器同一性を判定
		/// </summary>
		/// <param name="keys">検索用キー配列</param>
		/// <param name="curitem">現在の設定</param>
		/// <returns>キー</returns>
		private string GetCurrentKey(string[] keys, DisplayItem curitem)
		{
			// Falls back to "internal" when the current state has no paths, when nothing matches,
			// or when a template read throws.
			string curkey = "internal";
			string stickytopology = null;
			try {
				if (curitem.Count > 0) {
					bool matched = false;
					foreach (string key in keys) {
						// GetDisplayItem reads the cache first, so the templates compared here are
						// the per-query adjusted copies written by GetAvailableDisplayKeys.
						DisplayItem template = GetDisplayItem(key);
						if (curitem.TopologyId == template.TopologyId) {
							// Remembers the first selectable template with the same topology. It
							// is used only if no key matches exactly, so the order of keys decides
							// both results.
							if (stickytopology == null && template.IsSelectable) {
								stickytopology = key;
							}
						}
						if (IsSameDisplayItem(curitem, template)) {
							matched = true;
							curkey = key;
							break;
						}
					}
					if (!matched && stickytopology != null) {
						curkey = stickytopology;
					}
				}
			} catch(Exception) { }
			return curkey;
		}

		/// <summary>
		/// 解像度復元用Storage初期化
		/// </summary>
		private void ClearStorageZoom()
		{
			// Copies the field to a local before the null check so the same reference is checked
			// and used.
			StorageRegistryKey stozoom = storagezoom;
			if(stozoom!=null)
				stozoom.ClearItems();
		}

		#endregion

		#region 便利関数

		/// <summary>
		/// 現在の設定をXML化する便利関数（Console用）
		/// </summary>
		/// <returns>
		/// 変換結果。
		/// </returns>
		public string[] GetXMLByCurrentDisplayState()
		{
			DisplayItem curitem = displayDevice.GetCurrentDisplay();
			// The resolution flag is set on the item before GenerateXML is called on it, and the
			// generated lines are returned as the result.
			curitem.IsSourceResolution = true;
			curitem.Generator = DisplayScripter.GenerateXML(curitem);
			return curitem.Generator;
		}

		#endregion

		#region Public関数

		/// <summary>
		/// すべての登録済みキーの配列を返します。
		/// </summary>
		/// <returns></returns>
		public string[] GetAllDisplayKeys() 
		{
			// Returns a copy of the current order. conf and save never appear here because they
			// are not kept in OrderKeys.
			return OrderKeys.ToArray();
		}

		/// <summary>
		/// 現在の有効キー配列を取得します。
		/// </summary>
		/// <param name="curkey">現在機器のキーを返答します</param>
		/// <returns>有効キー配列</returns>
		public string[] GetAvailableDisplayKeys(ref string curkey)
		{
			return GetAvailableDisplayKeys(ref curkey, false);
		}
		/// <summary>
		/// 現在の有効キー配列を取得します。
		/// </summary>
		/// <param name="curkey">現在機器のキーを返答します</param>
		/// <param name="isRecursiveAll">フィルタを介さず全て表示させるかどうかのフラグ</param>
		/// <returns>有効キー配列</returns>
		public string[] GetAvailableDisplayKeys(ref string curkey, bool isRecursiveAll)
		{
			// Builds the selectable key list for the current hardware and reports the current key
			// through curkey. Each stored entry is adjusted for the connected outputs, and the
			// adjusted copy goes into the cache. The driver then filters the entries through
			// GetDisplayMultiPath. The keys that pass are put back into OrderKeys order, and conf
			// and save are appended at the end when shown.
			DisplayItem items = null;
			List<string> lst2 = new List<string>();

			//固有スクリプト解析
			DisplayItem testitem = null;

			//キャッシュを一時的に破棄
			storagecache.ClearItems();

			// Any exception leaves curkey as the caller passed it and returns whatever keys were
			// collected so far.
			try {
				//設定可否の判断に必要な情報を集める
				DisplayItem path = displayDevice.GetAllDisplayPaths();
				DisplayItem cur = displayDevice.GetCurrentDisplay();
				// count is the number of available non-internal targets. An available internal
				// target only sets isLVDS.
				int count = 0;
				bool isLVDS = false;
				//接続機器のカウント
				for(int j=0;j<path.Count;j++) {
					if (path[j].IsTargetAvailable) {
						if (path[j].OutputConnector != OutputTechnology.INTERNAL) {
							count++;
						} else {
							isLVDS = true;
						}
					}
				}
				//マッピングテーブル作成
				var oldmap = conversionMap;
				if (oldmap != null) {
					oldmap.Dispose();
					conversionMap = null;
				}
				// The map is rebuilt on every call so GetDisplayItem rewrites entries for the
				// outputs present now.
				conversionMap = new DisplayItem(path);
				commonConConversion.Convert(GPUType.Generic,ref conversionMap,0,0);
				List<string> lst = new List<string>();

				//機器が利用可能かどうかの判定
				foreach (string key in OrderKeys) {
					// Each key is read into a fresh item that is disposed at the end of the
					// iteration. testitem keeps pointing to it afterwards.
					using (DisplayItem testempitem = new DisplayItem()) {
						testitem = testempitem;
						DisplayItem tmp = testitem;
						storage.ReadItem(key, ref tmp);
						// Despite its name, true means the adjusted item differs from storage and
						// must be written to the cache. Entries left false are skipped, and reads
						// fall back to the main storage.
						bool isnotsave = false;
						if (isRecursiveAll) {
							testitem.IsShown = true;
							isnotsave = true;
						} else if (!testitem.IsShown) {
							continue;
						}
						// Without multi-monitor support, extend and switch are cached as hidden so
						// they are filtered out.
						if(IsSupportMM==false) {
							if(testitem.TopologyId==Topology.Extend || testitem.TopologyId==Topology.Swap12) {
								testitem.IsShown = false;
								storagecache.WriteItem(testitem.Key,testitem);
								continue;
							}
						}

						// With fewer than two external outputs, e.g. just an internal panel,
						// selectable entries become non-selectable.
						if(count<2) {
							//１台接続は選択不可
							if (testitem.IsSelectable) {
								testitem.IsSelectable =false;
								isnotsave = true;
							}
						} else if(isLVDS==false && count==2) {
							if(testitem.TopologyId!=Topology.Single_External)
							{
								//２台接続は１とクローンのみ
								if (testitem.IsSelectable) {
									testitem.IsSelectable =false;
									isnotsave = true;
								}
							} else if (testitem.IsSelectable) {
								testitem.Clear();
								testitem.Generator = null;
								isnotsave = true;
							}
						} else {
							// In every other case, with two or more external outputs plus an
							// internal panel, or three or more external ones, selectable entries
							// lose their paths and script.
							if (testitem.IsSelectable) {
								testitem.Clear();
								testitem.Generator = null;
								isnotsave = true;
							}
						}

						//対象機器ならスクリプトの中身をパースする
						//　注：すべての機器でスクリプトが存在していなくて構わない
						if (testitem.Generator != null && testitem.Generator.Length > 0) {
							// The script is resolved against the map and current state just built,
							// which fills the item with concrete paths before it is cached.
							using (var scripter = new DisplayScripter(displayDevice, conversionMap, cur, testitem.Generator)) {
								DisplayItem parsed = testitem;
								scripter.DynamicParser(ref parsed);
							}
							isnotsave = true;
						}

						//切り換えの判定
						if (testitem.TopologyId == Topology.Swap12) {
							//Extendモードで２系統拡張表示時のみ使用可、以外はFalse
							if (cur.TopologyId == Topology.Extend && cur.Count == 2) {
								// Switch is offered only while the current state is Extend over
								// exactly two paths. Either way its visibility is cached.
								testitem.IsShown = true;
								isnotsave = true;
							} else {
								testitem.IsShown = false;
								isnotsave = true;
							}
						} else {
							if (isnotsave == false)
								continue;
						}

						// The cached copy is what GetDisplayItem, and so GetDisplayMultiPath and
						// GetCurrentKey, see for this key.
						storagecache.WriteItem(testitem.Key, testitem);
					}
				}

				//接続体系の判定を別途おこない、フィルタにかける
				lst.AddRange(displayDevice.GetAvailableDisplays(GetDisplayMultiPath));

				//現在キー値の生成
				curkey = GetCurrentKey(lst.ToArray(), cur);

				//有効キー配列の作成
				foreach(string key in OrderKeys) {
					// Re-sorts the driver's result into OrderKeys order. A key that the driver
					// returned more than once is still added only once.
					foreach(string cacheKey in lst){
						if(cacheKey==key){		// OrderKeyの並びでAddしていきます
							lst2.Add(cacheKey);
							break;
						}
					}
				}
				// conf and save are read from the main storage and appended after the hardware
				// entries only when their IsShown is true.
				DisplayItem curroot = new DisplayItem();
				try {
					items = curroot;
					DisplayItem tmp = items;
					//設定
					if (storage.ReadItem("conf", ref tmp)) {
						if(items.IsShown)
							lst2.Add("conf");
					}
					//よく使う設定
					tmp = items;
					if (storage.ReadItem("save", ref tmp)) {
						if (items.IsShown)
							lst2.Add("save");
					}
					//現在キーが有効でなければ先頭、それもなければ設定
					if (!lst.Contains(curkey)) {
						// The fallback is tested against the driver's list, not lst2. Example:
						// when lst is empty and conf and save are hidden, lst2 stays empty, so
						// curkey becomes "conf" and the result is just ["conf"].
						if (lst2.Count > 0) {
							curkey = lst2[0];
						} else {
							curkey = "conf";
							lst2.Add(curkey);
						}
					}
				} finally {
					curroot.Dispose();
				}
			} catch(Exception) {
			}

			// On failure the array holds only the keys collected before the exception.
			return lst2.ToArray();
		}

		/// <summary>
		/// 現在の状態を保存します。
		/// </summary>
		/// <param name="name">保存機器名</param>
		/// <param name="flag">保存フラグ</param>
		/// <returns>成否</returns>
		public bool SaveCurrentDisplayState(string name,DisplaySaveFlag flag)
		{
			// False when the current state has no paths or when any step throws.
			bool isresult = false;		// 戻り値

			try {
				//状態取得
				DisplayItem item = displayDevice.GetCurrentDisplay();
				if(item.Count>0) {
					// 登録情報作成
					item.Key = System.Guid.NewGuid().ToString();
					item.Name = name;
					//解像度を保存するかどうか
					bool issource = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution;
					item.IsSourceResolution = issource;
					//モニタを識別するかどうか
					bool istarget = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor;
					item.IsTargetMonitor = istarget;
					//よく使う設定に入れるかどうか
					bool isfavor = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite;
					item.IsFavorite = isfavor;

					//　必要なら固有スクリプトを生成する
					if(displayDevice.UseGenerator) {
						//マッピングテーブル作成
						var oldmap = conversionMap;
						if (oldmap != null) {
							oldmap.Dispose();
							conversionMap = null;
						}
						// When the driver uses scripts, the current paths are mapped and turned
						// into XML. The paths are then cleared, so the stored entry holds only the
						// script.
						conversionMap = new DisplayItem(displayDevice.GetAllDisplayPaths());
						commonConConversion.Convert(GPUType.Generic, ref conversionMap, 0, 0);
						commonConConversion.ConvertByMapping(ref item, conversionMap);
						//予約語を削って出力を作る
						item.Generator = DisplayScripter.GenerateXML(item);
						//出力マッピング
						item.Clear();
					}
					//登録
					storage.WriteItem(item.Key, item);
					//Orderに反映
					OrderKeys.Insert(0, item.Key);
					//保存
					storage.WriteKeys("Order", OrderKeys);

					isresult = true;
				}
			} catch(Exception) {
			}

			return isresult;
		}

		/// <summary>
		/// キーを指定して表示設定をします
		/// </summary>
		/// <param name="key">設定キー</param>
		/// <returns>成否</returns>
		public bool RestoreDisplayState(string key)
		{
			// Returns true at once when the current state already matches the entry, without
			// calling the driver.
			bool isresult = false;
			DisplayItem cur = null;
			try{
				DisplayItem item = GetDisplayItem(key);
				cur = displayDevice.GetCurrentDisplay();
				if (IsSameDisplayItem(cur, item)) {
					isresult = true;
				} else {
					if (storageauto != null) {
						// The auto-storage key is the connector names of the paths followed by the
						// topology name. For example, paths named A and B in Extend give
						// "ABExtend".
						StringBuilder keyauto = new StringBuilder();
						foreach (DisplayPathInfo trg in cur) {
							keyauto.Append(trg.OutputConnectorName);
						}
						keyauto.Append(((Topology)cur.TopologyId).ToString());
						cur.Key = keyauto.ToString();
						cur.Name = string.Empty;
						cur.IsSourceResolution = false;
						cur.IsTargetMonitor = false;

						// Saves the current modes under the key of the current layout, so a later
						// restore to this layout can bring them back.
						storageauto.WriteItem(cur.Key, cur);

						// An entry saved without resolution takes the modes last seen for its own
						// layout key. This happens only when a record exists and its path count
						// matches, and the modes are copied index by index.
						if (item.IsSourceResolution == false) {
							StringBuilder keyitem = new StringBuilder();
							foreach (DisplayPathInfo itm in item) {
								keyitem.Append(itm.OutputConnectorName);
							}
							keyitem.Append(((Topology)item.TopologyId).ToString());
							// ReadItem overwrites cur here, so from this point cur holds the
							// stored record, not the live state.
							if (storageauto.ReadItem(keyitem.ToString(), ref cur)) {
								if (item.Count == cur.Count) {
									for (int loop = 0; loop < item.Count; loop++) {
										DisplayPathInfo pathitem = item[loop];
										DisplayPathInfo pathauto = cur[loop];
										pathitem.SourceMode = pathauto.SourceMode;
										pathitem.TargetMode = pathauto.TargetMode;
										pathitem.RefreshRate = pathauto.RefreshRate;
										pathitem.Scaling = pathauto.Scaling;
										pathitem.ScanLineOrdering = pathauto.ScanLineOrdering;
										item.SetAt(loop, pathitem);
									}
									item.IsSourceResolution = true;
								}
							}
						}
					}
					// Any non-zero driver code is turned into an exception, so the method returns
					// false.
					if ((int)displayDevice.SetCurrentDisplay(item) != 0)
						throw new Exception("Fail Error");
					// A successful layout change clears the zoom baseline so ZoomResolution starts
					// from the new state.
					ClearStorageZoom();
					isresult = true;
				}
			} catch(Exception) {
			}
			return isresult;
		}
		/// <summary>
		/// マッピングテーブルを介さず意としたマルチモニタに手動基準で切り替えます
		/// </summary>
		/// <param name="item">設定</param>
		/// <param name="isstore">登録を行うかどうか</param>
		/// <param name="flag">保存フラグ</param>
		/// <returns>成否</returns>
		public bool SetDisplayState(DisplayItem item,bool isstore,DisplaySaveFlag flag)
		{
			// Starts as Fail so an exception before the driver call still returns false.
			DisplayErrorCode ret = DisplayErrorCode.Fail;
			try {
				//デバイスへの命令と保存条件の判定
				if(item.Generator!=null && item.Generator.Length>0) {
					DisplayItem cur = displayDevice.GetCurrentDisplay();
					//マッピングテーブル作成
					if(conversionMap==null) {
						conversionMap = displayDevice.GetAllDisplayPaths();
						commonConConversion.Convert(GPUType.Generic,ref conversionMap,0,0);
					}
					//コンバータに行かず直読み
					using (DisplayScripter scripter = new DisplayScripter(displayDevice,conversionMap,cur,item.Generator)) {
						scripter.DynamicParser(ref item);
					}
				}
				//出力
				ret = displayDevice.SetCurrentDisplay(item);
				if((int)ret==(int)DisplayErrorCode.Success) {
					ClearStorageZoom();
					// With isstore, the state is re-read after the change. A save happens only if
					// the device really shows the requested layout.
					if (isstore) {
						displayDevice.RefreshTransaction();
						DisplayItem cur = displayDevice.GetCurrentDisplay();
						if(IsSameDisplayItem(cur,item)) {
							string key = GetCurrentKey(GetAllDisplayKeys(),cur);
							DisplayItem caketmp = GetDisplayItem(key);
							// A new entry is made unless the best stored match has the same paths
							// and the same name. A matching entry that is hidden is only made
							// visible again.
							if(!IsSameDisplayItem(caketmp,item,true)) {
								// 登録情報作成
								item.Key = System.Guid.NewGuid().ToString();
								//解像度を保存するかどうか
								bool issource = (flag & DisplaySaveFlag.SaveResolution) == DisplaySaveFlag.SaveResolution;
								item.IsSourceResolution = issource;
								//モニタを識別するかどうか
								bool istarget = (flag & DisplaySaveFlag.IdentifyMonitor) == DisplaySaveFlag.IdentifyMonitor;
								item.IsTargetMonitor = istarget;
								//よく使う設定に入れるかどうか
								bool isfavor = (flag & DisplaySaveFlag.AddToFavorite) == DisplaySaveFlag.AddToFavorite;
								item.IsFavorite = isfavor;
								//ドライバが手動マッピング対象であれば固有スクリプトを生成する
								if(displayDevice.UseGenerator) {
									//予約語を削って出力を作る
									item.Generator = DisplayScripter.GenerateXML(item);
									//出力マッピング
									item.Clear();
								}
								//登録
								storage.WriteItem(item.Key,item);
								//Orderに反映
								OrderKeys.Insert(0,item.Key);
								//保存
								storage.WriteKeys("Order",OrderKeys);
							// よく使う設定に既にあれば表示させる
							} else if(caketmp.IsShown==false) {
								caketmp.IsShown = true;
								storage.WriteItem(caketmp.Key,caketmp);
							}
						}
					}
				}
			} catch(Exception) {
				ret = DisplayErrorCode.Fail;
			}
			// Success means the driver accepted the layout. Storing it is not part of the result.
			return ((int)ret==(int)DisplayErrorCode.Success);
		}

		/// <summary>
		/// キーを指定して設定を削除します
		/// </summary>
		/// <param name="key"></param>
		public void DeleteDisplayItem(string key)
		{
			// Removed from both storages so the cache cannot still return the entry.
			storage.DeleteItem(key);
			storagecache.DeleteItem(key);
			//更新リスト削除してデータ保存
			//　重複を許さないので全て消す
			for (int i = OrderKeys.Count - 1; i >= 0; i--) {
				if (OrderKeys[i] == key)
					OrderKeys.RemoveAt(i);
			}
			storage.WriteKeys("Order",OrderKeys);
		}

		/// <summary>
		/// 名称を変更します
		/// </summary>
		/// <param name="key"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool RenameDisplayItem(string key,string name)
		{
			//登録されていないキーは不可
			if(OrderKeys.Contains(key)==false)
				return false;
			// Keys outside OrderKeys, such as conf and save, cannot be renamed.
			return storage.RenameItem(key,name);
		}

		/// <summary>
		/// すべての表示パス情報を取得します
		/// </summary>
		/// <returns>失敗時はnull</returns>
		public DisplayItem GetDisplayAllPathInfos()
		{
			DisplayItem item = null;
			try {
				// Returns a freshly converted path list. It neither changes conversionMap nor
				// depends on it.
				item = displayDevice.GetAllDisplayPaths();
				commonConConversion.Convert(GPUType.Generic,ref item,0,0);
			} catch(Exception) {
			}
			return item;
		}

		/// <summary>
		/// 番号を指定して設定情報を引きます
		/// </summary>
		/// <returns></returns>
		public DisplayItem GetDisplayItem(int i)
		{
			// Out-of-range indices return an empty item rather than null.
			if(0<=i && i<OrderKeys.Count)
				return GetDisplayItem(OrderKeys[i]);
			return new DisplayItem();
		}

		/// <summary>
		/// キーを指定して設定情報を引きます
		/// </summary>
		/// <returns></returns>
		public DisplayItem GetDisplayItem(string key)
		{
			// Even a key missing from both storages returns a new, empty item that is still passed
			// through the map.
			DisplayItem item = null;	//返り値
			item = new DisplayItem();

			//キャッシュになければ検索マッピング登録用から取ってくる
			if (!storagecache.ReadItem(key, ref item))
				storage.ReadItem(key, ref item);

			//マッピングテーブルに合わせて書き換えをする処理
			commonConConversion.ConvertByMapping(ref item,conversionMap);

			// The caller owns the returned item and must dispose it.
			return item;
		}

		/// <summary>
		/// 固有情報の付与を一切せず加工を行わない設定情報を引きます
		/// </summary>
		/// <returns></returns>
		public DisplayItem GetDisplayItemInfo(int i)
		{
			if(0<=i && i<OrderKeys.Count)
				return GetDisplayItemInfo(OrderKeys[i]);
			return new DisplayItem();
		}

		/// <summary>
		/// 固有情報の付与を一切せず加工を行わない設定情報を引きます
		/// </summary>
		/// <returns></returns>
		public DisplayItem GetDisplayItemInfo(string key)
		{
			// Reads only the main storage, skipping the adjusted cache copy. A stored script is
			// turned back into paths by StaticParser without the live device state.
			DisplayItem item = null;	//返り値
			item = new DisplayItem();

			//検索マッピング登録用からItem取ってくる
			storage.ReadItem(key, ref item);
			if (item.Generator != null && item.Generator.Length > 0) {
				//固有スクリプト逆変換
				DisplayScripter.StaticParser(ref item);
			}

			//マッピングテーブルに合わせて書き換えをする処理
			commonConConversion.ConvertByMapping(ref item,conversionMap);

			// The caller owns the returned item and must dispose it.
			return item;
		}

		/// <summary>
		/// 設定キー配列を修正します。
		/// </summary>
		/// <param name="key">移動キー</param>
		/// <param name="beforekey">直前キー（nullで末尾移動）</param>
		public bool MoveOrderBeforeOfKey(string key,string beforekey)
		{
			//必須判定
			if(key==null)
				return false;
			// Moving a key before itself fails, so nothing is changed or written.
			if(key==beforekey)
				return false;

			//キー削除
			bool found = false;
			// Only the first copy of key is removed. A key not in the list returns false with
			// nothing written.
			for(int i=0;i<OrderKeys.Count;i++) {
				if(OrderKeys[i]==key) {
					OrderKeys.RemoveAt(i);
					found = true;
					break;
				}
			}
			if(!found)
				return false;

			//キー追加
			if(beforekey==null) {
				// A null beforekey moves the key to the end.
				OrderKeys.Add(key);
				storage.WriteKeys("Order",OrderKeys);
				return true;
			}
			for(int i=0;i<OrderKeys.Count;i++) {
				if(OrderKeys[i]==beforekey) {
					// Inserted right before beforekey. Example: [a,b,c] with key c and beforekey a
					// gives [c,a,b].
					OrderKeys.Insert(i,key);
					storage.WriteKeys("Order",OrderKeys);
					return true;
				}
			}
			// A beforekey that is not in the list also moves the key to the end.
			OrderKeys.Add(key);
			storage.WriteKeys("Order",OrderKeys);
			return true;
		}

		/// <summary>
		/// 設定キー配列を修正します。上端下端の判定が利きます。
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="index">挿入したいインデックス</param>
		/// <returns></returns>
		public bool MoveOrder(string key,int index)
		{
			// The index is checked against the list before the key is removed. Example: [a,b,c]
			// with MoveOrder("a",2) moves a before c, giving [b,a,c]. MoveOrder("c",2) returns
			// false.
			if(index < 0 || index >= OrderKeys.Count)
				return false;

			return MoveOrderBeforeOfKey(key,OrderKeys[index]);
		}

		/// <summary>
		/// 設定キー配列内の順位を入れ替えます。
		/// </summary>
		/// <param name="key1">キー1</param>
		/// <param name="key2">キー2</param>
		/// <returns></returns>
		public bool SwapOrderOfKeys(string key1,string key2)
		{
			// The search stops once both keys are found. If either is missing, nothing is changed.
			int i1 = -1;
			int i2 = -1;
			for(int i=0;i<OrderKeys.Count;i++) {
				i1 = OrderKeys[i]==key1 ? i : i1;
				i2 = OrderKeys[i]==key2 ? i : i2;
				if(i1>=0 && i2>= 0)
					break;
			}
			if(i1<0 || i2<0)
				return false;
			// When key1 equals key2, both indices point to the same slot, so the list stays the
			// same but is still written.
			OrderKeys[i1] = key2;
			OrderKeys[i2] = key1;
			storage.WriteKeys("Order",OrderKeys);
			return true;
		}

		/// <summary>
		/// キーを指定して表示フラグを設定します。
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="isshow">表示フラグ</param>
		public void SetDisplayItemShow(string key,bool isshow)
		{
			// Only entries already in the main storage are changed. The next
			// GetAvailableDisplayKeys clears the cache and sees the new flag.
			using (DisplayItem item = new DisplayItem()) {
				DisplayItem tmp = item;
				if(storage.ReadItem(key,ref tmp)) {
					item.IsShown = isshow;
					storage.WriteItem(key,item);
				}
			}
		}

		/// <summary>
		/// 拡張で使用可能なコネクタ数を取得します。
		/// </summary>
		/// <returns></returns>
		public int GetUsableNumOfConnectorsInExtend()
		{
			return displayDevice.GetSupportedMultiMonitorsCount();
		}

		/// <summary>
		/// 既定の設定に戻します
		/// </summary>
		public void RestoreDefault()
		{
			// The cache is emptied first so no adjusted copy of an old built-in survives.
			// User-saved keys stay, because only built-in keys are deleted and re-added.
			storagecache.ClearItems();
			MakeGeneralMapping();
		}

		/// <summary>
		/// 接続されている１台のディスプレイだけに表示を切り替えます
		/// </summary>
		public void SetCurrentForPanic()
		{
			// Finds the first available path of each connector class, then drives only the
			// highest-priority one.
			DisplayItem path = displayDevice.GetAllDisplayPaths();
			int internalIndex = -1;
			int analogIndex = -1;
			int displayPortIndex = -1;
			int dviIndex = -1;
			int hdmiIndex = -1;
			for(int i=0;i<path.Count;i++) {
				DisplayPathInfo info = path[i];
				if(!info.IsTargetAvailable)
					continue;
				switch(info.GetOutputConnector()) {
				case OutputTechnology.INTERNAL:
				case OutputTechnology.LVDS:
					if(internalIndex<0)
						internalIndex = i;
					break;
				case OutputTechnology.DISPLAYPORT_EXTERNAL:
				case OutputTechnology.DISPLAYPORT_EMBEDDED:
					if(displayPortIndex<0)
						displayPortIndex = i;
					break;
				case OutputTechnology.DVI:
					if(dviIndex<0)
						dviIndex = i;
					break;
				case OutputTechnology.HD15:
					if(analogIndex<0)
						analogIndex = i;
					break;
				case OutputTechnology.HDMI:
					if(hdmiIndex<0)
						hdmiIndex = i;
					break;
				}
			}

			//優先順位：内蔵、DisplayPort、DVI、アナログ、HDMI
			int target;
			// Priority order: internal or LVDS, then DisplayPort, DVI, HD15 analog and HDMI. With
			// no available target the method returns and leaves the display unchanged.
			if(internalIndex>=0)
				target = internalIndex;
			else if(displayPortIndex>=0)
				target = displayPortIndex;
			else if(dviIndex>=0)
				target = dviIndex;
			else if(analogIndex>=0)
				target = analogIndex;
			else if(hdmiIndex>=0)
				target = hdmiIndex;
			else
				return;

			using (DisplayItem item = new DisplayItem()) {
				item.Key = "Panic";
				item.Name = string.Empty;
				item.IsSourceResolution = false;
				item.IsTargetMonitor = false;
				item.IsSticky = false;
				DisplayPathInfo pathinfo = path[target];
				// The chosen path is moved to source 0 and the topology is worked out from the
				// single path. The item is applied but never stored.
				pathinfo.SourceID = 0;
				item.Add(pathinfo);
				DisplayItem tmp = item;
				DisplayItem.CalculateTopologyId(ref tmp);
				if(displayDevice.SetCurrentDisplay(item) == DisplayErrorCode.Success)
					ClearStorageZoom();
			}
		}

		/// <summary>
		/// OrderKeysをストレージから引き直します
		/// </summary>
		public void SyncDatabase()
		{
			// Cleared first so the list ends up holding only the order stored under "Order".
			OrderKeys.Clear();					// 相乗り防止
			storage.ReadKeys("Order",ref OrderKeys);
		}

		/// <summary>
		/// プライマリのディスプレイの解像度を次の候補に切り替えます。
		/// </summary>
		/// <returns>成否（切り替え対象がない場合はtrue）</returns>
		public bool ZoomResolution()
		{
			// Steps the primary display down through a descending list of candidate resolutions
			// and wraps back to the top. Cases with nothing to do return true, and false comes
			// only from an exception or a driver failure.
			bool result = false;
			DisplayItem item = null;

			try {
				//1.カレント状態とってくる
				item = displayDevice.GetCurrentDisplay();
				// An empty layout has nothing to switch, so it returns true here.
				if(item.Count<=0)
					return true;

				//プライマリ回転なしを前提とする
				if(item[0].Rotation!=Rotation.Unknown && item[0].Rotation!=Rotation.Rotate0)
					return true;

				//推奨モードを取得
				DisplayPathInfo dpt = item[0];
				// The monitor's preferred mode is the upper bound for the fixed candidates.
				TargetModeInfo tmdinfo = displayDevice.GetPreferredMode(dpt);

				//アクティブ解像度の定義がない場合
				if(tmdinfo.ActiveSize.X==0 || tmdinfo.ActiveSize.Y==0) {
					// With no preferred size reported, 1024x768 at 60 Hz is assumed, so both fixed
					// candidates are offered.
					tmdinfo.ActiveSize = new Region2D(1024,768);	//デフォルトの規定値を作ってあげる
					tmdinfo.vSyncFreq = new Rational(60,1); 
				}

				Region2D curregion = tmdinfo.ActiveSize;
				Rational currefr = tmdinfo.vSyncFreq;
				item.IsSourceResolution = false;
				item.IsTargetMonitor = false;
				// For an external primary or a clone, the largest size stored under "Current" is
				// the top candidate. The stored record is replaced when there is none, when the
				// layout has changed, or when the current size is larger in both dimensions. For
				// an internal panel that is not cloned, the preferred size is the top candidate.
				if(item[0].OutputConnector!=OutputTechnology.INTERNAL || item.TopologyId==Topology.Clone) {
					using (DisplayItem oldItem = new DisplayItem()) {
						//カレントの状態を保存
						DisplayItem tmp3 = oldItem;
						var same3 = storagezoom.ReadItem("Current", ref tmp3);
						if (!same3) {
							storagezoom.WriteItem("Current", item);
							curregion = new Region2D(item[0].SourceMode.Width, item[0].SourceMode.Height);
							currefr = item[0].RefreshRate;
						} else if (IsSameDisplayItem(oldItem, item)) {
							curregion = new Region2D(oldItem[0].SourceMode.Width, oldItem[0].SourceMode.Height);
							currefr = oldItem[0].RefreshRate;
							//保存時より拡大されている場合は更新
							if (curregion.X < item[0].SourceMode.Width && curregion.Y < item[0].SourceMode.Height) {
								storagezoom.WriteItem("Current", item);
								curregion = new Region2D(item[0].SourceMode.Width, item[0].SourceMode.Height);
								currefr = item[0].RefreshRate;
							}
						} else {
							storagezoom.WriteItem("Current", item);
							curregion = new Region2D(item[0].SourceMode.Width, item[0].SourceMode.Height);
							currefr = item[0].RefreshRate;
						}
					}
				}

				//現在のソース解像度
				Region2D orgsz = new Region2D(item[0].SourceMode.Width, item[0].SourceMode.Height);

				//2.拡大候補を作る
				List<Region2D> lstregion = new List<Region2D>();
				Dictionary<Region2D, Rational> lstmapping = new Dictionary<Region2D, Rational>();
				// The top candidate is skipped when it is 800x600 or 1024x768, since those are
				// added below. Adding it again would make Dictionary.Add throw on the duplicate
				// key.
				if(!(curregion.X==800 && curregion.Y==600))
					if(!(curregion.X==1024 && curregion.Y==768)) {
						lstregion.Add(curregion);
						lstmapping.Add(curregion,currefr);
					}
				// Each fixed size is offered only if the preferred mode is at least that large,
				// and it uses the preferred refresh rate.
				if(tmdinfo.ActiveSize.X>=1024 && tmdinfo.ActiveSize.Y>=768) {
						Region2D tmprg = new Region2D(1024,768);
						lstregion.Add(tmprg);
						lstmapping.Add(tmprg, tmdinfo.vSyncFreq);
				}
				if(tmdinfo.ActiveSize.X>=800 && tmdinfo.ActiveSize.Y>=600) {
						Region2D tmprg = new Region2D(800,600);
						lstregion.Add(tmprg);
						lstmapping.Add(tmprg, tmdinfo.vSyncFreq);
				}
				//3.最適値を返す
				if(lstregion.Count<=0)
					return true;

				// Sorted, then reversed, so the largest candidate comes first.
				lstregion.Sort();
				lstregion.Reverse();

				//現在値が候補にあった場合は次の候補を選ぶ
				int idx = 0;
				// Picks the candidate after the current size and wraps to 0 at the end or when the
				// size is not listed. Example: candidates [1920x1080, 1024x768, 800x600]. At
				// 1920x1080 the next is 1024x768, at 800x600 it wraps back to 1920x1080, and at
				// 1280x720 it goes to 1920x1080.
				for(int i=0;i<lstregion.Count;i++) {
					if(lstregion[i]==orgsz) {
						idx = i + 1;
						break;
					}
				}
				idx = (idx<lstregion.Count) ? idx : 0;
				//現在値と同じなら何もしない
				if(orgsz==lstregion[idx])
					return true;

				//現在設定情報にてScalingを設定する
				dpt = item[0];
				// On Vista or later, an internal panel set below its native size is stretched.
				// Otherwise scaling stays Preferred.
				dpt.Scaling = ScalingType.Preferred;
				if(WorkAroundFramework.GetNowOS() >= OSType.Vista) {
					if(item[0].OutputConnector==OutputTechnology.INTERNAL) {
						//本体解像度に一致していなければ拡大表示
						if(lstregion[idx]!=tmdinfo.ActiveSize) {
							dpt.Scaling = ScalingType.Stretched;
						}
					}
				}

				dpt.SourceMode.Width = lstregion[idx].X;
				dpt.SourceMode.Height = lstregion[idx].Y;
				// The refresh rate comes from the candidate map. The top candidate keeps its own
				// rate, and the fixed sizes use the preferred rate.
				Rational refreshrate = lstmapping[lstregion[idx]];
				dpt.RefreshRate = refreshrate;
				item.IsSourceResolution = true;
				item.SetAt(0,dpt);
				//実行
				result = displayDevice.SetPrimaryResolution(item) == DisplayErrorCode.Success;
			} catch(Exception) {
			}
			return result;
		}

		/// <summary>
		/// よく使う設定（save）に追加表示するかどうかを取得します。
		/// </summary>
		/// <returns>表示フラグ</returns>
		public bool GetFavoriteItem()
		{
			// True only when "save" is stored and its IsShown is true.
			bool show = true;
			DisplayItem item = null;
			bool saveflag = false;
			DisplayItem tmp0 = new DisplayItem();
			try {
				item = tmp0;
				DisplayItem tmp = item;
				saveflag = storage.ReadItem("save",ref tmp);
				//よく使う設定なしの場合
				if(saveflag==false)
					return false;
				if(item.IsShown!=show)
					return false;
 			    //よく使う設定ありの場合
				return true;
			} finally {
			    // The temporary item is disposed on every return path.
			    tmp0.Dispose();
			}
		}

		/// <summary>
		/// よく使う設定（save）に追加表示するかどうかを設定します。
		/// </summary>
		/// <param name="isShow">表示フラグ</param>
		public void SetFavoriteItem(bool isShow)
		{
			DisplayItem item = null;
			bool saveflag;
			DisplayItem tmp0 = new DisplayItem();
			try {
				item = tmp0;
				DisplayItem tmp = item;
				// Records whether a "save" entry exists, so defaults are filled in only when
				// showing one that is missing.
				saveflag = storage.ReadItem("save",ref tmp);	//既存情報の状態

				if(isShow) {
					if(saveflag==false) {
						//なければ新規としてデフォルトを設定する
						item.Key = "save";
						item.Name = string.Empty;
						item.IsSourceResolution = false;
						item.IsTargetMonitor = false;
						item.IsSticky = true;
						item.IsShown = true;
						item.IsFavorite = true;
						item.TopologyId = Topology.AddFavorite;
					}
					item.IsShown = true;
				} else {
					item.IsShown = false;
				}
				// Written to the main storage only. The next GetAvailableDisplayKeys reads the new
				// flag when it adds "save".
				storage.WriteItem(item.Key, item);

			} finally {
		    	tmp0.Dispose();
			}
		}
		#endregion

		/// <summary>
		/// クローン用Comparer取得
		/// <note>インプレースセットアップ前のマシンはnullが返る</note>
		/// </summary>
		/// <returns></returns>
		public IComparer<DisplayPathInfo> GetDisplayPathInfoComparerForClone()
		{
			return displayDevice.GetComparerForClone();
		}
		/// <summary>
		/// トランザクションのモードを設定する
		/// </summary>
		/// <param name="mode">トランザクション</param>
		public bool SetTransaction(TransactionMode mode)
		{
			// A missing device or any code other than Success gives false.
			if (displayDevice != null) {
				if (displayDevice.SetTransaction(mode) == DisplayErrorCode.Success) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 使っているGPUの種類を判定
		/// </summary>
		/// <returns>GPUType</returns>
		public GPUType GetUsedGPUType()
		{
			return displayDevice.GetUsedGPUType();
		}

		#region IDisposeable メンバ

		protected virtual void Dispose(bool isDisposing)
		{
			// Resources are released only on the explicit Dispose path, not from a finalizer.
			if(isDisposing)
				DisposeResources();
		}

		/// <summary>
		/// リソース開放
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed because the resources are already released.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
