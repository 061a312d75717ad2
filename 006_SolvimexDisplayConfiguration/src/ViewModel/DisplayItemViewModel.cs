/*
 * Keeps the screen-layout panel's state in one shared instance that wraps
 * ConfigurationModel.Instance. It mirrors the model's current display paths into
 * NowDisplaySettings, one item per SourceID, and its connected displays into AvailableDisplays,
 * one check box each. Topology changes, check box toggles and changes to an item's primary flag or
 * position are pushed to the model, and the lists are then rebuilt from the model. Every rebuild
 * of NowDisplaySettings also recomputes the drawing offsets, size and ratio. A model change to
 * AvailableDisplaySettings rebuilds everything and clears the AvailableDisplays error.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Solvimex.Display.Configuration.Model;
using Solvimex.Display.Configuration.Properties;
using Solvimex.Display.DataType;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Configuration.ViewModel
{
	/// <summary>
	///  ディスプレイ設定の画面の表示ロジックに関するビューモデルクラスです。
	/// </summary>
	public class DisplayItemViewModel  : ViewModelBase
	{
		private DelegateCommand<Topology> _selectTopologyCommand = null;
		private DelegateCommand _identifyCommand = null;
		private DelegateCommand _opendisppropCommand = null;

		/// <summary>
		/// Created the first time the type is used, and the private constructor initialises the
		/// model and builds both lists, so every view that reads Instance shares the same lists and
		/// commands.
		/// </summary>
		private static readonly DisplayItemViewModel _instance = new DisplayItemViewModel();

		/// <summary>
		/// 本クラスのインスタンスを取得します。
		/// </summary>
		public static DisplayItemViewModel Instance
		{
			get { return _instance; }
		}

		#region Properties

		private Model.ConfigurationModel _model;

		private ObservableCollection<Model.DisplayItemViewType> _nowsettings;
		private ObservableCollection<Model.DisplayViewType> _availables;

		/// <summary>
		/// X座標のオフセット値を取得または設定します。
		/// </summary>
		public double OffsetX { get; set; }

		/// <summary>
		/// Y座標のオフセット値を取得または設定します。
		/// </summary>
		public double OffsetY { get; set; }


		/// <summary>
		/// 画面を横方向で繋ぎ合わした矩形の横の長さを取得または設定します。
		/// </summary>
		public double AllWidth { get; set; }

		/// <summary>
		/// 画面を横方向で繋ぎ合わした矩形の縦の長さを取得または設定します。
		/// </summary>
		public double AllHeight { get; set; }

		/// <summary>
		/// スクリーンのサイズから換算した縦横比率を取得または設定します。
		/// </summary>
		public double ScreenRatio { get; set; }

		/// <summary>
		/// 複数画面を接続しているかどうかを取得します。
		/// </summary>
		public bool IsAvailableMultiDisplays
		{
			get
			{
				// With one connected display this is false, and the XAML then disables the
				// topology buttons and the placement area.
				return _model.AvailableDisplaySettings.Count > 1 ? true : false;
			}
		}

		/// <summary>
		/// 選択している表示モードを取得または設定します。
		/// </summary>
		public Topology SelectedTopology
		{
			get { return _model.SelectedTopology; }
			set
			{
				// Assigning the current value does nothing, so there is no rebuild and no
				// notification. A new value clears the AvailableDisplays error and rebuilds both
				// lists, because item size and menu flag depend on Extend mode.
				if (_model.SelectedTopology != value)
				{
					ClearError("AvailableDisplays");

					_model.SelectedTopology = value;
					updateAllItems();
				}
			}
		}

		/// <summary>
		/// 現在の画面設定を取得または設定します。
		/// </summary>
		public ObservableCollection<DisplayItemViewType> NowDisplaySettings
		{
			get { return _nowsettings; }
			set { _nowsettings = value; }
		}

		/// <summary>
		/// 接続されているディスプレイ機器一覧を取得します。
		/// </summary>
		public ObservableCollection<DisplayViewType> AvailableDisplays
		{
			get { return _availables; }
		}

		#endregion

		#region interface methods

		public void RaiseEventIfUpdated()
		{
			// Called from DisplayItemView's Loaded handler, and the model is refreshed only when
			// it reports that the connected displays changed.
			if (_model.IsUpdatedConnectedDisplays())
			{
				_model.UpdateDisplaySettings();
			}
		}

		/// <summary>
		/// 画面を初期化をします。
		/// </summary>
		public void InitalizeComponent()
		{
		}
		#endregion

		#region Commands

		/// <summary>
		///  ディスプレイモードの選択コマンドを取得します。
		/// </summary>
		public DelegateCommand<Topology> SelectTopologyCommand
		{
			get
			{
				if (_selectTopologyCommand == null)
				{
					// Created on first read and cached, so every binding gets the same command
					// instance.
					_selectTopologyCommand = new DelegateCommand<Topology>(DoSelectTopology, canSelectTopology);
				}

				return _selectTopologyCommand;
			}
		}

		// 選択可能かどうか
		private bool canSelectTopology(Topology arg)
		{
			return true;
		}

		//　選択する
		private void DoSelectTopology(Topology obj)
		{
			SelectedTopology = obj;
		}
	
		/// <summary>
		/// 接続されている画面をハイライトさせるコマンドを取得します。
		/// </summary>
		public DelegateCommand IdentifyCommand
		{
			get
			{
				if (_identifyCommand == null)
				{
					_identifyCommand = new DelegateCommand(DoIdentify, canIdentify);
				}

				return _identifyCommand;
			}
		}

		// 選択可能かどうか
		private bool canIdentify()
		{
			return true;
		}

		private void DoIdentify()
		{
			// Groups paths the same way as updateNowSettings, but over CurrentDisplaySettings, so
			// one window is shown per source rather than one per path.
			var wk = new Dictionary<uint, List<DisplayPathInfo>>();
			var viewtypes = new List<DisplayItemViewType>();
			// sourceIDの出現順序付け辞書の作成
			for (int i = 0; i < _model.CurrentDisplaySettings.Count; i++ )
			{
				var id = _model.CurrentDisplaySettings[i].SourceID;
				if (!wk.ContainsKey(id))
				{
					wk.Add(id, new List<DisplayPathInfo>());
				}
				wk[id].Add(_model.CurrentDisplaySettings[i]);
			}

			foreach (uint id in wk.Keys)
			{
				DisplayItemViewType viewtype = new DisplayItemViewType(wk[id]);
				viewtypes.Add(viewtype);
			}

			foreach (var item in viewtypes)
			{
				// 該当するディスプレイにメッセージの表示をさせます。
				IdentifyWindow win = new IdentifyWindow((int)item.X, (int)item.Y, item.DisplayName);
				// (int)X and (int)Y must equal a screen's Bounds top-left exactly, or
				// IdentifyWindow closes itself on load. Show is non-modal, and each window closes
				// itself after its own countdown.
				win.Show();
			}
		}

		/// <summary>
		/// 画面設定を開くコマンドを取得します。
		/// </summary>
		public DelegateCommand OpenDispPropCommand
		{
			get
			{
				if (_opendisppropCommand == null)
				{
					_opendisppropCommand = new DelegateCommand(DoOpenDispProp, canOpenDispProp);
				}

				return _opendisppropCommand;
			}
		}

		// 選択可能かどうか
		private bool canOpenDispProp()
		{
			return true;
		}

		// 起動する
		private void DoOpenDispProp()
		{
			// The shell opens the Control Panel display applet, and the call does not wait for it.
			System.Diagnostics.Process.Start("desk.cpl");
		}

		#endregion

		#region contructor
		private DisplayItemViewModel()
		{
			// Initalize runs before the model is first read, and both collections exist before
			// updateAllItems fills them.
			_model = Model.ConfigurationModel.Instance;
			_model.Initalize();
			_nowsettings = new ObservableCollection<DisplayItemViewType>();
			_availables = new ObservableCollection<DisplayViewType>();

			updateAllItems();

			// 接続されている機器の更新（追加／削除）を検知
			_model.PropertyChanged += _model_PropertyChanged;
		}
		#endregion

		#region private methods
		private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "AvailableDisplaySettings":
					ClearError("AvailableDisplays");
					updateAllItems();
					break;
			}
		}


		/// <summary>
		/// 画面情報を更新
		/// </summary>
		private void updateAllItems()
		{
			// The order matters: updateAvailableItems reads the keys of the freshly built
			// NowDisplaySettings to decide which check boxes start enabled.
			updateNowSettings();
			updateAvailableItems();

			OnPropertyChanged(
				"AvailableDisplays",
				"NowDisplaySettings",
				"SelectedTopology",
				"IsAvailableMultiDisplays");
		}

		/// <summary>
		/// ディスプレイ機器リストの更新
		/// </summary>
		private void updateAvailableItems()
		{
			// Eventを切る
			for (int i = 0; i < _availables.Count; i++)
			{
				// Handlers are detached before Clear, so items that are thrown away can no longer
				// call back into this view model.
				_availables[i].PropertyChanged -= available_PropertyChanged;
			}

			// 削除
			_availables.Clear();

			// DisplayItemオリジナルの接続ディスプレイリストから生成
			for (int i = 0; i < _model.AvailableDisplaySettings.Count; i++)
			{
				// Each item gets its index in the model list and starts unchecked, and the loop
				// below enables only those whose key is in use.
				var wkview = new DisplayViewType(i, _model.AvailableDisplaySettings[i], false);
				wkview.PropertyChanged += available_PropertyChanged;
				_availables.Add(wkview);
			}

			if (_nowsettings != null)
			{
				foreach (var item in _nowsettings)
				{
					foreach (var key in item.Keys)
					{
						for (int i = 0; i < _availables.Count; i++)
						{
							// Only the first available item with a matching Key is enabled, and a
							// key with no match enables nothing.
							if (key == _availables[i].Key)
							{
								_availables[i].SetEnable(true);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 現在の設定を更新
		/// </summary>
		private void updateNowSettings()
		{
			_nowsettings.Clear();

			// Example: paths with SourceIDs 0, 1, 0 give two items, one holding both source-0
			// paths and one for source 1.
			var wk = new Dictionary<uint, List<DisplayPathInfo>>();
			// sourceIDの出現順序付け辞書の作成
			for (int i = 0; i < _model.NowDisplaySettings.Count; i++)
			{
				var id = _model.NowDisplaySettings[i].SourceID;
				if(!wk.ContainsKey(id))
				{
					wk.Add(id, new List<DisplayPathInfo>());
				}
				wk[id].Add(_model.NowDisplaySettings[i]);
			}

			foreach(uint id in wk.Keys)
			{
				DisplayItemViewType viewtype = new DisplayItemViewType(wk[id]);

				// Topologyが拡張以外は画像の移動は不可に
				if (_model.SelectedTopology != Topology.Extend)
				{
					// Outside Extend mode every item gets a fixed 1024×768 size and
					// IsShowContextMenu false.
					viewtype.Width = 1024;
					viewtype.Height = 768;
					viewtype.IsShowContextMenu = false;
				}
				else
				{
					viewtype.IsShowContextMenu = true;
				}

				viewtype.PropertyChanged += settings_PropertyChanged;
				_nowsettings.Add(viewtype);
			}


			LogHelper.Write("NowSettings is updated in viewmodel");

			foreach (var d in _nowsettings)
			{
				LogHelper.Write("{0} {1} {2} {3}", d.DisplayName, d.SourceID, d.X, d.Y);
			}
			updateSizes();
		}

		/// <summary>
		/// 現在の設定にもとづいた画面描画Sizeの更新
		/// </summary>
		private void  updateSizes()
		{
			// 表示画面を重描いしたRECTを取得
			var r = RectanglesCalculater.GetMaxRectForArrange(_nowsettings);

			// Negating the bounding rectangle's origin moves its left and top edges to 0. Example:
			// r = (-1920, 0, 3840, 1080) gives OffsetX 1920, OffsetY 0 and ScreenRatio 1080 / 3840
			// = 0.28125.
			OffsetX = -1 * r.X;
			OffsetY = -1 * r.Y;

			AllWidth = r.Width;
			AllHeight = r.Height;
			// A zero width or height would make the ratio infinite or NaN, so 1 is used instead.
			if (AllWidth != 0 && AllHeight != 0)
			{
				ScreenRatio = (AllHeight) / (AllWidth);
			}
			else
			{
				ScreenRatio = 1;
			}

			OnPropertyChanged("OffsetX", "OffsetY", "AllWidth", "AllHeight", "ScreenRatio");
		}

		/// <summary>
		/// 設定可能なディスプレイ選択時に、表示動作が決定するまで動作するハンドラー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void available_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DisplayViewType target = (DisplayViewType)sender;
			switch (e.PropertyName)
			{
				case "IsEnabled":
					if (target.IsEnabled)
					{
						// AddDisplayPath returns false when the model refuses the display. The
						// check box is then reset with SetEnable(false) and an error is set on
						// AvailableDisplays.
						if (_model.AddDisplayPath(target.Value))
						{
							ClearError("AvailableDisplays");
							updateNowSettings();
							if (SelectedTopology == Topology.Internal)
							{
								// In single-display mode the check boxes are rebuilt, so they
								// again match the keys now in use.
								updateAvailableItems();
							}
							OnPropertyChanged("NowDisplaySettings", "AvailableDisplays");
						}
						else
						{
							target.SetEnable(false);
							SetError("AvailableDisplays", Resources.Error_CannotAddDisplayAnyMore);
							OnPropertyChanged("AvailableDisplays");
						}
					}
					else
					{
						ClearError("AvailableDisplays");
						_model.RemoveDisplayPath(target.Value);
						updateNowSettings();

						// 残った画面の位置の補正
						var mainDisplay = RectanglesCalculater.GetMainDisplay(_model.NowDisplaySettings);
						// After a removal, every remaining screen except the main one is placed
						// again against a copy of the list. Sizes are then recomputed, because
						// positions changed after updateNowSettings last computed them.
						for (int i = 0; i < _nowsettings.Count; i++)
						{
							if (mainDisplay != _nowsettings[i].SourceID)
							{
								RectanglesCalculater.ArrangeDisplayPostion(_nowsettings[i], new List<DisplayItemViewType>(_nowsettings));
							}
						}

						updateSizes();

						OnPropertyChanged("NowDisplaySettings", "AvailableDisplays");
					}
					break;
			}
		}

		/// <summary>
		/// 現在の画面設定リストの任意の項目のプロパティーが変わった時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DisplayItemViewType item = (DisplayItemViewType) sender;

			switch (e.PropertyName)
			{
			case "IsMainDisplay":
	            
				// Checking the primary menu item makes this source main in the model and rebuilds.
				// Unchecking it sets it back with SetMainDisplay(true), so there is always a
				// primary screen.
				if (item.IsMainDisplay)
				{
					// Directxでのプライマリースクリーンの設定と同じ挙動を行う
					RectanglesCalculater.SetMainDisplay(item.SourceID, _model.NowDisplaySettings);
	                
					updateNowSettings();
				}
				else
				{
					item.SetMainDisplay(true);
				}

				OnPropertyChanged("NowDisplaySettings");
				break;
			case "SourceID":
				break;
			case "Position":
				{
					// 配置の状態によっては、マスター画面がもっとほかの画面との接続具合によっては、座標がマイナスになることもあり
					// スクリーンサイズが0原点というDIrectXのシステムに問題がある
					uint mainid = item.IsMainDisplay ? item.SourceID : RectanglesCalculater.GetMainDisplay(_model.NowDisplaySettings);
					// mainid is read before ArrangeDisplayPostion moves the item, and
					// SetMainDisplay applies it again afterwards so the same source stays main.
					// The rebuild then picks up the new positions.
					RectanglesCalculater.ArrangeDisplayPostion(item, new List<DisplayItemViewType>(_nowsettings));
					RectanglesCalculater.SetMainDisplay(mainid, _model.NowDisplaySettings);
	               
					// 画面の位置設定の反映
					updateNowSettings();
					OnPropertyChanged("NowDisplaySettings");
					break;
				}
			}
		}

		/// <summary>
		/// 接続されているディスプレイ機器リストに更新があったときの処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}


		#endregion

	}
}
