namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 对象写入器
    /// </summary>
    public interface IObjectWriter
    {
        /// <summary>
        /// 写入对象
        /// </summary>
        /// <param name="o">写入的对象</param>
        void WriteObject(object o);
    }
}
