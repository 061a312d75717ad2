using System;
using System.Collections.Generic;
using System.IO;

namespace RPlusPluginCommon.Interfaces
{
    /// <summary>
    /// 文本片段节点
    /// </summary>
    public interface ITextNode
    {
        /// <summary>
        /// 使用写入器写入文本。
        /// </summary>
        /// <param name="writer"></param>
        void WriteText(TextWriter writer, IDictionary<String, String> param);
    }
}
