/*
 * Keeps a list pairing each current display path with a gamma manager built for it. UpdateDevices
 * rebuilds the list from a GPU-backed display device and keeps only paths whose GetColor call
 * succeeds. The indexer, GetItems and SetItem work by position, so the list stays empty until
 * UpdateDevices runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Color.Model
{
    /// <summary>
    /// ディスプレイ管理
    /// </summary>
    public class DisplayManagerModel : ModelBase
    {
        //--------------------------------------------------
        // フィールド定義
        //--------------------------------------------------
        private List<Tuple<DisplayPathInfo, GammaManagerModel>> _devices = new List<Tuple<DisplayPathInfo, GammaManagerModel>>();



        //-- プロパティ -------------------

        /// <summary>
        /// [] 指定した要素へのアクセスを取得または設定
        /// </summary>
        /// <param name="index">取得または設定するデバイスのインデックス</param>
        public Tuple<DisplayPathInfo, GammaManagerModel> this[int index]
        {
            get
            {
                // An out-of-range index, including any index on an empty list, returns null
                // instead of throwing.
                if (0 <= index && index < _devices.Count)
                    return _devices[index];
                return null;
            }
        }




        //-- 関数 -------------------

        /// <summary>
        /// ディスプレイ デバイス情報を一覧に登録する
        /// </summary>
        /// <remarks>
        /// 現状、ディスプレイに表示されているものを取得するので
        /// ディスプレイに表示してない環境があるとすると取得できない
        /// </remarks>
        public void UpdateDevices()
        {
            // Clearing first means a call that finds no displays leaves no stale entries.
            _devices.Clear();
            using (var disp = DisplayDevice.CreateInstanceByRealGPU())
            {
                foreach (var path in disp.GetCurrentDisplay())
                {
                    // A foreach variable can't be passed by ref, so this copy receives GetColor's
                    // changes and is what gets stored.
                    var path_local = path;
                    if (disp.GetColor(ref path_local) != DisplayErrorCode.Success)
                        continue;

                    _devices.Add(new Tuple<DisplayPathInfo, GammaManagerModel>(path_local, new GammaManagerModel(path_local)));
                }
            }
        }

        /// <summary>
        /// ディスプレイ デバイス情報の取得
        /// </summary>
        public IEnumerable<Tuple<DisplayPathInfo, GammaManagerModel>> GetItems()
        {
            // Entries are yielded lazily, so calling UpdateDevices during enumeration makes the
            // List enumerator throw.
            foreach (var device in _devices)
                yield return device;
        }

        /// <summary>
        /// ディスプレイ デバイス情報の設定
        /// </summary>
        /// <param name="index">登録位置</param>
        /// <param name="model">ガンマデータ</param>
        public void SetItem(int index, GammaManagerModel model)
        {
            if (0 <= index && index < _devices.Count)
            {
                // Tuples are read-only, so a new one keeps the stored path and swaps only the
                // gamma manager.
                _devices[index] = new Tuple<DisplayPathInfo, GammaManagerModel>(_devices[index].Item1, model);
            }
        }
    }
}
