/*
 * An unchangeable pair made of an object and the type under which it is exported. That type may
 * differ from the object's runtime type.
 */
using System;

namespace RPlusPluginCommon.Structs
{
    /// <summary>
    /// 对象信息
    /// </summary>
    public struct ObjectInformation
    {
        private object _Object;
        private Type _ExportedType;

        /// <summary>
        /// The constructor does not check that exportedType matches obj. A
        /// default(ObjectInformation) has both members null.
        /// </summary>
        public ObjectInformation(object obj, Type exportedType)
        {
            this._Object = obj;
            this._ExportedType = exportedType;
        }

        /// <summary>
        /// 对象
        /// </summary>
        public object Object
        {
            get
            {
                return _Object;
            }
        }

        /// <summary>
        /// 导出时使用的类型
        /// </summary>
        public Type ExportedType
        {
            get
            {
                return _ExportedType;
            }
        }
    }
}
