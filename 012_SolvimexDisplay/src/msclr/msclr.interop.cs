using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace msclr
{
namespace interop
{
    /// <summary>
    /// context_node_base.
    /// </summary>
    class context_node_base
    {
        public static Boolean _Needs_Context = true;
    }

    /// <summary>
    /// marshal_context.
    /// </summary>
    class marshal_context : IDisposable
    {
    // Fields
        internal readonly LinkedList<Object> _clean_up_list = new LinkedList<Object>();

        public marshal_context()
        {
        }
    // Methods
        void DisposeCleanUpList()
        {
            foreach (Object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                DisposeCleanUpList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// marshal_context.ContextMarker.
        /// </summary>
        public class ContextMarker
        {
        }
    }
}
}

namespace msclr
{

namespace interop
{
    class NativeStringPointer : context_node_base, IDisposable
    {
        unsafe sbyte* _ptr;
    // Methods
        unsafe void FreeOnFinalize()
        {
            Module1.cuz((void*)_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                Module1.cuz((void*)_ptr);
            }
            else
            {
                FreeOnFinalize();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
}

namespace msclr
{

namespace interop
{
    class NativeUnicodeString : context_node_base, IDisposable
    {
    // Fields
        IntPtr _ip;
    // Constructors
        public unsafe NativeUnicodeString(Char** _to_object, String _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (Char*)_ip.ToPointer();
        }
    // Methods
        void FreeOnFinalize()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                if (_ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_ip);
                }
            }
            else
            {
                FreeOnFinalize();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
}
