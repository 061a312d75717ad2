using System;
using System.Collections.Generic;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 输出对象的节点
    /// </summary>
    public interface IObjectNode
    {
        /// <summary>
        /// 使用写入器<paramref name="writer"/>写入生成的对象
        /// </summary>
        /// <param name="writer"></param>
        void DealObject(IObjectWriter writer, IDictionary<String, Object> param);
    }
}
