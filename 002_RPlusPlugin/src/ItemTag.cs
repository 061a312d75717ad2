namespace RPlusPlugin
{
    /// <summary>
    /// 存储项目的来源标记
    /// </summary>
    public enum ItemTag
    {
        /// <summary>
        /// 从存储中读取
        /// </summary>
        FromRegistry,
        /// <summary>
        /// 新添加，尚未保存
        /// </summary>
        Added,
        /// <summary>
        /// 已删除，保存时不再写入
        /// </summary>
        Removed
    }
}
