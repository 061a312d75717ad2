using System;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 表明这是一个同步处理器
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SyncHandlerAttribute : Attribute
    {

    }
}
