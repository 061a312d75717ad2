/*
 * A set of ConfigData stored in one file, keyed by text (the text scale definitions are keyed by
 * their scale percentage, e.g. "150").
 */
using Solvimex.Utility.BaseType;

namespace Solvimex.Utility.Configuration
{
    /// <summary>
    /// 設定データの集合
    /// </summary>
    public class ConfigDataContainer : XMLSerializable<ConfigDataContainer>
    {
        public SerializableDictionary<string, ConfigData> Configs { get; set; }

        public ConfigDataContainer()
        {
            Configs = new SerializableDictionary<string, ConfigData>();
        }
    }
}
