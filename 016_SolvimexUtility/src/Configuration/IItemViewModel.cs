/*
 * A settings page as the host sees it: its names (the host selects a page by "NameSpace.Name" or
 * by Name), whether it works on this system (the host shows only such pages), its view, the four commands behind the host's Commit/Default/Cancel/Help buttons, the
 * data and stages the host stores after a commit, and the culture resources it merges.
 */
using System.Globalization;
using Solvimex.Utility.Misc;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定項目の ViewModel
    /// </summary>
    public interface IItemViewModel
    {
        int ID { get; set; }

        string Name { get; }

        string NameSpace { get; }

        /// <summary>
        /// このシステムで動作するかどうか
        /// </summary>
        bool IsSupprotedBySystem { get; }

        /// <summary>
        /// 表示するビュー
        /// </summary>
        object ContentObject { get; }

        DelegateCommand CommitCommand { get; }

        DelegateCommand DefaultCommand { get; }

        DelegateCommand CancelCommand { get; }

        DelegateCommand HelpCommand { get; }

        /// <summary>
        /// 適用したステージ
        /// </summary>
        ApplyStage CommitedStage { get; }

        /// <summary>
        /// 反映に必要なステージ
        /// </summary>
        ApplyStage RequireStage { get; }

        /// <summary>
        /// 保存する設定データ (保存するものがない場合は null)
        /// </summary>
        ConfigData GetConfigData();

        /// <summary>
        /// 言語リソース (ResourceDictionary) の Uri
        /// </summary>
        string GetResourceUri();

        void ChangeCulture(CultureInfo ci);

        /// <summary>
        /// ビューを生成する
        /// </summary>
        void InitializeComponent();
    }
}
