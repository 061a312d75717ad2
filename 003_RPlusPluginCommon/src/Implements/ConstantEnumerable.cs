/*
 * Copies a source sequence into an array once, when the object is constructed. The source is
 * enumerated a single time, and every later iteration reads only that snapshot.
 */
using System.Collections.Generic;
using System.Linq;

namespace RPlusPluginCommon.Implements
{
    /// <summary>
    /// 预先加载所有对象，保证遍历访问能尽快释放连接
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ConstantEnumerable<T> : IEnumerable<T>
    {
        private T[] _Array;

        public ConstantEnumerable(IEnumerable<T> enumerable)
        {
            // ToArray reads the whole source at once, so later changes to the source are not seen.
            // A null source throws here.
            _Array = enumerable.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (T v in _Array)
            {
                yield return v;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
