/*
 * Base of the classes that are kept as XML files (class X : XMLSerializable<X>), written and read
 * with XmlSerializer as indented UTF-8. Loading gives null when the file is missing or cannot be
 * read as a T (the cause is logged), so callers fall back to their defaults; the async form runs
 * the same load on the thread pool.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Solvimex.Utility.Misc;

namespace Solvimex.Utility.BaseType
{
    /// <summary>
    /// XML ファイルに保存・読込できるクラスの基底クラス
    /// </summary>
    /// <typeparam name="T">派生クラス自身</typeparam>
    public abstract class XMLSerializable<T> where T : class
    {
        /// <summary>
        /// XML ファイルに保存する
        /// </summary>
        public void SaveToXMLFile(string filename)
        {
            var serializer = new XmlSerializer(typeof(T));
            var ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.IndentChars = "  ";
            ws.Encoding = Encoding.UTF8;
            using (XmlWriter writer = XmlWriter.Create(filename, ws))
            {
                serializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// XML ファイルから読み込む。ファイルがない場合、読めない場合は null。
        /// </summary>
        public static T LoadFromXMLFile(string filename)
        {
            if (!File.Exists(filename))
            {
                return null;
            }
            try
            {
                using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                LogHelper.Write("Cannot load {0}: {1}", filename, e.Message);
                return null;
            }
        }

        /// <summary>
        /// XML ファイルから非同期に読み込む。ファイルがない場合、読めない場合は null。
        /// </summary>
        public static Task<T> LoadFromXMLFileAsync(string filename)
        {
            return Task.Run(() => LoadFromXMLFile(filename));
        }
    }
}
