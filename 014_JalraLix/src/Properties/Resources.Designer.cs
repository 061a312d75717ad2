namespace JalraLix.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスと ResGen または Visual Studio のようなツールを使用して
    // 自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JalraLix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティを
        ///   オーバーライドします。このプロパティは、
        ///   厳密に型指定されたこのリソース クラスを使用してすべてのリソース参照を検索します。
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
        
        public static string App_Name {
            get {
                return ResourceManager.GetString("App_Name", resourceCulture);
            }
        }
        
        public static string App_ShortName {
            get {
                return ResourceManager.GetString("App_ShortName", resourceCulture);
            }
        }

        public static string Button_Apply {
            get {
                return ResourceManager.GetString("Button_Apply", resourceCulture);
            }
        }
        
        public static string Button_Cancel {
            get {
                return ResourceManager.GetString("Button_Cancel", resourceCulture);
            }
        }

        public static string Button_Default {
            get {
                return ResourceManager.GetString("Button_Default", resourceCulture);
            }
        }

        public static string Button_LogoffLater {
            get {
                return ResourceManager.GetString("Button_LogoffLater", resourceCulture);
            }
        }

        public static string Button_LogoffLaterWin7 {
            get {
                return ResourceManager.GetString("Button_LogoffLaterWin7", resourceCulture);
            }
        }
        
        public static string Button_LogoffNow {
            get {
                return ResourceManager.GetString("Button_LogoffNow", resourceCulture);
            }
        }

        public static string Button_LogoffNowWin7 {
            get {
                return ResourceManager.GetString("Button_LogoffNowWin7", resourceCulture);
            }
        }
        
        public static string Button_OK {
            get {
                return ResourceManager.GetString("Button_OK", resourceCulture);
            }
        }

        public static string Button_OpenScreenResolution {
            get {
                return ResourceManager.GetString("Button_OpenScreenResolution", resourceCulture);
            }
        }

        public static string Button_OtherSettings {
            get {
                return ResourceManager.GetString("Button_OtherSettings", resourceCulture);
            }
        }

        public static string Button_RestartLater {
            get {
                return ResourceManager.GetString("Button_RestartLater", resourceCulture);
            }
        }

        public static string Button_RestartNow {
            get {
                return ResourceManager.GetString("Button_RestartNow", resourceCulture);
            }
        }
        
        public static string Warn_Logoff {
            get {
                return ResourceManager.GetString("Warn_Logoff", resourceCulture);
            }
        }
        
        public static string Warn_LogoffWin7 {
            get {
                return ResourceManager.GetString("Warn_LogoffWin7", resourceCulture);
            }
        }

        public static string Warn_Restart {
            get {
                return ResourceManager.GetString("Warn_Restart", resourceCulture);
            }
        }
    }
}
