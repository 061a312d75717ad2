/*
 * Holds the sizes a sample window preview is drawn with, and the system window colour used to tint
 * it. Eight dependency properties carry the caption, menu and scroll bar dimensions, three font
 * sizes, the border thickness and the caption padding. Each starts at a fixed default (17 for
 * dimensions, 11 for fonts, a uniform 1 for both thicknesses) until a binding or caller supplies a
 * value. The CLR properties only forward to GetValue and SetValue. The constructor builds the
 * markup first, then asks the Desktop Window Manager for its colorization colour once and keeps it
 * as a brush.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.TextScale.UserControls
{
    /// <summary>
    /// WindowSampleControl.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowSampleControl : UserControl
    {
        /// <summary>
        /// キャプション高さ依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundCaptionHeightProperty =
            DependencyProperty.Register("BoundCaptionHeight",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(17.0));


        /// <summary>
        /// メニュー高さ依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundMenuHeightProperty =
            DependencyProperty.Register("BoundMenuHeight",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(17.0));

        /// <summary>
        /// スクロールバーの幅依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundScrollBarWidthProperty =
            DependencyProperty.Register("BoundScrollBarWidth",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(17.0));

        /// <summary>
        /// キャプションフォント依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundCaptionFontSizeProperty =
            DependencyProperty.Register("BoundCaptionFontSize",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(11.0));

        /// <summary>
        /// メニュー依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundMenuFontSizeProperty =
            DependencyProperty.Register("BoundMenuFontSize",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(11.0));

        /// <summary>
        /// コンテンツフォント依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundContentsFontSizeProperty =
            DependencyProperty.Register("BoundContentsFontSize",
                typeof(double),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(11.0));

        /// <summary>
        /// 枠線の太さ依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundWindowBorderSizeProperty =
            DependencyProperty.Register("BoundWindowBorderSize",
                typeof(Thickness),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(new Thickness(1)));

        /// <summary>
        /// キャプションのパディング依存プロパティ
        /// </summary>
        public static readonly DependencyProperty BoundCaptionPaddedSizeProperty =
            DependencyProperty.Register("BoundCaptionPaddedSize",
                typeof(Thickness),
                typeof(WindowSampleControl),
                new FrameworkPropertyMetadata(new Thickness(1)));

        /// <summary>
        /// キャプション高さ依存プロパティ
        /// </summary>
        public double BoundCaptionHeight
        {
            // The getter only casts the stored value, and the cast holds because the property is
            // registered as double, so the property system rejects values of any other type.
            get
            {
                return (double)GetValue(BoundCaptionHeightProperty);
            }
            // Keep this setter to a bare SetValue: WPF bindings, styles and animations write the
            // dependency property directly without calling this setter, so any logic placed here
            // would run only for assignments made in code.
            set
            {
                SetValue(BoundCaptionHeightProperty, value);
            }
        }

        /// <summary>
        /// メニュー高さ依存プロパティ
        /// </summary>
        public double BoundMenuHeight
        {
            get
            {
                return (double)GetValue(BoundMenuHeightProperty);
            }
            set
            {
                SetValue(BoundMenuHeightProperty, value);
            }
        }

        /// <summary>
        /// スクロールバーの幅依存プロパティ
        /// </summary>
        public double BoundScrollBarWidth
        {
            get
            {
                return (double)GetValue(BoundScrollBarWidthProperty);
            }
            set
            {
                SetValue(BoundScrollBarWidthProperty, value);
            }
        }

        /// <summary>
        /// キャプションフォント依存プロパティ
        /// </summary>
        public double BoundCaptionFontSize
        {
            get
            {
                return (double)GetValue(BoundCaptionFontSizeProperty);
            }
            set
            {
                SetValue(BoundCaptionFontSizeProperty, value);
            }
        }

        /// <summary>
        /// メニューフォント依存プロパティ
        /// </summary>
        public double BoundMenuFontSize
        {
            get
            {
                return (double)GetValue(BoundMenuFontSizeProperty);
            }
            set
            {
                SetValue(BoundMenuFontSizeProperty, value);
            }
        }

        /// <summary>
        /// コンテンツフォント依存プロパティ
        /// </summary>
        public double BoundContentsFontSize
        {
            get
            {
                return (double)GetValue(BoundContentsFontSizeProperty);
            }
            set
            {
                SetValue(BoundContentsFontSizeProperty, value);
            }
        }

        /// <summary>
        /// 枠線の太さ依存プロパティ
        /// </summary>
        public Thickness BoundWindowBorderSize
        {
            // Thickness is a value type, so the caller gets a copy; changing one side of it has no
            // effect until the whole Thickness is assigned back through the setter.
            get
            {
                return (Thickness)GetValue(BoundWindowBorderSizeProperty);
            }
            set
            {
                SetValue(BoundWindowBorderSizeProperty, value);
            }
        }

        /// <summary>
        /// キャプションのパディング依存プロパティ
        /// </summary>
        public Thickness BoundCaptionPaddedSize
        {
            get
            {
                return (Thickness)GetValue(BoundCaptionPaddedSizeProperty);
            }
            set
            {
                SetValue(BoundCaptionPaddedSizeProperty, value);
            }
        }

        /// <summary>
        /// DWMのカラー
        /// </summary>
        public SolidColorBrush DwmColorBrush { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WindowSampleControl()
        {
            // InitializeComponent loads the control's markup and must run before anything touches
            // named elements; the colour lookup that follows does not depend on it.
            this.InitializeComponent();
            UInt32 color;
            Boolean opaque;
            // Because the import uses PreserveSig false, a failing HRESULT is raised as an
            // exception instead of being returned, so any failure of this call makes construction
            // of the control throw.
            DwmGetColorizationColor(out color, out opaque);
            // The colour arrives packed as 0xAARRGGBB, and each shift-and-mask pulls out one byte:
            // 0xC0112233 gives alpha 0xC0, red 0x11, green 0x22 and blue 0x33, so the DWM alpha
            // becomes the brush opacity.
            var c = System.Windows.Media.Color.FromArgb((Byte)((color >> 24) & 0xff), (Byte)((color >> 16) & 0xff), (Byte)((color >> 8) & 0xff), (Byte)((color >> 0) & 0xff));
            // The brush is captured only at construction, so a control that already exists keeps
            // this colour.
            DwmColorBrush = new SolidColorBrush(c);
        }

        /// <summary>
        /// ウィンドウのカラー
        /// </summary>
        /// <param name="ColorizationColor"></param>
        /// <param name="ColorizationOpaqueBlend"></param>
        [DllImport("dwmapi.dll", EntryPoint = "DwmGetColorizationColor", PreserveSig = false)]
        private static extern void DwmGetColorizationColor(
            out UInt32 ColorizationColor,
            [MarshalAs(UnmanagedType.Bool)]out bool ColorizationOpaqueBlend);


    }
}
