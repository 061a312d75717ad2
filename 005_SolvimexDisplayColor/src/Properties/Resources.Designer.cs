namespace Solvimex.Display.Color.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solvimex.Display.Color.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource lookup に対し現在のスレッドの CurrentUICulture プロパティ
        ///   をオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「Color」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Plugin_Caption {
            get {
                return ResourceManager.GetString("Plugin_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Use the factory-tuned color profile of the internal display」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Color_Enable {
            get {
                return ResourceManager.GetString("Color_Enable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Gamma」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Label_Gamma {
            get {
                return ResourceManager.GetString("Label_Gamma", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Brightness」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Label_Brightness {
            get {
                return ResourceManager.GetString("Label_Brightness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Contrast」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Label_Contrast {
            get {
                return ResourceManager.GetString("Label_Contrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Hue」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Label_Hue {
            get {
                return ResourceManager.GetString("Label_Hue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Saturation」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Label_Saturation {
            get {
                return ResourceManager.GetString("Label_Saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Undo」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Button_Undo {
            get {
                return ResourceManager.GetString("Button_Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Reset」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Button_Reset {
            get {
                return ResourceManager.GetString("Button_Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Same as All」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Button_SyncToWhite {
            get {
                return ResourceManager.GetString("Button_SyncToWhite", resourceCulture);
            }
        }
    }
}
