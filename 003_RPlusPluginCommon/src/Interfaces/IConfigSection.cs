using System;
using System.Collections.Generic;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 配置分节
    /// </summary>
    public interface IConfigSection
    {
        /// <summary>
        /// 子分节
        /// </summary>
        IEnumerable<IConfigSection> Subsections();
        /// <summary>
        /// 分节名
        /// </summary>
        String Name { get; }
        /// <summary>
        /// 分节内容
        /// </summary>
        String Content { get; }
    }
}
