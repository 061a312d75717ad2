/*
 * Backs the simple picker where the user chooses one of the preset text sizes. The selection lives
 * in the shared model: both the command and the TextSizeKind setter write SelectedKind there. The
 * model's SelectedKind notification raises TextSizeKind again, so a change made through another
 * view also reaches this one. Sample font sizes for the four presets are read once at
 * construction, and the support flags tell the view which presets the model offers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Solvimex.Display.TextScale.Model;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.TextScale.ViewModel
{
    /// <summary>
    /// ユーザーが倍率を選択するためのViewModel
    /// </summary>
    public class UserSelectViewModel : ViewModelBase
    {
        /// <summary>
        /// プロパティ定義（_variable)
        /// </summary>
        private DelegateCommand<TextSizeType> _selectTextSizeKindCommand;

        /// <summary>
        /// Obtained from TextScaleModel.GetInstance, the same call the other view models use, so
        /// the selection is shared with them.
        /// </summary>
        private TextScaleModel _model;

        /// <summary>
        /// テキストサイズの種類
        /// </summary>
        public TextSizeType TextSizeKind
        {
            get
            {
                return _model.SelectedKind;
            }
            set
            {
                // Any value is passed to the model as it is; None is filtered out only on the
                // command path, by canSelectTextSizeKind.
                _model.SelectedKind = value;
                OnPropertyChanged("TextSizeKind");
            }
        }
        /// <summary>
        /// 小さいフォントのときのフォントサイズ
        /// </summary>
        public Double SmallFontSize { get; private set; }

        /// <summary>
        /// 標準フォントのときのフォントサイズ
        /// </summary>
        public Double NormalFontSize { get; private set; }

        /// <summary>
        /// 大きいフォントのときのフォントサイズ
        /// </summary>
        public Double LargeFontSize { get; private set; }

        /// <summary>
        /// Nativeフォントのときのフォントサイズ
        /// </summary>
        public Double NativeFontSize { get; private set; }

        /// <summary>
        /// 標準フォントをサポートしているかどうか
        /// </summary>
        public Boolean IsSupportedNormalFont
        {
            get
            {
                // A preset counts as supported exactly when the model holds a scenario for it; the
                // other three flags follow the same rule.
                return _model._wmScenarios.Keys.Contains(TextSizeType.Normal);
            }
        }

        /// <summary>
        /// 大きいフォントをサポートしているかどうか
        /// </summary>
        public Boolean IsSupportedLargeFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Large);
            }
        }

        /// <summary>
        /// 小さいフォントをサポートしているかどうか
        /// </summary>
        public Boolean IsSupportedSmallFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Small);
            }
        }

        /// <summary>
        /// Nativeフォントをサポートしているかどうか
        /// </summary>
        public Boolean IsSupportedNativeFont
        {
            get
            {
                return _model._wmScenarios.Keys.Contains(TextSizeType.Native);
            }
        }

        /// <summary>
        /// テキストサイズの種類を変更する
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
            // Rejecting None disables any control whose command parameter is None.
            return parameter != TextSizeType.None;
        }

        /// <summary>
        /// テキストサイズの種類を変更する
        /// </summary>
        /// <param name="parameter"></param>
        private void DoSelectTextSizeKind(Solvimex.Display.TextScale.TextSizeType parameter)
        {
            TextSizeKind = parameter;
        }

        public UserSelectViewModel()
        {
            // Each preset's contents font size is read only here, so these values stay fixed for
            // the life of this view model even if the model's scenarios change later.
            _model = TextScaleModel.GetInstance();

            //各倍率の文字倍率を取得する
            SmallFontSize = _model.GetContentsFontSize(TextSizeType.Small);
            NormalFontSize = _model.GetContentsFontSize(TextSizeType.Normal);
            LargeFontSize = _model.GetContentsFontSize(TextSizeType.Large);
            NativeFontSize = _model.GetContentsFontSize(TextSizeType.Native);

            //Modelのプロパチェンジイベントのハンドラを登録する
            _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_model_PropertyChanged);

        }

        /// <summary>
        /// SelctedKindプロパティが書き換わったらTextSizeKindをプロパチェンジを発行する
        /// </summary>
        void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SelectedKind is relayed; this view model ignores every other model
            // notification.
            if (e.PropertyName == "SelectedKind")
            {
                OnPropertyChanged("TextSizeKind");
            }
        }
    }
}
