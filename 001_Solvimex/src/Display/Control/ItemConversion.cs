/*
 * Lets a DisplayItem be adjusted through a replaceable conversion routine: callers assign
 * ConversionDelegate, and Convert forwards the GPU type, the item and both flag values to it, so
 * the item is changed in place by reference.
 */
using System;
using Solvimex.Display.Type;

namespace Solvimex.Display.Control
{
    /// <summary>
    /// 【参考】dispdll.cpp CDispDll::Convert8xTo24x
    /// </summary>
    internal partial class ItemConversion:IDisposable
    {
        public delegate void ConversionDelegateHandler(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag);
        /// <summary>
        /// 引数itemのブラッシュアップを行う
        /// 【参考】dispdll.cpp CDispDll::Convert8xTo24x
        /// </summary>
        /// <param name="item"></param>
        public void Convert(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag)
        {
            // ConversionDelegate must be set before Convert is called; invoking a null delegate
            // throws NullReferenceException.
            ConversionDelegate(gputype, ref item, capableflag, hotkeyflag);
        }
        public ConversionDelegateHandler ConversionDelegate;
        public static void PreConverter(GPUType gputype, ref DisplayItem item, UInt32 capableflag, UInt32 hotkeyflag)
        {
            
        }
        #region IDisposable メンバ

        public void Dispose()
        {
            // Disposal goes through the Dispose(bool) overload with true, then SuppressFinalize
            // keeps a finalizer from running for this object after explicit disposal.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
