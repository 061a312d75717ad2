/*
 * Collects the native imports, pointer and buffer helpers, one display-layout routine and the
 * module load and unload steps used by a mixed managed and native display-control library.
 * SetNativeResolutionPrimary is the only method with display logic. It reads the current layout
 * through Solvimex.Display.Control, puts the first path in its preferred mode at the origin,
 * places the other paths to its right and applies the result. Most other helpers treat a struct
 * pointer as a slot whose first eight bytes hold a pointer or handle, and they read, clear or free
 * that value. LoadModule keeps a failure message in a GC handle and raises the counter bnl;
 * OnAppDomainUnload and CleanupAfterFailure lower bnl and call csp only when it reaches zero. The
 * lock and exit-list helpers share a reference count and an object from ctd() that must exist
 * before those exit lists are set up.
 */
#define DEBUG

internal partial class Module1
{
    /// <summary>
    /// ResetProgressStateMain clears this to the zero f.Progress.State. FixedAddressValueType keeps
    /// this static value-type field at one address for the life of the app domain, and the same
    /// holds for the other fields marked this way below.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static f.Progress.State progressStateMain;

    /// <summary>
    /// Only ResetInitializedFlag writes this field in this class, and it writes false.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool isInitialized;

    /// <summary>
    /// ResetProgressStateSecondary returns this to the zero state value.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static f.Progress.State progressStateSecondary;

    /// <summary>
    /// ResetProgressStateTertiary returns this to the zero state value.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static f.Progress.State progressStateTertiary;

    /// <summary>
    /// OnAppDomainUnload sets this to 1 with Interlocked.Exchange, so only the first unload
    /// notification gets past its guard. ResetShutdownFlag writes 0, which lets the next
    /// notification pass again.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int shutdownFlag;

    /// <summary>
    /// While this is 0, OnAppDomainUnload returns at once and touches neither shutdownFlag nor bnl.
    /// ResetUnloadFlag puts it back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int unloadRegistered;

    /// <summary>
    /// ResetProgressStateQuaternary returns this to the zero state value.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static f.Progress.State progressStateQuaternary;

    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
    /// 32, which matches its 256-byte buffer of eight-byte function pointers.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, stored as EncodePointer output. It must pass through
    /// DecodePointer before it is dereferenced.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Encoded end of the used part of the same list. _initatexit_app_domain sets it equal to the
    /// start, so begin equal to end means no entries have been added yet.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Nesting count kept by IncrementThreadAtexitRef and DecrementThreadAtexitRef. It restarts at
    /// 0 whenever a new object is installed, and cte runs when it falls back to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int threadAtexitRefCount;

    /// <summary>
    /// Raw GCHandle value read by GetThreadLocalValue; null means there is no handle.
    /// SetThreadLocalValue sets this to null before it calls ctc.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static unsafe void* threadLocalHandle;

    /// <summary>
    /// Reverses EncodePointer. The exit-list pointers in bpt, bpu and __onexitbegin_app_domain are
    /// stored encoded and need this call before they are used.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* DecodePointer(void* Ptr);

    [System.Runtime.InteropServices.DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    /// <summary>
    /// _initatexit_m and _initatexit_app_domain pass each newly allocated list buffer through this
    /// before they store it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SecurityCritical]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// AssignLocale calls this after copying the facet pointer, so a shared facet gains one
    /// reference for each locale that points to it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void IncrementFacetRef(std.locale.facet* p0);

    /// <summary>
    /// The U1 attribute marshals the native bool return as a single byte; the other bool imports
    /// here use the same marshaling.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern unsafe bool IosBaseTest(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int IosBaseGetState(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long IosBaseWidth(std.ios_base* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe long IosBaseWidth(std.ios_base* p0, long p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferDestroy(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamDestroy(std.cx* p0);

    /// <summary>
    /// The trailing bool argument is marshaled as one byte because of its U1 attribute.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamSetState(std.cx* p0, int p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.co* StreamGetBuffer(std.cx* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SentryDestroy(std.cz* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.cz* SentryCopy(std.cz* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int StreamBufferPutChar(std.co* p0, sbyte p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferOutputBegin(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferOutputNext(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferOutputEnd(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferInputBegin(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferInputNext(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferBumpOutput(std.co* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferSetInput(std.co* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferInputEnd(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferBumpInput(std.co* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferSetOutput(std.co* p0, sbyte* p1, sbyte* p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void StreamBufferSetOutput(std.co* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StreamBufferOutputLimit(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.cx* StreamFlush(std.cx* p0);

    /// <summary>
    /// The bool argument crosses as one byte (U1); the sentry is built in place at p0, and that
    /// same pointer type is returned.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.cz* SentryConstruct(std.cz* p0, std.co* p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool p2, int p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.co* StreamBufferCopy(std.co* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.cz* StreamGetSentry(std.cx* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SentryRelease(std.cz* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte StreamGetFill(std.cx* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseCharBuffer(sbyte* p0);

    /// <summary>
    /// Takes no arguments, and its bool result is marshaled as a single byte.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static extern bool IsUncaughtException();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeCharBuffer(sbyte* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, std.exception* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LockitRelease(std._Lockit* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std._Lockit* LockitAcquire(std._Lockit* p0, int p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMarshalMemory(void* p0);

    /// <summary>
    /// wmemmove, MoveWideChars and MoveBytes all go through this import and convert their counts to
    /// bytes first.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, ulong p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// DeleteByteBuffer, DeleteWideBuffer and DeleteStringDescriptor free memory through this
    /// one-argument form; the two-argument managed overload below does nothing.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExceptionDestroy(std.exception* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, sbyte** p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int OleRun(IUnknown* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMarshalMemory(ulong p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void CoUninitialize();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int PropVariantClear(tagPROPVARIANT* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int PropVariantToString(tagPROPVARIANT* p0, char* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CoInitialize(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong SHAppBarMessage(uint p0, _AppBarData* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LocalFree(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    /// <summary>
    /// ThrowIfFailed, AssignVariant and the interface-pointer getters pass failing HRESULT values
    /// to this import.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _com_issue_error(int p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void VariantInit(tagVARIANT* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SHStrDupW(char* p0, char** p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int wcscpy_s(char* p0, ulong p1, char* p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CloseHandle(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetDevicePowerState(void* p0, int* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeviceIoControl(void* p0, uint p1, void* p2, uint p3, void* p4, uint p5, uint* p6, _OVERLAPPED* p7);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int FreeLibrary(HINSTANCE__* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetVersionExW(_OSVERSIONINFOW* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint ExpandEnvironmentStringsW(char* p0, char* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint SysStringByteLen(char* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* calloc(ulong p0, ulong p1);

    /// <summary>
    /// Returns a status that MoveMemoryChecked maps through its table; MoveCharsSafe ignores that
    /// status.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int memmove_s(void* p0, ulong p1, void* p2, ulong p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* malloc(ulong p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* lstrcpyW(char* p0, char* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int EnumDisplayDevicesW(char* p0, uint p1, _DISPLAY_DEVICEW* p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CLSIDFromProgID(char* p0, _GUID* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* SysAllocString(char* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SysFreeString(char* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe char* FindWideSubstring(char* p0, char* p1);

    /// <summary>
    /// This import and the other NvAPI_ declarations below return _NvAPI_Status for the caller to
    /// inspect. Nothing in this class turns a failing status into an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_Disp_DpAuxChannelControl(NvDisplayHandle__* p0, _NV_DPCD_PARAMS_V2* p1, uint p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetDisplayPortInfo(NvDisplayHandle__* p0, uint p1, NV_DISPLAY_PORT_INFO* p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_DISP_GetDisplayHandleFromDisplayId(uint p0, NvDisplayHandle__** p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_I2CRead(NvPhysicalGpuHandle__* p0, NV_I2C_INFO_V3* p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_I2CWrite(NvPhysicalGpuHandle__* p0, NV_I2C_INFO_V3* p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetEDID(NvPhysicalGpuHandle__* p0, uint p1, NV_EDID_V3* p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetViewEx(NvDisplayHandle__* p0, NV_DISPLAY_PATH_INFO* p1, uint* p2, _NV_TARGET_VIEW_MODE* p3);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GetPhysicalGPUsFromDisplay(NvDisplayHandle__* p0, NvPhysicalGpuHandle__** p1, uint* p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetConnectorInfo(NvPhysicalGpuHandle__* p0, uint p1, NV_GPU_CONNECTOR_INFO* p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetConnectedOutputs(NvPhysicalGpuHandle__* p0, uint* p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_GPU_GetAllOutputs(NvPhysicalGpuHandle__* p0, uint* p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_SetViewEx(NvDisplayHandle__* p0, NV_DISPLAY_PATH_INFO* p1, _NV_TARGET_VIEW_MODE p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_SetView(NvDisplayHandle__* p0, NV_VIEW_TARGET_INFO* p1, _NV_TARGET_VIEW_MODE p2);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_EnumNvidiaUnAttachedDisplayHandle(uint p0, NvUnAttachedDisplayHandle__** p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_EnumNvidiaDisplayHandle(uint p0, NvDisplayHandle__** p1);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _NvAPI_Status NvAPI_EnumPhysicalGPUs(NvPhysicalGpuHandle__** p0, uint* p1);

    /// <summary>
    /// Takes no arguments. Its status, like that of the other NvAPI_ imports, is only returned and
    /// never checked here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern _NvAPI_Status NvAPI_Initialize();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* CreateDCW(char* p0, char* p1, char* p2, _devicemodeW* p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int EnumDisplaySettingsExW(char* p0, uint p1, _devicemodeW* p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ChangeDisplaySettingsW(_devicemodeW* p0, uint p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ChangeDisplaySettingsExW(char* p0, _devicemodeW* p1, HWND__* p2, uint p3, void* p4);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int EnumDisplaySettingsW(char* p0, uint p1, _devicemodeW* p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int EnumDisplayDevicesA(sbyte* p0, uint p1, _DISPLAY_DEVICEA* p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Get_Device_IDW(uint p0, char* p1, uint p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Get_Parent(uint* p0, uint p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Get_Sibling(uint* p0, uint p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Get_Child(uint* p0, uint p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Get_DevNode_Registry_PropertyW(uint p0, uint p1, uint* p2, void* p3, uint* p4, uint p5);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint CM_Locate_DevNodeW(uint* p0, char* p1, uint p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetupDiDestroyDeviceInfoList(void* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetupDiGetDeviceInterfaceDetailW(void* p0, _SP_DEVICE_INTERFACE_DATA* p1, _SP_DEVICE_INTERFACE_DETAIL_DATA_W* p2, uint p3, uint* p4, _SP_DEVINFO_DATA* p5);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetupDiEnumDeviceInterfaces(void* p0, _SP_DEVINFO_DATA* p1, _GUID* p2, uint p3, _SP_DEVICE_INTERFACE_DATA* p4);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* SetupDiGetClassDevsW(_GUID* p0, char* p1, HWND__* p2, uint p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int IIDFromString(char* p0, _GUID* p1);

    /// <summary>
    /// CopyCharsSafe is the caller here, and it discards the returned status.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int memcpy_s(void* p0, ulong p1, void* p2, ulong p3);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wcsicmp(char* p0, char* p1);

    /// <summary>
    /// GetStringLength limits its scan with this import, so a buffer without a terminator is read
    /// no further than the count it is given.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong wcsnlen(char* p0, ulong p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SetupDiEnumDeviceInfo(void* p0, uint p1, _SP_DEVINFO_DATA* p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// Does nothing; the struct at a is left as it was.
    /// </summary>
    internal static unsafe void InitBoolStruct(std._Bool_struct* a)
    {
    }

    /// <summary>
    /// Copies _Rhs into a through the native __ExceptionPtrCopy and returns a so assignments can
    /// chain.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std._Exception_ptr* CopyExceptionPtr(std._Exception_ptr* a, std._Exception_ptr* _Rhs)
    {
        Module1.__ExceptionPtrCopy((void*)a, (void*)_Rhs);
        return a;
    }

    /// <summary>
    /// Converts the character count to bytes at two per char before calling memmove, so 5 chars
    /// move 10 bytes. memmove allows the two ranges to overlap.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N) => (char*)Module1.memmove((void*)_S1, (void*)_S2, _N * (ulong)2);

    /// <summary>
    /// Uses the same byte conversion as wmemmove: _Count chars become _Count * 2 bytes, and the
    /// destination pointer is returned.
    /// </summary>
    internal static unsafe char* MoveWideChars(char* _First1, char* _First2, ulong _Count) => (char*)Module1.memmove((void*)_First1, (void*)_First2, _Count * (ulong)2);

    /// <summary>
    /// Copies one two-byte char unit as a 16-bit value.
    /// </summary>
    internal static unsafe void CopyWideChar(char* _Left, char* _Right)
    {
        *(short*)_Left = *(short*)_Right;
    }

    /// <summary>
    /// The count is already in bytes, so _Count goes straight to memmove.
    /// </summary>
    internal static unsafe sbyte* MoveBytes(sbyte* _First1, sbyte* _First2, ulong _Count) => (sbyte*)Module1.memmove((void*)_First1, (void*)_First2, _Count);

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *(sbyte*)_Left = *(sbyte*)_Right;
    }

    /// <summary>
    /// Compares the two pointed-to ints by value and returns the result as a one-byte bool.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreIntsEqual(int* _Left, int* _Right) => ((int)*(int*)_Left == (int)*(int*)_Right ? (byte)1 : (byte)0) != 0;

    internal static int GetNegativeOne() => -1;

    internal static unsafe void InitIteratorBase(std._Iterator_base12* a)
    {
    }

    /// <summary>
    /// Copies nothing: a is returned unchanged and b is not read.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.bz* AssignBase(std.bz* a, std.bz* b) => a;

    /// <summary>
    /// Destroys the object through the base std.exception destructor. DestroySystemError and
    /// DestroyIosFailure below do the same.
    /// </summary>
    internal static unsafe void DestroyRuntimeError(std.runtime_error* a)
    {
        Module1.ExceptionDestroy((std.exception*)a);
    }

    /// <summary>
    /// Copies the eight-byte facet pointer from _Right into a and adds one reference to that facet.
    /// The pointer that a held before is overwritten here without being released.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.locale* AssignLocale(std.locale* a, std.locale* _Right)
    {
        long _Ptr = *(long*)_Right;
        *(long*)a = _Ptr;
        Module1.IncrementFacetRef((std.locale.facet*)_Ptr);
        return a;
    }

    internal static unsafe void DestroySystemError(std.system_error* a)
    {
        Module1.ExceptionDestroy((std.exception*)a);
    }

    internal static unsafe void DestroyIosFailure(std.ios_base.failure* a)
    {
        Module1.ExceptionDestroy((std.exception*)a);
    }

    /// <summary>
    /// Construction does nothing: a is returned and _Al is not read. ConstructWideStringValue below
    /// behaves the same way.
    /// </summary>
    internal static unsafe std.dp* ConstructStringValue(std.dp* a, NativeCopyHelper* _Al) => a;

    internal static unsafe void DestroyStringValue(std.dp* a)
    {
    }

    /// <summary>
    /// Returns a untouched; the copy helper has nothing to set up.
    /// </summary>
    internal static unsafe NativeCopyHelper* ConstructCopyHelper(NativeCopyHelper* a) => a;

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeCopyHelper* AssignCopyHelper(NativeCopyHelper* a, NativeCopyHelper* b) => a;

    /// <summary>
    /// The size argument is ignored; only the pointer is passed to delete. DeleteWideBuffer follows
    /// the same rule for char buffers.
    /// </summary>
    internal static unsafe void DeleteByteBuffer(NativeCopyHelper* a, sbyte* _Ptr, ulong __unnamed001)
    {
        Module1.delete((void*)_Ptr);
    }

    internal static unsafe std.ds* ConstructWideStringValue(std.ds* a, NativeMoveHelper* _Al) => a;

    internal static unsafe void DestroyWideStringValue(std.ds* a)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeMoveHelper* AssignMoveHelper(NativeMoveHelper* a, NativeMoveHelper* b) => a;

    /// <summary>
    /// Forwards to bsw with offset 0 and count ulong.MaxValue. CopyString below passes exactly the
    /// same arguments.
    /// </summary>
    internal static unsafe std.ca* AssignString(std.ca* a, std.ca* _Right) => Module1.bsw(a, _Right, 0UL, ulong.MaxValue);

    /// <summary>
    /// Ignores the string and returns the allocator pointer b that the caller supplied.
    /// </summary>
    internal static unsafe NativeCopyHelper* GetStringAllocator(std.ca* a, NativeCopyHelper* b) => b;

    internal static unsafe void DeleteWideBuffer(NativeMoveHelper* a, char* _Ptr, ulong __unnamed001)
    {
        Module1.delete((void*)_Ptr);
    }

    /// <summary>
    /// Maps the bits of _Mode to a different flag set. Bit 1 picks the base: 0 when set, 4 when
    /// clear. A clear bit 2 adds 2, bit 8 carries over as 8, and bit 4 becomes 16. For _Mode = 5
    /// (bits 1 and 4): base 0, plus 2, plus 16 gives 18. For _Mode = 2 the result is 4.
    /// </summary>
    internal static unsafe int TranslateOpenMode(std.di* a, int _Mode)
    {
        int num1 = 0;
        // num1 is still 0 here, so this picks 0 or 4. The next line copies the choice back into
        // num1 as the running result.
        int num2 = ((_Mode & 1) != 0) ? num1 : 4;
        num1 = num2;
        if ((_Mode & 2) == 0)
        {
            num1 |= 2;
        }
        if ((_Mode & 8) != 0)
        {
            num1 |= 8;
        }
        if ((_Mode & 4) != 0)
        {
            num1 |= 16;
        }
        return num1;
    }

    internal static unsafe std.ca* CopyString(std.ca* a, std.ca* _Right) => Module1.bsw(a, _Right, 0UL, ulong.MaxValue);

    /// <summary>
    /// Fixed limits that ignore their pointer argument: long.MaxValue - 1 here, ulong.MaxValue - 1
    /// for strings, long.MaxValue for wide buffers and ulong.MaxValue for byte buffers.
    /// </summary>
    internal static unsafe ulong GetListMaxSize(std.ck* a) => 9223372036854775806UL;

    internal static unsafe ulong GetStringMaxSize(std.ca* a) => 18446744073709551614UL;

    internal static unsafe ulong GetWideMaxSize(NativeMoveHelper* a) => 9223372036854775807UL;

    internal static unsafe ulong GetByteMaxSize(NativeCopyHelper* a) => ulong.MaxValue;

    /// <summary>
    /// Returns its argument unchanged; ForwardString below does the same for string pointers.
    /// </summary>
    internal static unsafe NativeCopyHelper* ForwardCopyHelper(NativeCopyHelper* _Arg) => _Arg;

    internal static unsafe std.ca* ForwardString(std.ca* _Arg) => _Arg;

    /// <summary>
    /// Returns false for any arguments; IsAlwaysEqual below returns true for any arguments.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsNeverEqual(NativeCopyHelper* _Left, NativeCopyHelper* _Right) => false;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsAlwaysEqual(NativeCopyHelper* a, NativeCopyHelper* b) => true;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static void ThrowIfFailed(int hr)
    {
        if (hr >= 0)
        {
            return;
        }
        Module1._com_issue_error(hr);
    }

    /// <summary>
    /// Initializes a before copying, so VariantCopy finds an empty destination instead of the bytes
    /// a held before. A negative HRESULT from the copy goes to _com_issue_error, and a is returned.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe _variant_t* AssignVariant(_variant_t* a, _variant_t* varSrc)
    {
        Module1.VariantInit((tagVARIANT*)a);
        int num = Module1.VariantCopy((tagVARIANT*)a, (tagVARIANT*)varSrc);
        if (num < 0)
        {
            Module1._com_issue_error(num);
        }
        return a;
    }

    /// <summary>
    /// Stores the pointer from AllocateMarshalMemory in the first eight bytes of a. FreeHandle
    /// frees that same value, and ReleaseHandleValue hands it out and zeroes the slot.
    /// </summary>
    internal static unsafe MarshalHandleOne* AllocateHandle(MarshalHandleOne* a, ulong _size)
    {
        *(long*)a = (long)Module1.AllocateMarshalMemory(_size);
        return a;
    }

    internal static unsafe void FreeHandle(MarshalHandleOne* a)
    {
        Module1.FreeMarshalMemory((void*)*(long*)a);
    }

    /// <summary>
    /// Reads the stored pointer and leaves ownership with the slot.
    /// </summary>
    internal static unsafe sbyte* GetHandleValue(MarshalHandleOne* a) => (sbyte*)*(long*)a;

    /// <summary>
    /// Transfers ownership: returns the stored pointer and sets the slot to 0, so the caller is now
    /// responsible for freeing it.
    /// </summary>
    internal static unsafe sbyte* ReleaseHandleValue(MarshalHandleOne* a)
    {
        long num = *(long*)a;
        *(long*)a = 0L;
        return (sbyte*)num;
    }

    /// <summary>
    /// Zeroes the stored interface pointer without releasing it. ClearPersistFilePtr and
    /// ClearPropertyStorePtr do the same for their own slots.
    /// </summary>
    internal static unsafe ho* ClearShellLinkPtr(ho* a)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// A zero slot is passed to _com_issue_error as 0x80004003 before any cast. Otherwise the
    /// stored value is returned as IShellLinkW*. GetPersistFile and GetPropertyStore below follow
    /// the same rule.
    /// </summary>
    internal static unsafe IShellLinkW* GetShellLink(ho* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return (IShellLinkW*)num;
    }

    internal static unsafe hp* ClearPersistFilePtr(hp* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe IPersistFile* GetPersistFile(hp* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return (IPersistFile*)num;
    }

    internal static unsafe hq* ClearPropertyStorePtr(hq* a)
    {
        *(long*)a = 0L;
        return a;
    }

    internal static unsafe IPropertyStore* GetPropertyStore(hq* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return (IPropertyStore*)num;
    }

    /// <summary>
    /// True when the first eight bytes of a are nonzero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool HasValue(hq* a) => (((long)*(long*)a == 0L ? 0 : 1) != 0 ? (byte)1 : (byte)0) != 0;

    /// <summary>
    /// wcscpy_s gets a capacity of 256 characters, so the source may hold at most 255 characters
    /// plus its terminator. Its status is returned to the caller unchanged.
    /// </summary>
    internal static unsafe int CopyToFixedBuffer(e.ht* _Dest, char* _Source) => Module1.wcscpy_s((char*)_Dest, 256UL, _Source);

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsShellLinkSet(ho* a, int @null)
    {
        if (@null != 0)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return ((*(long*)a == 0L ? (byte)1 : (byte)0) == 0 ? (byte)1 : (byte)0) != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsPersistFileSet(hp* a, int @null)
    {
        if (@null != 0)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return ((*(long*)a == 0L ? (byte)1 : (byte)0) == 0 ? (byte)1 : (byte)0) != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsShellLinkNull(ho* a, int @null)
    {
        if (@null != 0)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return (*(long*)a == 0L ? (byte)1 : (byte)0) != 0;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsPersistFileNull(hp* a, int @null)
    {
        if (@null != 0)
        {
            Module1._com_issue_error(-2147467261 /*0x80004003*/);
        }
        return (*(long*)a == 0L ? (byte)1 : (byte)0) != 0;
    }

    /// <summary>
    /// Switches the first path of the current layout to its preferred mode at 32 bpp and applies
    /// the whole layout. Returns 0 when SetCurrentDisplay reports Success. Returns 1 for a topology
    /// other than Internal, Clone or Extend. Returns -1 for any other failure, including an empty
    /// path list or an exception from the display layer. *pDevType and *pDevId are written after
    /// the layout is built but before it is applied, so they can be set even when -1 is returned.
    /// </summary>
    internal static unsafe int SetNativeResolutionPrimary(int* pDevType, uint* pDevId)
    {
        // -1 stays the result on every exception path except the unsupported-topology one, which
        // sets 1 before it throws.
        int num = -1;
        // This cast runs before the try block, so an exception from CreateInstance or from the
        // cast goes straight to the caller and no Dispose runs.
        Solvimex.Display.Control.IDisplayDevice instance = (Solvimex.Display.Control.IDisplayDevice)Solvimex.Display.Control.DisplayDeviceBase.CreateInstance();
        try
        {
            // Snapshot of the current layout. The edits below change this object, and they take
            // effect only when SetCurrentDisplay applies it.
            Solvimex.Display.DataType.DisplayItem data = instance.GetCurrentDisplay();
            switch (data.TopologyId)
            {
                case Solvimex.Display.Topology.Internal:
                case Solvimex.Display.Topology.Clone:
                case Solvimex.Display.Topology.Extend:
                    // An empty path list throws; the catch below logs the message and the method
                    // returns -1.
                    if (data.Count <= 0)
                    {
                        throw new System.Exception("Cannot Get Current Display");
                    }
                    // The first path's preferred mode becomes its new target mode, and that mode's
                    // ActiveSize gives the new source width and height.
                    Solvimex.Display.DataType.TargetModeInfo preferredMode = instance.GetPreferredMode(data[0]);
                    data[0].SourceMode.PixelFormat = Solvimex.Display.ColorFormat._32bpp;
                    data[0].SourceMode.Width = preferredMode.ActiveSize.X;
                    data[0].SourceMode.Height = preferredMode.ActiveSize.Y;
                    // The first path is anchored at the origin; every other path is placed
                    // relative to its width.
                    Solvimex.Display.DataType.PointL pointL1 = new Solvimex.Display.DataType.PointL(0, 0);
                    data[0].SourceMode.Position = pointL1;
                    data[0].TargetMode = preferredMode;
                    // Running x offset for the other paths; it starts at the first path's new
                    // width.
                    uint width = data[0].SourceMode.Width;
                    // Each later path goes to (width, 0) and keeps its own source size. In Extend
                    // the offset grows by each path's width, so widths 1920, 1280 and 1024 land at
                    // x = 0, 1920 and 3200. In Internal or Clone every later path lands at x =
                    // 1920.
                    for (int index = 1; index < data.Count; ++index)
                    {
                        Solvimex.Display.DataType.PointL pointL2 = new Solvimex.Display.DataType.PointL((int)width, 0);
                        data[index].SourceMode.Position = pointL2;
                        if (data.TopologyId == Solvimex.Display.Topology.Extend)
                        {
                            width += data[index].SourceMode.Width;
                        }
                    }
                    data.IsSourceResolution = true;
                    // Maps the first path's connector to the code returned through pDevType: HD15
                    // gives 1, DVI 2, HDMI 3, LVDS or INTERNAL 0, DISPLAYPORT_EXTERNAL 4, and any
                    // other value -1.
                    switch (data[0].GetOutputConnector())
                    {
                        case Solvimex.Display.OutputTechnology.HD15:
                            *pDevType = 1;
                            break;
                        case Solvimex.Display.OutputTechnology.DVI:
                            *pDevType = 2;
                            break;
                        case Solvimex.Display.OutputTechnology.HDMI:
                            *pDevType = 3;
                            break;
                        case Solvimex.Display.OutputTechnology.LVDS:
                        case Solvimex.Display.OutputTechnology.INTERNAL:
                            *pDevType = 0;
                            break;
                        case Solvimex.Display.OutputTechnology.DISPLAYPORT_EXTERNAL:
                            *pDevType = 4;
                            break;
                        default:
                            *pDevType = -1;
                            break;
                    }
                    *pDevId = (uint)data[0].TargetID;
                    // Applies the edited layout; any result other than Success becomes -1.
                    num = instance.SetCurrentDisplay(data) == Solvimex.Display.DisplayErrorCode.Success ? 0 : -1;
                    break;
                default:
                    // 1 marks an unsupported topology. The catch below handles the throw that
                    // follows, so 1 is what the caller receives.
                    num = 1;
                    throw new System.Exception("Not Support Topology:" + ((object)(Solvimex.Display.Topology)data.TopologyId).ToString());
            }
        }
        catch (System.Exception ex)
        {
            // DEBUG is defined at the top of the file, so this Debug.WriteLine call is compiled
            // in. The exception is not rethrown, and the return value is the only report of it.
            System.Diagnostics.Debug.WriteLine(ex.Message);
        }
        finally
        {
            // Runs on every path once the try has been entered, so the device instance is disposed
            // whether the layout was applied, rejected or threw.
            if (instance != null)
            {
                instance.Dispose();
            }
        }
        return num;
    }

    /// <summary>
    /// Writes hr into the first four bytes of the exception object and returns the object.
    /// </summary>
    internal static unsafe ATL.CAtlException* SetHResult(ATL.CAtlException* a, int hr)
    {
        *(int*)a = hr;
        return a;
    }

    /// <summary>
    /// Always returns 0, because DeleteCriticalSection returns no status to pass on.
    /// </summary>
    internal static unsafe int DeleteCriticalSection2(ATL.CComCriticalSection* a)
    {
        Module1.DeleteCriticalSection((_RTL_CRITICAL_SECTION*)a);
        return 0;
    }

    /// <summary>
    /// A null BSTR gives null. Otherwise the copy uses SysAllocStringByteLen with the source's
    /// SysStringByteLen, so the exact byte length is kept, including embedded zero characters and
    /// odd byte counts.
    /// </summary>
    internal static unsafe char* CopyBstr(ATL.CComBSTR* a)
    {
        ulong num = (ulong)*(long*)a;
        if (((long)num == 0L ? (byte)1 : (byte)0) != 0)
        {
            return (char*)0L;
        }
        return num == 0UL ? Module1.SysAllocStringByteLen((sbyte*)0L, 0U) : Module1.SysAllocStringByteLen((sbyte*)*(long*)a, Module1.SysStringByteLen((char*)num));
    }

    /// <summary>
    /// True when the stored BSTR pointer is zero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsBstrNull(ATL.CComBSTR* a) => (((long)*(long*)a == 0L ? 1 : 0) != 0 ? (byte)1 : (byte)0) != 0;

    /// <summary>
    /// Unlike AssignVariant, this neither initializes a nor checks the result: the VariantCopy
    /// HRESULT is returned as is, so a must already hold a valid VARIANT.
    /// </summary>
    internal static unsafe int CopyVariant(ATL.CComVariant* a, tagVARIANT* pSrc) => Module1.VariantCopy((tagVARIANT*)a, pSrc);

    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* MoveHandle(ATL.CHandle* a, ATL.CHandle* h)
    {
        long num = *(long*)h;
        *(long*)h = 0L;
        *(long*)a = num;
        return a;
    }

    /// <summary>
    /// Stores h without closing any handle a already held.
    /// </summary>
    internal static unsafe void SetHandle(ATL.CHandle* a, void* h)
    {
        *(long*)a = (long)h;
    }

    /// <summary>
    /// Returns the stored handle and clears the slot, which leaves closing the handle to the
    /// caller.
    /// </summary>
    internal static unsafe void* DetachHandle(ATL.CHandle* a)
    {
        long num = *(long*)a;
        *(long*)a = 0L;
        return (void*)num;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* ConstructReleaseFactories(ATL.CAtlReleaseManagedClassFactories* a) => a;

    /// <summary>
    /// Passes the address of byy to _atexit_m. The other Register...Handler methods below do the
    /// same, each for its own function.
    /// </summary>
    internal static unsafe void RegisterAtexitHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.byy));
    }

    /// <summary>
    /// A value that is zero or negative as an int is returned unchanged. Any other value keeps its
    /// low 16 bits and gains 0x80070000. For x = 5: 5 &amp; 0xFFFF = 5, which ORed with 0x80070000
    /// gives 0x80070005, returned as a negative int.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x) => (int)((int)x <= 0 ? x : x & (uint)ushort.MaxValue | 2147942400U);

    /// <summary>
    /// Returns nError unchanged after passing HRESULT values to bxa according to the status. 0 and
    /// 80 pass none. 12 passes -2147024882. 22 and 34 pass -2147024809 and then -2147024882. Any
    /// other value passes -2147467259, -2147024809 and -2147024882 in that order. MoveMemoryChecked
    /// uses the same table.
    /// </summary>
    internal static int CheckErrno(int nError)
    {
        switch (nError)
        {
            case 0:
            case 80:
                return nError;
            case 12:
                Module1.bxa(-2147024882);
                return nError;
            case 22:
            case 34:
                Module1.bxa(-2147024809);
                Module1.bxa(-2147024882);
                return nError;
            default:
                Module1.bxa(-2147467259);
                Module1.bxa(-2147024809);
                Module1.bxa(-2147024882);
                return nError;
        }
    }

    /// <summary>
    /// Runs memmove_s with the given destination bound, then sends its status through the same
    /// table as CheckErrno. The Copy...Elements helpers pass the copy size as both bound and
    /// length, so the size comparison never rejects their copies; the destination must already be
    /// large enough.
    /// </summary>
    internal static unsafe void MoveMemoryChecked(void* _S1, ulong _S1max, void* _S2, ulong _N)
    {
        int num = Module1.memmove_s(_S1, _S1max, _S2, _N);
        switch (num)
        {
            case 0:
            case 80:
                break;
            case 12:
                Module1.bxa(-2147024882);
                break;
            case 22:
            case 34:
                Module1.bxa(-2147024809);
                Module1.bxa(-2147024882);
                break;
            default:
                Module1.bxa(-2147467259);
                Module1.bxa(-2147024809);
                Module1.bxa(-2147024882);
                break;
        }
    }

    internal static unsafe void RegisterCapHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.caq));
    }

    /// <summary>
    /// Allocates nothing and returns _Where, so the object is built in memory the caller already
    /// owns. The matching two-argument delete below frees nothing.
    /// </summary>
    internal static unsafe void* @new(ulong __unnamed000, void* _Where) => _Where;

    internal static unsafe void delete(void* a, void* b)
    {
    }

    /// <summary>
    /// Allocates one block big enough for nMax elements of cbElement bytes plus a 16-byte header,
    /// then pushes it onto the list at *head. Both size steps check for overflow first. On
    /// overflow, or when malloc returns null, the method returns null and *head is unchanged.
    /// Example: nMax 10 and cbElement 24 give 240 + 16 = 256 bytes.
    /// </summary>
    internal static unsafe ATL.CAtlPlex* AllocatePlex(ATL.CAtlPlex** head, ulong nMax, ulong cbElement)
    {
        ulong tRight;
        if (nMax != 0UL)
        {
            // Division test: nMax * cbElement would pass ulong.MaxValue exactly when
            // ulong.MaxValue / nMax < cbElement.
            if (ulong.MaxValue / nMax < cbElement)
            {
                return null;
            }
            tRight = nMax * cbElement;
        }
        else
        {
            // With nMax 0 the block holds only the 16-byte header.
            tRight = 0UL;
        }
        // The header addition has its own check, so a payload within 15 bytes of ulong.MaxValue
        // also fails.
        if (ulong.MaxValue - tRight < 16UL)
        {
            return null;
        }
        ulong num = tRight + 16UL;
        ATL.CAtlPlex* ptr = (ATL.CAtlPlex*)Module1.malloc(num);
        if (ptr == null)
        {
            return null;
        }
        *(long*)ptr = *(long*)head;
        *(long*)head = (long)ptr;
        // The block's first eight bytes now hold the old head, and *head points at the block, so
        // the newest block comes first in the chain that FreePlexChain walks.
        return ptr;
    }

    /// <summary>
    /// Walks the chain from a through the pointer in each block's first eight bytes, reading the
    /// next link before freeing the current block. A null start frees nothing. *head is not cleared
    /// here, so the caller has to reset it.
    /// </summary>
    internal static unsafe void FreePlexChain(ATL.CAtlPlex* a)
    {
        ATL.CAtlPlex* pData1;
        for (ATL.CAtlPlex* pData2 = a; pData2 != null; pData2 = pData1)
        {
            pData1 = (ATL.CAtlPlex*)*(long*)pData2;
            Module1.free((void*)pData2);
        }
    }

    /// <summary>
    /// Returns -2147024362 and leaves *ptResult untouched when the sum would pass ulong.MaxValue.
    /// Example: tLeft = ulong.MaxValue - 1 with tRight = 2 fails, because only 1 is left before the
    /// limit.
    /// </summary>
    internal static unsafe int TryAddUlong(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (ulong.MaxValue - tLeft < tRight)
        {
            return -2147024362;
        }
        *(long*)ptResult = (long)(tLeft + tRight);
        return 0;
    }

    /// <summary>
    /// A zero left operand gives 0 without any division. Otherwise the same division test as in
    /// AllocatePlex applies: 2^32 * 2^32 fails because ulong.MaxValue / 2^32 is 2^32 - 1. On
    /// overflow it returns -2147024362 and does not write *ptResult.
    /// </summary>
    internal static unsafe int TryMultiplyUlong(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (tLeft == 0UL)
        {
            *(long*)ptResult = 0L;
            return 0;
        }
        if (ulong.MaxValue / tLeft < tRight)
        {
            return -2147024362;
        }
        *(long*)ptResult = (long)(tLeft * tRight);
        return 0;
    }

    /// <summary>
    /// Reads the array pointer held in the first eight bytes of a. GetModeArray and GetByteArray do
    /// the same for their element types.
    /// </summary>
    internal static unsafe DISPLAYCONFIG_PATH_INFO* GetPathArray(ATL.sk* a) => (DISPLAYCONFIG_PATH_INFO*)*(long*)a;

    /// <summary>
    /// Frees the held array when the pointer is nonzero but does not clear the slot, so it must run
    /// at most once per allocation. FreeModeBuffer, FreeUintBuffer, FreeTargetModeBuffer,
    /// FreeAdapterBuffer and FreeByteBuffer work the same way.
    /// </summary>
    internal static unsafe void FreeBuffer(ATL.sk* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    internal static unsafe DISPLAYCONFIG_MODE_INFO* GetModeArray(ATL.sl* a) => (DISPLAYCONFIG_MODE_INFO*)*(long*)a;

    internal static unsafe void FreeModeBuffer(ATL.sl* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    internal static unsafe void FreeUintBuffer(ATL.so* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    /// <summary>
    /// Does nothing for each element; the array memory itself is released by FreeBuffer.
    /// </summary>
    internal static unsafe void DestructPathElements(DISPLAYCONFIG_PATH_INFO* pElements, ulong nElements)
    {
    }

    internal static unsafe void DestructModeElements(DISPLAYCONFIG_MODE_INFO* pElements, ulong nElements)
    {
    }

    internal static unsafe void DestructUintElements(uint* pElements, ulong nElements)
    {
    }

    /// <summary>
    /// Four bytes per element, so 10 elements copy 40 bytes.
    /// </summary>
    internal static unsafe void CopyUintElements(uint* pDest, uint* pSrc, ulong nElements)
    {
        ulong num = nElements * 4UL;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    /// <summary>
    /// Reads the element as an int and returns its bits unchanged as a uint.
    /// </summary>
    internal static unsafe uint GetUintElement(uint* element) => (uint)*(int*)element;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreUintElementsEqual(uint* element1, uint* element2) => ((int)*(int*)element1 == (int)*(int*)element2 ? (byte)1 : (byte)0) != 0;

    /// <summary>
    /// 72 bytes per element, so 3 paths move 216 bytes; the destination must hold at least that
    /// many.
    /// </summary>
    internal static unsafe void CopyPathElements(DISPLAYCONFIG_PATH_INFO* pDest, DISPLAYCONFIG_PATH_INFO* pSrc, ulong nElements)
    {
        ulong num = nElements * (ulong)72;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    /// <summary>
    /// 64 bytes per element, so 4 modes move 256 bytes.
    /// </summary>
    internal static unsafe void CopyModeElements(DISPLAYCONFIG_MODE_INFO* pDest, DISPLAYCONFIG_MODE_INFO* pSrc, ulong nElements)
    {
        ulong num = nElements * 64UL;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    /// <summary>
    /// Writes only the key into the first four bytes; the rest of the pair is left as it was.
    /// </summary>
    internal static unsafe ATL.sn.CPair* InitUintPair(ATL.sn.CPair* a, uint key)
    {
        *(int*)a = (int)key;
        return a;
    }

    /// <summary>
    /// Forwards to FindWideSubstring with the same two pointers.
    /// </summary>
    internal static unsafe char* wcsstr(char* _Str, char* _SubStr) => Module1.FindWideSubstring(_Str, _SubStr);

    internal static unsafe void RegisterCesHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.cet));
    }

    /// <summary>
    /// True when the first byte of the wrapper is nonzero.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsWrapperInitialized(Solvimex.Display.Control.Intel.IntelCUIWrapper* a) => *(sbyte*)a != 0;

    internal static unsafe void RegisterCgnHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.cgo));
    }

    internal static unsafe void FreeTargetModeBuffer(ATL.vy* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    internal static unsafe void DestructDisplayHandles(NvDisplayHandle__** pElements, ulong nElements)
    {
    }

    /// <summary>
    /// Reinterprets the int as a uint, so -1 becomes 4294967295.
    /// </summary>
    internal static unsafe uint GetIntElement(int* element) => (uint)*element;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreIntElementsEqual(int* element1, int* element2) => (*element1 == *element2 ? (byte)1 : (byte)0) != 0;

    /// <summary>
    /// Eight bytes per handle pointer, so 5 handles move 40 bytes.
    /// </summary>
    internal static unsafe void CopyDisplayHandles(NvDisplayHandle__** pDest, NvDisplayHandle__** pSrc, ulong nElements)
    {
        ulong num = nElements * 8UL;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    /// <summary>
    /// Like InitUintPair: writes only the int key into the first four bytes.
    /// </summary>
    internal static unsafe ATL.vz.CPair* InitIntPair(ATL.vz.CPair* a, int key)
    {
        *(int*)a = key;
        return a;
    }

    internal static unsafe void RegisterCjaHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.cjb));
    }

    internal static unsafe void FreeAdapterBuffer(ATL.xh* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    internal static unsafe void DestructDeviceModes(_devicemodeW* pElements, ulong nElements)
    {
    }

    /// <summary>
    /// 220 bytes per element, so 2 modes move 440 bytes.
    /// </summary>
    internal static unsafe void CopyDeviceModes(_devicemodeW* pDest, _devicemodeW* pSrc, ulong nElements)
    {
        ulong num = nElements * 220UL;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    internal static unsafe void RegisterCkqHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.ckr));
    }

    internal static unsafe void RegisterClyHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.clz));
    }

    /// <summary>
    /// The slot holds a pointer to the characters themselves, not to the header in front of them.
    /// </summary>
    internal static unsafe char* GetStringBuffer(ATL.aap* a) => (char*)*(long*)a;

    /// <summary>
    /// The header sits 24 bytes before the character buffer, so it is found by subtracting 24 from
    /// the stored pointer. A buffer at 0x1018 has its header at 0x1000.
    /// </summary>
    internal static unsafe ATL.CStringData* GetStringData(ATL.aap* a) => (ATL.CStringData*)(*(long*)a - 24L);

    /// <summary>
    /// Both sizes are converted from characters to bytes (nDestLen * 2 and nChars * 2), so copying
    /// 10 chars into a 16-char buffer passes 32 and 20. The status from memcpy_s is discarded.
    /// </summary>
    internal static unsafe void CopyCharsSafe(char* pchDest, ulong nDestLen, char* pchSrc, int nChars)
    {
        Module1.memcpy_s((void*)pchDest, nDestLen * 2UL, (void*)pchSrc, (ulong)nChars * 2UL);
    }

    /// <summary>
    /// Passes -2147024882 to bxa, the same value CheckErrno uses for status 12.
    /// </summary>
    internal static void ThrowOutOfMemory()
    {
        Module1.bxa(-2147024882);
    }

    /// <summary>
    /// Same read as GetStringBuffer, for callers that only read the characters.
    /// </summary>
    internal static unsafe char* GetConstStringBuffer(ATL.aap* a) => (char*)*(long*)a;

    /// <summary>
    /// Same byte conversion as CopyCharsSafe, but through memmove_s, so the two ranges may overlap;
    /// its status is also discarded.
    /// </summary>
    internal static unsafe void MoveCharsSafe(char* pchDest, ulong nDestLen, char* pchSrc, int nChars)
    {
        Module1.memmove_s((void*)pchDest, nDestLen * 2UL, (void*)pchSrc, (ulong)nChars * 2UL);
    }

    /// <summary>
    /// Null gives 0. Otherwise wcsnlen stops at sizeInXChar, so an 8-char buffer without a
    /// terminator and sizeInXChar 8 yields 8.
    /// </summary>
    internal static unsafe int GetStringLength(char* psz, ulong sizeInXChar) => psz == null ? 0 : (int)Module1.wcsnlen(psz, sizeInXChar);

    internal static unsafe byte* GetByteArray(ATL.aar* a) => (byte*)*(long*)a;

    internal static unsafe void FreeByteBuffer(ATL.aar* a)
    {
        ulong num = (ulong)*(long*)a;
        if (num == 0UL)
        {
            return;
        }
        Module1.free((void*)num);
    }

    internal static unsafe void DestructBytes(byte* pElements, ulong nElements)
    {
    }

    /// <summary>
    /// Calls com(a), then frees a's memory only when bit 0 of b is set: b = 1 destroys and frees,
    /// while b = 0 only calls com. The returned pointer is always a, and after b = 1 it no longer
    /// points to live memory.
    /// </summary>
    internal static unsafe void* DeleteStringDescriptor(
      CDisplayLinkUSB.CStringDescriptor* a,
      uint b)
    {
        Module1.com(a);
        if (((int)b & 1) != 0)
        {
            Module1.delete((void*)a);
        }
        return (void*)a;
    }

    /// <summary>
    /// Elements are single bytes, so nElements is already the byte count.
    /// </summary>
    internal static unsafe void CopyBytes(byte* pDest, byte* pSrc, ulong nElements)
    {
        Module1.MoveMemoryChecked((void*)pDest, nElements, (void*)pSrc, nElements);
    }

    /// <summary>
    /// 48 bytes per descriptor, copied as raw bytes, so 3 descriptors move 144 bytes.
    /// </summary>
    internal static unsafe void CopyStringDescriptors(
      CDisplayLinkUSB.CStringDescriptor* pDest,
      CDisplayLinkUSB.CStringDescriptor* pSrc,
      ulong nElements)
    {
        ulong num = nElements * 48UL;
        Module1.MoveMemoryChecked((void*)pDest, num, (void*)pSrc, num);
    }

    internal static unsafe void RegisterCpwHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.cpx));
    }

    internal static unsafe void RegisterCreHandler()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.crf));
    }

    /// <summary>
    /// iSize is converted to ulong, so a negative size such as -1 asks malloc for
    /// 18446744073709551615 bytes.
    /// </summary>
    internal static unsafe void* AllocateMemory(int iSize) => Module1.malloc((ulong)iSize);

    /// <summary>
    /// Frees the buffer and zeroes *lpBuffer. A null buffer returns at once, so a second call on
    /// the same variable does nothing.
    /// </summary>
    internal static unsafe void FreeAndClear(void** lpBuffer)
    {
        ulong num = (ulong)*(long*)lpBuffer;
        if (0UL == num)
        {
            return;
        }
        Module1.free((void*)num);
        *(long*)lpBuffer = 0L;
    }

    /// <summary>
    /// True whenever __native_dllmain_reason holds any value other than uint.MaxValue. The next two
    /// methods test it for exactly 1 and exactly 0.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsProcessAttach() => (Module1.__native_dllmain_reason == uint.MaxValue ? 0 : 1) != 0;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainAttach() => (Module1.__native_dllmain_reason == 1U ? (byte)1 : (byte)0) != 0;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainDetach() => (Module1.__native_dllmain_reason == 0U ? (byte)1 : (byte)0) != 0;

    /// <summary>
    /// Applies the same uint.MaxValue test to __native_vcclrit_reason.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasVcclritReason() => (Module1.__native_vcclrit_reason == uint.MaxValue ? 0 : 1) != 0;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CanInitializeManaged()
    {
        if ((Module1.__native_dllmain_reason == uint.MaxValue ? 0 : 1) == 0 || (Module1.__native_vcclrit_reason == uint.MaxValue ? (byte)0 : (byte)1) != 0)
        {
            return true;
        }
        return ((Module1.__native_dllmain_reason != 1U ? (byte)0 : (byte)1) == 0 && (Module1.__native_dllmain_reason != 0U ? (byte)0 : (byte)1) == 0 ? (byte)1 : (byte)0) != 0;
    }

    /// <summary>
    /// Carries both the exception that first broke the load and the one raised while cleaning up
    /// after it. nestedException is null when a non-Exception object was thrown.
    /// </summary>
    internal static void ThrowNestedLoadFailure(System.Exception innerException, System.Exception nestedException)
    {
        throw new f.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Wraps the message in f.ModuleLoadException; LoadModule uses the overload below, which adds
    /// an inner exception.
    /// </summary>
    internal static void ThrowLoadFailure(string errorMessage)
    {
        throw new f.ModuleLoadException(errorMessage);
    }

    internal static void ThrowLoadFailureWithInner(string errorMessage, System.Exception innerException)
    {
        throw new f.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds handler to f.ModuleUninitializer._ModuleUninitializer; RegisterUnloadEvents passes
    /// OnAppDomainUnload here.
    /// </summary>
    internal static void RegisterUninitializer(System.EventHandler handler)
    {
        f.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe int KeepModuleAlive(void* cookie)
    {
        System.GC.KeepAlive((object)int.MaxValue);
        return 0;
    }

    [System.Security.SecuritySafeCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ShouldRunUninitializers() => (Module1.cru() && !Module1.bnh || Module1.crv() && !Module1.bnk && (int)Module1.__native_startup_state == 0 ? 1 : 0) != 0;

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsFlagSet() => Module1.bnj;

    internal static void ResetUnloadFlag()
    {
        // With this at 0, OnAppDomainUnload returns at once until the flag is set again.
        Module1.unloadRegistered = 0;
    }

    internal static void ResetShutdownFlag()
    {
        // Clearing this lets the next OnAppDomainUnload call get past its Interlocked.Exchange
        // guard.
        Module1.shutdownFlag = 0;
    }

    internal static void ResetInitializedFlag()
    {
        Module1.isInitialized = false;
    }

    internal static void ResetProgressStateMain()
    {
        Module1.progressStateMain = (f.Progress.State)0;
    }

    internal static void ResetProgressStateTertiary()
    {
        Module1.progressStateTertiary = (f.Progress.State)0;
    }

    internal static void ResetProgressStateQuaternary()
    {
        Module1.progressStateQuaternary = (f.Progress.State)0;
    }

    internal static void ResetProgressStateSecondary()
    {
        Module1.progressStateSecondary = (f.Progress.State)0;
    }

    [System.Security.SecurityCritical]
    internal static unsafe void InitializeDefaultDomain(f.LanguageSupport* a)
    {
        Module1.SetGcHandleTarget((aea*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        Module1.cry();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void RegisterUnloadEvents(f.LanguageSupport* a)
    {
        Module1.SetGcHandleTarget((aea*)a, "The C++ module failed to load during registration for the unload events.\n");
        Module1.RegisterUninitializer(new System.EventHandler(Module1.OnAppDomainUnload));
    }

    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback()
    {
        Module1._app_exit_callback();
    }

    [System.Security.SecurityCritical]
    internal static unsafe int RunExitCallbacks(void* cookie)
    {
        Module1._exit_callback();
        Module1.bnh = false;
        if (Module1.bnt)
        {
            Module1._cexit();
            Module1.__native_startup_state = (__enative_startup_state)0;
            Module1.bnt = false;
        }
        Module1.bnk = false;
        return 0;
    }

    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void OnAppDomainUnload(object source, System.EventArgs arguments)
    {
        if (Module1.unloadRegistered == 0 || System.Threading.Interlocked.Exchange(ref Module1.shutdownFlag, 1) != 0)
        {
            return;
        }
        // Whether bnl reached zero is decided by this decrement, before the callback runs, so a
        // later change to bnl during the callback does not alter the decision.
        int num = System.Threading.Interlocked.Decrement(ref Module1.bnl) == 0 ? 1 : 0;
        Module1.RunAppExitCallback();
        if (num == 0)
        {
            return;
        }
        Module1.csp();
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void CleanupAfterFailure(f.LanguageSupport* a, System.Exception innerException)
    {
        try
        {
            bool flag = System.Threading.Interlocked.Decrement(ref Module1.bnl) == 0;
            Module1.RunAppExitCallback();
            if (!flag)
              return;
            Module1.csp();
        }
        catch (System.Exception ex)
        {
            Module1.ThrowNestedLoadFailure(innerException, ex);
        }
        catch
        {
            Module1.ThrowNestedLoadFailure(innerException, (System.Exception)null);
        }
    }

    [System.Security.SecurityCritical]
    internal static unsafe f.LanguageSupport* CreateHandleHolder(f.LanguageSupport* a)
    {
        Module1.AllocateGcHandle((aea*)a);
        return a;
    }

    [System.Security.SecurityCritical]
    internal static unsafe void ReleaseHandleHolder(f.LanguageSupport* a)
    {
        Module1.FreeGcHandle((aea*)a);
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void LoadModule(f.LanguageSupport* a)
    {
        // Becomes true only once bnl has been incremented, so cleanup never decrements a count
        // that this call did not raise.
        bool flag = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            Module1.SetGcHandleTarget((aea*)a, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in the finally block of an empty try inside a constrained region,
            // where a thread abort cannot cut it short, so bnl and flag always change together.
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref Module1.bnl);
                flag = true;
            }
            Module1.csm(a);
        }
        catch (System.Exception ex)
        {
            // Cleanup runs first, then the load exception is thrown. If cleanup itself throws, its
            // nested failure is raised in place of this one.
            if (flag)
            {
                Module1.CleanupAfterFailure(a, ex);
            }
            Module1.ThrowLoadFailureWithInner(Module1.GetGcHandleTarget((aea*)a), ex);
        }
        catch
        {
            // Same handling for thrown objects that are not System.Exception; there is no inner
            // exception to attach.
            if (flag)
            {
                Module1.CleanupAfterFailure(a, (System.Exception)null);
            }
            Module1.ThrowLoadFailureWithInner(Module1.GetGcHandleTarget((aea*)a), (System.Exception)null);
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe aea* AllocateGcHandle(aea* a)
    {
        // GCHandle.Alloc(null) makes a Normal handle with no object; the message string is
        // attached later.
        System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc((object)null);
        *(long*)a = (long)handle.ToPointer();
        return a;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGcHandle(aea* a)
    {
        System.IntPtr handle = new System.IntPtr(*(long*)a);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        gcHandle.Free();
        *(long*)a = 0L;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe aea* SetGcHandleTarget(aea* a, string t)
    {
        System.IntPtr handle = new System.IntPtr(*(long*)a);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        gcHandle.Target = (object)t;
        return a;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetGcHandleTarget(aea* a)
    {
        System.IntPtr handle = new System.IntPtr(*(long*)a);
        System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)handle;
        return (string)gcHandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe System.ValueType GetThreadLocalValue()
    {
        if (Module1.threadLocalHandle == null)
          return (System.ValueType)null;
        System.IntPtr ptr = new System.IntPtr(Module1.threadLocalHandle);
        return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(ptr);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void SetThreadLocalValue(object value)
    {
        Module1.threadLocalHandle = (void*)0L;
        Module1.ctc(value);
    }

    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasThreadLocalValue() => (Module1.ctd() == null ? 0 : 1) != 0;

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void IncrementThreadAtexitRef()
    {
        if (!Module1.HasThreadLocalValue())
        {
            Module1.SetThreadLocalValue((object)new object());
            Module1.threadAtexitRefCount = 0;
        }
        ++Module1.threadAtexitRefCount;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void DecrementThreadAtexitRef()
    {
        --Module1.threadAtexitRefCount;
        if (Module1.threadAtexitRefCount != 0)
          return;
        Module1.cte();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void EnterThreadLock()
    {
        System.Threading.Monitor.Enter(Module1.ctd());
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ExitThreadLock()
    {
        System.Threading.Monitor.Exit(Module1.ctd());
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryEnterThreadLock()
    {
        bool flag = false;
        if (Module1.HasThreadLocalValue())
        {
            Module1.EnterThreadLock();
            flag = true;
        }
        return flag;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool TryExitThreadLock()
    {
        bool flag = false;
        if (Module1.HasThreadLocalValue())
        {
            Module1.ExitThreadLock();
            flag = true;
        }
        return flag;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool EnsureThreadLocalValue()
    {
        Module1.IncrementThreadAtexitRef();
        return Module1.HasThreadLocalValue();
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void ReleaseThreadAtexitRef()
    {
        Module1.DecrementThreadAtexitRef();
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        int num1 = 0;
        if (Module1.EnsureThreadLocalValue())
        {
            int num2 = 1;
            System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            // EncodePointer hides the raw buffer address; code that walks the list must decode bpt
            // and bpu first.
            Module1.bpt = (delegate*<void>*)Module1.EncodePointer(hglobal.ToPointer());
            Module1.bpu = Module1.bpt;
            Module1.bps = 32UL;
            num1 = num2;
        }
        return num1;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (Module1.EnsureThreadLocalValue())
        {
            System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            Module1.__onexitbegin_app_domain = (delegate*<void>*)Module1.EncodePointer(hglobal.ToPointer());
            Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
            Module1.__exit_list_size_app_domain = 32UL;
        }
        return 1;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(f.ThisModule).Module.ModuleHandle;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        // The pointer value is cut to an int to form the token, so only its low 32 bits are used.
        System.RuntimeMethodHandle methodHandle = Module1.GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken);
        System.IntPtr functionPointer = methodHandle.GetFunctionPointer();
        void* pointer = functionPointer.ToPointer();
        return (delegate*<void*>)pointer;
    }
}
