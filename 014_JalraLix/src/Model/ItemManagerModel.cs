/*
 * The pages the host shows, read at start from the page list beside the program (ItemList.txt).
 * Each line names a list and a type: "<depth> <type>, <assembly>", depth 0 for the main list and
 * 1 for the "other settings" list; "notify <type>, <assembly>" lines name the notification models
 * (NotifactionItemManagerModel). '#' starts a comment. A page type is an IItemViewModelInstance:
 * it is created by its parameterless constructor and its Instance is the page. A page that cannot
 * be loaded is logged and left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;

namespace JalraLix.Model
{
    public class ItemManagerModel
    {
        /// <summary>
        /// ページ一覧のファイル名 (プログラムと同じフォルダ)
        /// </summary>
        public const string ItemListFileName = "ItemList.txt";

        private static ItemManagerModel _instance;

        private readonly List<List<IItemViewModel>> _items = new List<List<IItemViewModel>>();

        public static ItemManagerModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ItemManagerModel(DefaultItemListPath);
                }
                return _instance;
            }
        }

        public static string DefaultItemListPath
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ItemListFileName); }
        }

        public ItemManagerModel(string listPath)
        {
            foreach (KeyValuePair<string, string> entry in ReadList(listPath))
            {
                int depth;
                if (!int.TryParse(entry.Key, out depth) || depth < 0)
                {
                    continue;
                }
                try
                {
                    IItemViewModelInstance instance = (IItemViewModelInstance)Activator.CreateInstance(Type.GetType(entry.Value, true));
                    IItemViewModel item = instance.Instance;
                    while (_items.Count <= depth)
                    {
                        _items.Add(new List<IItemViewModel>());
                    }
                    _items[depth].Add(item);
                }
                catch (Exception e)
                {
                    LogHelper.Write("Cannot load page {0}: {1}", entry.Value, e.Message);
                }
            }
        }

        /// <summary>
        /// リストの階層数 (メイン, その他)
        /// </summary>
        public int ItemDepth
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// 階層のページ
        /// </summary>
        public IEnumerable<IItemViewModel> this[int depth]
        {
            get { return _items[depth]; }
        }

        /// <summary>
        /// 一覧ファイルを (リスト名, 型名) の並びとして読む
        /// </summary>
        public static List<KeyValuePair<string, string>> ReadList(string listPath)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            if (!File.Exists(listPath))
            {
                LogHelper.Write("No item list: {0}", listPath);
                return list;
            }
            foreach (string raw in File.ReadAllLines(listPath))
            {
                string line = raw.Trim();
                int space = line.IndexOfAny(new char[] { ' ', '\t' });
                if (line.StartsWith("#") || space < 0)
                {
                    continue;
                }
                list.Add(new KeyValuePair<string, string>(line.Substring(0, space), line.Substring(space).Trim()));
            }
            return list;
        }
    }
}
