/*
 * An in-memory IConfigSection whose name, content and child sections are set directly by code,
 * without parsing any source.
 */
using System.Collections.Generic;
using RPlusPluginCommon.Interfaces;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 基于静态文本的配置节
    /// </summary>
    public class StaticConfigSection : IConfigSection
    {
        private IEnumerable<IConfigSection> _Subsections;

        #region IConfigSection 成员

        public IEnumerable<IConfigSection> Subsections()
        {
            // A subsection list that is unset or set to null is replaced by an empty array.
            // Callers can therefore enumerate the result without checking for null.
            if (_Subsections == null)
            {
                _Subsections = new IConfigSection[0];
            }
            return _Subsections;
        }

        #endregion

        /// <summary>
        /// Keeps the sequence as it is given, without copying it. A lazily evaluated sequence is
        /// evaluated again on each enumeration.
        /// </summary>
        public void SetSubsections(IEnumerable<IConfigSection> section)
        {
            _Subsections = section;
        }

        public void SetSubsections(params IConfigSection[] sections)
        {
            _Subsections = sections;
        }

        #region IConfigSection 成员

        public string Name
        {
            get;
            set;
        }

        public string Content
        {
            get;
            set;
        }

        #endregion
    }
}
