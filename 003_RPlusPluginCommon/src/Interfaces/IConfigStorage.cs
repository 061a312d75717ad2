namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 配置存储接口
    /// </summary>
    public interface IConfigStorage
    {
        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        IConfigSection LoadConfig();

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="config"></param>
        void SaveConfig(IConfigSection config);
    }
}
