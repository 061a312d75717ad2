/*
 * Releases a native narrow-character buffer through NativeHeap.Delete, whether Dispose is called
 * or the finalizer runs. Dispose suppresses finalization, so the finalizer does not release the
 * same buffer again.
 */
namespace msclr.interop
{
    using System;
    using System.Runtime.ExceptionServices;

    /// <summary>
    ///	Holds a native narrow-character buffer and releases it when disposed.
    /// </summary>
    internal class string_to_char_node : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void release_on_finalize()
        {
            NativeHeap.Delete(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                NativeHeap.Delete(_ptr);
            }
            else
            {
                release_on_finalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Without this call, the finalizer would run Dispose(false) later and delete the
            // buffer a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The fallback path for an instance that was never disposed.
        /// </summary>
        ~string_to_char_node()
        {
            Dispose(false);
        }
    }
}
