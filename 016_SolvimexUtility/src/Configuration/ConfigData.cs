/*
 * One module's stored settings: either a reference to a settings file (SourceUri, written with the
 * profile folder in environment-variable form so that it stays valid for another user or machine)
 * or the settings themselves as data sets keyed by data set name (Plugins), each holding
 * Name/Value tables made by MakePluginTable.
 */
using System;
using System.Data;
using Solvimex.Utility.BaseType;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定データ
    /// </summary>
    public class ConfigData : XMLSerializable<ConfigData>
    {
        /// <summary>
        /// 設定ファイルの Uri (例: file://%APPDATA%/Solvimex/DisplayUtility/Color/ColorSettings.xml)
        /// </summary>
        public string SourceUri { get; set; }

        /// <summary>
        /// 設定値 (DataSet 名 → DataSet)
        /// </summary>
        public SerializableDictionary<string, DataSet> Plugins { get; set; }

        public ConfigData()
        {
            SourceUri = string.Empty;
            Plugins = new SerializableDictionary<string, DataSet>();
        }

        /// <summary>
        /// 環境変数を展開した Uri を返す。空の場合や Uri にならない場合は null。
        /// </summary>
        public static string ExpandSourceUri(string sourceUri)
        {
            if (string.IsNullOrEmpty(sourceUri))
            {
                return null;
            }
            // %APPDATA% expands to a path with backslashes ("file://C:\Users\..."): make it a URI path.
            string expanded = Environment.ExpandEnvironmentVariables(sourceUri).Replace('\\', '/');
            Uri uri;
            if (!Uri.TryCreate(expanded, UriKind.Absolute, out uri))
            {
                return null;
            }
            return uri.AbsoluteUri;
        }

        /// <summary>
        /// Name / Value の2列を持つ設定値テーブルを作る
        /// </summary>
        public static DataTable MakePluginTable(string name)
        {
            var dt = new DataTable(name);
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Value", typeof(string));
            return dt;
        }
    }
}
