namespace Solvimex.Display.ConfigurationNotify.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solvimex.Display.ConfigurationNotify.Properties.Resources", typeof(Resources).Assembly);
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
        ///   「Display Utility」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Plugin_Caption {
            get {
                return ResourceManager.GetString("Plugin_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「クリックでディスプレイ接続ポートの機能設定が変更できます。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Toast_Click {
            get {
                return ResourceManager.GetString("Toast_Click", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「始めて接続されたディスプレイの識別をしますか？」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Toast_Configuration {
            get {
                return ResourceManager.GetString("Toast_Configuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「注意!!外部出力コネクター部品の故障の原因になります。クリックで詳細を表示します。」 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Toast_Warning {
            get {
                return ResourceManager.GetString("Toast_Warning", resourceCulture);
            }
        }
    }
}
