/*
 * The settings the pages commit, kept in the user's profile folder (ProfileClass.ProfileFolderName)
 * as DspConf.xml: each page's last committed ConfigData, keyed by "NameSpace.Name" in a
 * ConfigDataContainer, and the stage it was committed at. UpdateSetting stages a page's data (a
 * page with nothing to store drops its earlier data), CommitSettings writes the file. The file is
 * read first, so that what the other pages committed before stays.
 */
using System.IO;
using Solvimex.Utility.BaseType;
using Solvimex.Utility.Configuration;

namespace JalraLix.Model
{
    public class DspConfModel
    {
        /// <summary>
        /// 保存する内容
        /// </summary>
        public class DspConf : XMLSerializable<DspConf>
        {
            public ConfigDataContainer Settings { get; set; }

            public SerializableDictionary<string, ApplyStage> Stages { get; set; }

            public DspConf()
            {
                Settings = new ConfigDataContainer();
                Stages = new SerializableDictionary<string, ApplyStage>();
            }
        }

        public const string FileName = "DspConf.xml";

        private static DspConfModel _instance;

        private readonly string _path;

        private readonly DspConf _conf;

        public static DspConfModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DspConfModel(Path.Combine(ProfileClass.ProfileFolderName, FileName));
                }
                return _instance;
            }
        }

        public DspConfModel(string path)
        {
            _path = path;
            _conf = DspConf.LoadFromXMLFile(path) ?? new DspConf();
        }

        /// <summary>
        /// ページの設定データと適用したステージを更新する (CommitSettings で保存)
        /// </summary>
        public void UpdateSetting(string key, ConfigData data, ApplyStage stage)
        {
            if (data != null)
            {
                _conf.Settings.Configs[key] = data;
            }
            else
            {
                _conf.Settings.Configs.Remove(key);
            }
            _conf.Stages[key] = stage;
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        public void CommitSettings()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            _conf.SaveToXMLFile(_path);
        }
    }
}
