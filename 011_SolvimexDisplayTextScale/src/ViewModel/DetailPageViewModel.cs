using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System;
#if DEBUG
#endif
using Solvimex.Utility.Misc;
using Solvimex.Display.TextScale.Model;

namespace Solvimex.Display.TextScale.ViewModel
{
    /// <summary>
    /// DetailPageのViewModel
    /// </summary>
    public class DetailPageViewModel : ViewModelBase
    {

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand _customizeCommand;

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private TextSizeType _undotextsizekind;

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand _undoCommand;

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand _largerTextCommand;

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand _smallerTextCommand;

        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand<TextSizeType> _selectTextSizeKindCommand;

        private TextScaleModel _model;

        /// <summary>
        /// Modelの更新
        /// </summary>
        public SortedDictionary<TextSizeType, String> Items
        {
            get { return _model.ScenarioList; }
        }

        /// <summary>
        /// Modelの現在値
        /// </summary>
        public TextSizeType SelectedValue
        {
            get
            {
                return _model.SelectedKind;
            }
            set
            {
                if(value == TextSizeType.None)
                    return;
                _model.SelectedKind = value;
                OnPropertyChanged("SelectedValue");
            }
        }


        /// <summary>
        /// 説明(Modelから取得)
        /// </summary>
        public string ItemDescription
        {
            get
            {
                if (_model.SelectedItem != null)
                {
                    return _model.SelectedItem.Description;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// キャプションの高さ(単位：DIP)
        /// </summary>
        public double CaptionHeight
        {
            get;
            set;
        }

        /// <summary>
        /// メニューの高さ(単位：DIP)
        /// </summary>
        public double MenuHeight
        {
            get;
            set;
        }

        /// <summary>
        /// スクロールバーの太さ(単位：DIP)
        /// </summary>
        public double ScrollBarWidth
        {
            get;
            set;
        }

        /// <summary>
        /// キャプションのフォントサイズ(単位：DIP)
        /// </summary>
        public double CaptionFontSize
        {
            get;
            set;
        }

        /// <summary>
        /// メニューのフォントサイズ(単位：DIP)
        /// </summary>
        public double MenuFontSize
        {
            get;
            set;
        }

        /// <summary>
        /// コンテンツのフォントサイズ(単位：DIP)
        /// </summary>
        public double ContentsFontSize
        {
            get;
            set;
        }

        /// <summary>
        /// ウィンドウの枠線(単位：DIP)
        /// </summary>
        public Thickness WindowBorderSize
        {
            get;
            set;
        }

        /// <summary>
        /// キャプションの上下のパディング(単位：DIP)
        /// </summary>
        public Thickness CaptionPaddedSize
        {
            get;
            set;
        }

        private bool _isEditable = false;

        /// <summary>
        /// Windowメトリック編集可能
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        public bool IsAdjustMouseSpeed 
        { 
            get
            {
                return _model.IsAdjustMouseSpeed;
            }
            set
            {
                GotoCustomize(DPIScaleValue, value);
            }
        }

        /// <summary>
        /// マウス
        /// </summary>
        public int MouseSpeed
        {
            get { return _model.SelectedItem.MouseSpeed; } 
        }

        /// <summary>
        /// 表示スケール値
        /// </summary>
        public int DPIScaleValue 
        {
            get
            {
                return _model.SelectedItem.VirtualDPI.Scale;
            }
            set
            {
                if (value != _model.SelectedItem.VirtualDPI.Scale)
                {
                    GotoCustomize(value, IsAdjustMouseSpeed);
                }
            }
        }

        /// <summary>
        /// 表示スケールのテキスト
        /// </summary>
        public string DPIScaleText
        {         
            get
            { 
                return _model.SelectedItem.VirtualDPI.Scale.ToString(); 
            }
        }

        /// <summary>
        /// 現在値の表示スケールのテキスト
        /// </summary>
       public string NowDPIScaleText
        {
            get
            {
                if (_model.SelectedItem != null)
                {
                    return _model.SelectedItem.RealDPI.Scale.ToString();
                }
                return String.Empty;
            }
        }


        /// <summary>
        /// 最大の表示スケール
        /// </summary>
        public double MaxTextScaleSize
        {
            get { return _model.MaxTextScaleSize; }
        }

        /// <summary>
        /// 最小の表示スケール
        /// </summary>
        public double MinTextScaleSize
        {
            get { return _model.MinTextScaleSize; }
        }

        /// <summary>
        /// 表示スケールの刻み
        ///
        /// </summary>
        public double StepTextScaleSize
        {
            get { return _model.StepTextScaleSize; }
        }

        /// <summary>
        /// 表示スケールの目盛り
        /// </summary>
        public DoubleCollection TicksTextScale
        {
            get
            {
                var tickets = new DoubleCollection(_model._wmScales.Count);
                foreach(var item in _model._wmScales.Keys)
                {
                    tickets.Add(item);
                }
                return tickets;
            }
        }

        /// <summary>
        /// 通常フォントがサポートされているかどうか
        /// </summary>
        public bool IsSupportedNormalFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Normal);
            }
        }

        /// <summary>
        /// 大きいフォントがサポートされているかどうか
        /// </summary>
        public bool IsSupportedLargeFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Large);
            }
        }

        /// <summary>
        /// 小さいフォントがサポートされているかどうか
        /// </summary>
        public bool IsSupportedSmallFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Small);
            }
        }

        /// <summary>
        /// Nativeフォント(100%)がサポートされているかどうか
        /// </summary>
        public bool IsSupportedNativeFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Native);
            }
        }


        Dictionary<int, TextSizeType> _scenarios = new Dictionary<int,TextSizeType>();


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DetailPageViewModel()
        {
            _model = TextScaleModel.GetInstance();

            if (_model.SelectedKind == TextSizeType.None)
            {
                _model.SelectedKind = TextSizeType.Custom;
            }
            if (_model.SelectedKind == TextSizeType.Custom)
            {
                IsEditable = true;
            }

            foreach(var scenario in _model._wmScenarios.Keys)
            {
                if (scenario == TextSizeType.Custom)
                    continue;
                if(!_scenarios.ContainsKey(_model._wmScenarios[scenario].VirtualDPI.Scale))
                {
                    _scenarios.Add(_model._wmScenarios[scenario].VirtualDPI.Scale, scenario);
                }
            }
            if (_model.SelectedItem != null)
            {
                updateWindowMetrics(_model.SelectedItem);
            }
            _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_model_PropertyChanged);
        }

        /// <summary>
        /// Modelのプロパチェンジイベントのハンドラを解除する
        /// </summary>
        internal void Release()
        {
            _model.PropertyChanged -= _model_PropertyChanged;
        }

        /// <summary>
        /// 詳細設定を行う
        /// </summary>
        public DelegateCommand CustomizeCommand
        {
            get
            {
                return _customizeCommand ?? (_customizeCommand = new DelegateCommand(GotoCustomize, canCustomizeDetail));
            }
        }

        /// <summary>
        /// 詳細設定ができるかどうか
        /// </summary>
        /// <returns></returns>
        private bool canCustomizeDetail()
        {
            return (!IsEditable && _model.SelectedKind != TextSizeType.Custom);
        }

        /// <summary>
        /// 詳細設定モードへ移行
        /// </summary>
        private void GotoCustomize()
        {
            _undotextsizekind = _model.SelectedItem.TextSizeKind;

            GotoCustomize(DPIScaleValue, IsAdjustMouseSpeed);
        }

      

        /// <summary>
        /// 詳細設定モードへ移行
        /// </summary>
        /// <param name="baseval"></param>
        /// <param name="isadjustMouseSpeed"></param>
        private void GotoCustomize(int baseval, bool isadjustMouseSpeed)
        {
            _model.MakeCustomScenario(baseval);
            _model.IsAdjustMouseSpeed = isadjustMouseSpeed;

            if (isadjustMouseSpeed && _scenarios.Keys.Contains(baseval))
            {
                _model.SelectKind(_scenarios[baseval]);
            }
            else
            {
                _model.SelectKind(TextSizeType.Custom, isadjustMouseSpeed);
            }
            IsEditable = true;
        }

        /// <summary>
        /// Undoを行う
        /// </summary>
        public DelegateCommand UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = new DelegateCommand(DoUndo, canUndo));
            }
        }

        /// <summary>
        /// Undoできるかどうか
        /// </summary>
        /// <returns></returns>
        private bool canUndo()
        {
            return (IsEditable && _undotextsizekind != TextSizeType.None);
        }

        /// <summary>
        /// Undoを行う
        /// </summary>
        private void DoUndo()
        {
            var undokind = _undotextsizekind;
            _undotextsizekind = TextSizeType.None;

            _model.IsAdjustMouseSpeed = true;
            _model.SelectedKind = undokind;        
            
            IsEditable = false;
        }

        /// <summary>
        /// 文字を大きくするコマンド
        /// </summary>
        public DelegateCommand LargerTextCommand
        {
            get
            {
                return _largerTextCommand ?? (_largerTextCommand = new DelegateCommand(LargetText, canLargerText));
            }
        }

        /// <summary>
        /// 文字数を大きくできるかどうか
        /// </summary>
        /// <returns></returns>
        private bool canLargerText()
        {
            return (DPIScaleValue < _model.MaxTextScaleSize && IsEditable);
        }

        /// <summary>
        /// 文字を大きくする
        /// </summary>
        private void LargetText()
        {
            if (_model._wmScales.ContainsKey(DPIScaleValue))
            {

                var val = _model._wmScales.Where(n => n.Key > DPIScaleValue).Select(n => n.Key).First();
                DPIScaleValue = val;
            }
        }

        /// <summary>
        /// 文字を小さくするコマンド
        /// </summary>
        public DelegateCommand SmallerTextCommand
        {
            get
            {
                return _smallerTextCommand ?? (_smallerTextCommand = new DelegateCommand(SmallerText, canSmallerText));
            }
        }

        /// <summary>
        /// 文字数を小さくできるかどうか
        /// </summary>
        /// <returns></returns>
        private Boolean canSmallerText()
        {
            return (DPIScaleValue > _model.MinTextScaleSize && IsEditable);
        }

        private void SmallerText()
        {
            if (_model._wmScales.ContainsKey(DPIScaleValue))
            {
                var val = _model._wmScales.Where(n => n.Key < DPIScaleValue).Select(n => n.Key).Last();
                DPIScaleValue = val;
            }
        }

        /// <summary>
        /// テキストサイズの種類を指定するコマンド
        /// </summary>
        public DelegateCommand<TextSizeType> SelectTextSizeKindCommand
        {
            get
            {
                return _selectTextSizeKindCommand ?? (_selectTextSizeKindCommand = new DelegateCommand<TextSizeType>(DoSelectTextSizeKind, canSelectTextSizeKind));

            }
        }

        private bool canSelectTextSizeKind(Solvimex.Display.TextScale.TextSizeType parameter)
        {
            return parameter != TextSizeType.None;
        }

        /// <summary>
        /// テキストサイズの種類を指定する
        /// </summary>
        /// <param name="parameter"></param>
        private void DoSelectTextSizeKind(Solvimex.Display.TextScale.TextSizeType parameter)
        {
            SelectedValue = parameter;
        }

        /// <summary>
        /// ウィンドウメトリックの更新
        /// </summary>
        /// <param name="wm"></param>
        private void updateWindowMetrics(Solvimex.Display.TextScale.WindowMetricsClass wm)
        {
            var captionsize = wm.CaptionSize;
            CaptionHeight = captionsize.Y;
            var menusize = wm.MenuSize;
            MenuHeight = menusize.Y;
            var scrollsize = wm.ScrollSize;
            ScrollBarWidth = scrollsize.X;
            CaptionFontSize = wm.CaptionFontSize;
            MenuFontSize = wm.MenuFontSize;
            ContentsFontSize = wm.ContentsFontSize;
            WindowBorderSize = new Thickness(wm.BorderWidth + wm.PaddedBorderWidth);
            CaptionPaddedSize = new Thickness(0, 0, 0, +wm.PaddedBorderWidth);

            LogHelper.Write("MenuHeight = {0} MenuFontSize = {1} CaptionHeight = {2} CaptionFontSize = {3}",
                MenuHeight,
                MenuFontSize,
                CaptionHeight,
                CaptionFontSize);
            LogHelper.Write("WindowBorderSize = {0} CaptionPaddedSize={1}",
                WindowBorderSize.ToString(),
                CaptionPaddedSize.ToString());
            OnPropertyChanged("CaptionHeight");
            OnPropertyChanged("MenuHeight");
            OnPropertyChanged("ScrollBarWidth");
            OnPropertyChanged("CaptionFontSize");
            OnPropertyChanged("MenuFontSize");
            OnPropertyChanged("ContentsFontSize");
            OnPropertyChanged("WindowBorderSize");
            OnPropertyChanged("CaptionPaddedSize");
        }

        /// <summary>
        /// SelctedKindを更新した場合は、対応するWindowMetricを取得して、更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedKind")
            {
                updatedSelectedItem();
            }
        }

        private void updatedSelectedItem()
        {
            updateWindowMetrics(_model.SelectedItem);
            OnPropertyChanged("MouseSpeed");
            OnPropertyChanged("SelectedValue");
            OnPropertyChanged("IsEditable");
            OnPropertyChanged("IsAdjustMouseSpeed");
            OnPropertyChanged("DPIScaleValue");
            OnPropertyChanged("DPIScaleText");
            OnPropertyChanged("ItemDescription");
        }
    }
}
