/*
 * Copies a managed string into unmanaged memory allocated with Marshal.StringToHGlobalUni and
 * writes that address to the caller's char pointer. The block is freed with FreeHGlobal on Dispose
 * or on finalization, so the caller's pointer is valid only until then. A null string gives
 * IntPtr.Zero, and freeing is then skipped.
 */
namespace msclr.interop
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    /// <summary>
    ///	Convert from System::String to wchar_t*
    /// </summary>
    internal class string_to_wchar_node : context_node_base, IDisposable
    {
        /// <summary>
        /// Owned unmanaged copy of the string; zero means there is nothing to free.
        /// </summary>
        private IntPtr _ip;

        /// <summary>
        /// _to_object must point to a writable char* slot, and this constructor overwrites it with
        /// the new buffer's address.
        /// </summary>
        public unsafe string_to_wchar_node(char** _to_object, string _from_object)
        {
            IntPtr ip = Marshal.StringToHGlobalUni(_from_object);
            _ip = ip;
            *_to_object = (char*)_ip.ToPointer();
        }

        private void free_on_finalize()
        {
            // Guards the free for the null-string case, where no block was allocated.
            if (_ip != IntPtr.Zero)
                Marshal.FreeHGlobal(_ip);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ip != IntPtr.Zero)
                    Marshal.FreeHGlobal(_ip);
            }
            else
            {
                free_on_finalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from freeing the same block again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        ~string_to_wchar_node()
        {
            Dispose(false);
        }
    }
}
