/*
 * A user control that turns gamma, brightness and contrast settings into a drawable tone-curve
 * Geometry by way of a ColorLineViewModel. When the control loads, it builds the view model from
 * the current values of its dependency properties and copies the view model's Data into BoundData.
 * After that, changes to the input properties are forwarded to the view model, and each "Data"
 * change from the view model is copied back into BoundData and announced through PropertyChanged.
 * Nothing is forwarded until Loaded has run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.ViewModel;

namespace Solvimex.Display.Color.View
{
    /// <summary>
    /// ColorLineViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorLineViewControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until UserControl_Loaded runs. The OnPropertyChanged override checks for
        /// null, so input changes made before loading are not forwarded; the constructor call in
        /// Loaded still picks them up because it reads the current values.
        /// </summary>
        private ColorLineViewModel _viewmodel;

        /// <summary>
        /// Output of the control. It is written only from the view model's Data, and two-way
        /// binding by default pushes that geometry back to the bound source.
        /// </summary>
        public static readonly DependencyProperty BoundDataProperty =
            DependencyProperty.Register(   //プロパティ名
                            "BoundData",          //クラスの型
            typeof(Geometry), typeof(ColorLineViewControl),
            //デフォルト値の設定
                        new FrameworkPropertyMetadata(
            null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gamma, brightness and contrast each default to the ColorData built from the matching
        /// ColorParam, so an unbound control still has curve inputs when Loaded builds the view
        /// model.
        /// </summary>
        public static readonly DependencyProperty BoundGammaProperty =
            DependencyProperty.Register(   //プロパティ名
                    "BoundGamma",             //クラスの型
            typeof(ColorData), typeof(ColorLineViewControl),
            //デフォルト値の設定
                        new FrameworkPropertyMetadata(
                            ColorData.FromColorParam(ColorParam.Gamma),
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty BoundBrightnessProperty =
            DependencyProperty.Register(   //プロパティ名
                        "BoundBrightness",          //クラスの型
                        typeof(ColorData), typeof(ColorLineViewControl),
                        //デフォルト値の設定
                        new FrameworkPropertyMetadata(
                            ColorData.FromColorParam(ColorParam.Brightness),
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty BoundContrastProperty =
            DependencyProperty.Register(   //プロパティ名
                            "BoundContrast",          //クラスの型
                            typeof(ColorData), typeof(ColorLineViewControl),
                            //デフォルト値の設定
                            new FrameworkPropertyMetadata(
                                ColorData.FromColorParam(ColorParam.Contrast),
                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(
                    "Stroke",
            typeof(Brush), typeof(ColorLineViewControl),
            new FrameworkPropertyMetadata(Brushes.White));

        /// <summary>
        /// Both defaults, 512 and 1, reach the view model's constructor when these properties are
        /// left unbound.
        /// </summary>
        public static readonly DependencyProperty BoundGraphSizeProperty =
    DependencyProperty.Register(   //プロパティ名
                    "BoundGraphSize",             //クラスの型
    typeof(Int32), typeof(ColorLineViewControl),
    //デフォルト値の設定
                new FrameworkPropertyMetadata(512));

        public static readonly DependencyProperty BoundGraphStepProperty =
    DependencyProperty.Register(   //プロパティ名
                    "BoundGraphStep",             //クラスの型
    typeof(Int32), typeof(ColorLineViewControl),
    //デフォルト値の設定
                new FrameworkPropertyMetadata(1));

        public ColorLineViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ユーザーインターフェイスの初期化
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes a snapshot of all five inputs at load time. Later changes reach this instance
            // only through the OnPropertyChanged override below.
            _viewmodel = new ColorLineViewModel(BoundGamma, BoundBrightness, BoundContrast,BoundGraphSize,BoundGraphStep);

            BoundData = _viewmodel.Data;

            // The expression overload turns () => BoundData into the name "BoundData", so
            // listeners on this control's INotifyPropertyChanged are told about the first curve.
            this.OnPropertyChanged(() => BoundData);
            // Subscribing after the first copy means the initial Data is taken directly, not
            // through an event.
            _viewmodel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_viewmodel_PropertyChanged);
        }

        /// <summary>
        /// ビューモデルでプロパティが変更された場合の処理
        /// </summary>
        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Data" is mirrored; notifications for any other view-model property are
            // ignored.
            if (e.PropertyName == "Data")
            {
                BoundData = _viewmodel.Data;
                this.OnPropertyChanged(() => BoundData);
            }
        }

        #region バインディング

        /// <summary>
        /// バインドされたプロパティが変更されたとき
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call must run first so WPF's own handling of dependency property changes
            // still happens.
            base.OnPropertyChanged(e);

            if (_viewmodel != null)
            {
                // The case labels must match the names passed to DependencyProperty.Register.
                // BoundData and Stroke fall through to default, so writing BoundData from the view
                // model never loops back into it.
                switch (e.Property.Name)
                {
                    case "BoundGamma":
                        _viewmodel.Gamma = this.BoundGamma;
                        break;
                    case "BoundBrightness":
                        _viewmodel.Brightness = this.BoundBrightness;
                        break;
                    case "BoundContrast":
                        _viewmodel.Contrast = this.BoundContrast;
                        break;
                    case "BoundGraphSize":
                        _viewmodel.GraphSize = this.BoundGraphSize; 
                        break;                    
                    case "BoundGraphStep":
                        _viewmodel.GraphStep = this.BoundGraphStep;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 描画データを取得
        /// このプロパティはバインディング用なので、ソース元の値は使いません
        /// </summary>
        public Geometry BoundData
        {
            set { SetValue(BoundDataProperty, value); }
            get { return (Geometry)GetValue(BoundDataProperty); }
        }

        /// <summary>
        /// ガンマ情報を取得
        /// </summary>
        public ColorData BoundGamma
        {
            set { SetValue(BoundGammaProperty, value); }
            get { return (ColorData)GetValue(BoundGammaProperty); }
        }

        /// <summary>
        /// 明るさ
        /// </summary>
        public ColorData BoundBrightness
        {
            set { SetValue(BoundBrightnessProperty, value); }
            get { return (ColorData)GetValue(BoundBrightnessProperty); }
        }

        /// <summary>
        /// コントラスト
        /// </summary>
        public ColorData BoundContrast
        {
            set { SetValue(BoundContrastProperty, value); }
            get { return (ColorData)GetValue(BoundContrastProperty); }
        }

        /// <summary>
        /// 線色
        /// </summary>
        public Brush Stroke
        {
            set { SetValue(StrokeProperty, value); }
            get { return (Brush)GetValue(StrokeProperty); }
        }

        /// <summary>
        /// グラフサイズ
        /// </summary>
        public Int32 BoundGraphSize
        {
            set { SetValue(BoundGraphSizeProperty, value); }
            get { return (Int32)GetValue(BoundGraphSizeProperty); }
        }

        /// <summary>
        /// グラフステップ
        /// </summary>
        public Int32 BoundGraphStep
        {
            set { SetValue(BoundGraphStepProperty, value); }
            get { return (Int32)GetValue(BoundGraphStepProperty); }
        }

        #endregion

        #region プロパティ変更通知
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local first, so an unsubscribe between the null check and the
        /// call cannot cause a null call. With no subscribers this does nothing; otherwise it
        /// raises one event per name, in the order given.
        /// </summary>
        protected virtual void OnPropertyChanged(params string[] names)
        {
            var handler = this.PropertyChanged;

            if (handler == null) return;

            foreach (string name in names)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled away in builds
        /// without DEBUG. It throws ArgumentException for the first name that matches no public
        /// property of the runtime type.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        void CheckPropertyName(params string[] names)
        {
            var properties = this.GetType().GetProperties();
            foreach (string name in names)
            {
                var property = (from p in properties
                                where p.Name == name
                                select p).SingleOrDefault();

                if (property == null)
                    throw new ArgumentException(name);
            }
        }

        /// <summary>
        /// Each expression body must be a member access such as () =&gt; BoundData, which gives
        /// "BoundData". Any other body shape makes the cast throw InvalidCastException.
        /// </summary>
        protected void OnPropertyChanged<T>(params System.Linq.Expressions.Expression<Func<T>>[] propertyExpression)
        {
            this.OnPropertyChanged(propertyExpression.Select(ex => ((System.Linq.Expressions.MemberExpression)ex.Body).Member.Name).ToArray());
        }
        #endregion

    }
}
