/*
 * Supplies the interop layer of a mixed-mode dewarping module: platform calls into Windows, the C
 * and C++ runtimes, Direct3D 11 and the native dewarper library, alongside managed bodies for
 * small runtime, container, graphics and image-decoding helpers. Most helpers read and write raw
 * structures at fixed byte offsets rather than through fields, so a layout change in any native
 * type must be matched here. The image routines share a decoder context whose cursor and end live
 * at offsets 168 and 172, with saved copies at 176 and 180, and the format probes restore those
 * before returning. Module load counts domains, keeps the current failure message in a GC handle
 * and registers an unload handler. Exit callbacks accumulate in a growable array of encoded
 * function pointers protected by a reference-counted monitor lock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Progress marker for the vtable initialization phase; FixedAddressValueType keeps each of
    /// these statics at one address for its whole lifetime. ResetVtablesProgress returns it to
    /// NotStarted.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress VtablesProgress;

    /// <summary>
    /// Set to 1 by the first DomainUnload call that finds CurrentDomainInitialized nonzero; the
    /// Interlocked.Exchange there makes later or concurrent calls skip cleanup.
    /// ResetCurrentDomainUninitialized clears it again.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int CurrentDomainUninitialized;

    /// <summary>
    /// Progress marker for native initialization, returned to NotStarted by ResetNativeProgress.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress NativeProgress;

    /// <summary>
    /// Must be nonzero for DomainUnload to do anything; ResetCurrentDomainInitialized sets it back
    /// to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int CurrentDomainInitialized;

    /// <summary>
    /// Progress marker for per-process initialization, reset by ResetPerProcessProgress.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress PerProcessProgress;

    /// <summary>
    /// Cleared by ResetDomainEntered.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static bool DomainEntered;

    /// <summary>
    /// Progress marker for per-domain initialization, reset by ResetPerAppDomainProgress.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress PerAppDomainProgress;

    /// <summary>
    /// End of the per-domain exit-callback array, stored in the form EncodePointer returns;
    /// _initatexit_app_domain sets it equal to the begin pointer, which marks an empty list.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Pointer form of a GCHandle to the monitor object used by LockEnter and LockExit; null until
    /// StoreLockObject stores one. GetLockObjectHandle turns it back into a GCHandle.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static void* LockHandle;

    /// <summary>
    /// Reference count for the lock object: LockAddRef resets it to 0 before the first increment
    /// when no lock exists, and LockRelease destroys the lock when it drops to 0.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static int LockCount;

    /// <summary>
    /// Capacity of the per-domain exit array counted in 4-byte entries, not bytes; it starts at 32,
    /// matching the 128-byte initial block.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Encoded start of the per-domain exit array; it must be decoded with DecodePointer before use
    /// and re-encoded after any reallocation, as _atexit_helper does.
    /// </summary>
    [System.Runtime.CompilerServices.FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Kernel pointer encoding pair used so the exit-list begin and end pointers are never stored
    /// in plain form; each read in _atexit_helper goes through DecodePointer and each write through
    /// EncodePointer.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    public static extern void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    public static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Placement form of new: nothing is allocated and the caller's storage is returned unchanged,
    /// so a constructor can run in it. The size and tag arguments are ignored.
    /// </summary>
    internal static void* @new(uint __unnamed000, void* _Where, ad.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// C++ runtime exports for exception_ptr and std::exception storage; ExceptionPtrDestroy and
    /// ExceptionPtrAssign below are thin forwarders to this one and __ExceptionPtrCopy.
    /// </summary>
    [DllImport("MSVCP140.dll", EntryPoint = "__ExceptionPtrDestroy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __ExceptionPtrDestroy(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, uint p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_copy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("MSVCP140.dll", EntryPoint = "__ExceptionPtrCopy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteArray(void* p0, uint p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_destroy", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __std_exception_destroy(__std_exception_data* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteHeldObject(std.HeldObject* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.ByteVectorVal* ConstructPairValue(std.ByteVectorVal* p0);

    /// <summary>
    /// Invoked by AllocateManuallyAligned when the underlying allocation returns null, instead of
    /// handing null back to the caller.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_invalid_parameter_noinfo_noreturn", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "_CxxThrowException", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("ucrtbase.dll", EntryPoint = "_stat64i32", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int _stat64i32(sbyte* p0, _stat64i32* p1);

    [DllImport("MSVCP140.dll", EntryPoint = "RaiseStdError", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void RaiseStdError(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* @new(uint p0);

    /// <summary>
    /// Byte copy that tolerates overlapping ranges; CharMove, UninitializedMove and CopyBytes all
    /// route through it.
    /// </summary>
    [DllImport("VCRUNTIME140.dll", EntryPoint = "memmove", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* memmove(void* p0, void* p1, uint p2);

    /// <summary>
    /// Direct3D 11 device creation; the device and its immediate context come back through the
    /// ID3D11Device** and ID3D11DeviceContext** out parameters, and the achieved feature level
    /// through the D3D_FEATURE_LEVEL pointer after them.
    /// </summary>
    [DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int D3D11CreateDevice(IDXGIAdapter* p0, D3D_DRIVER_TYPE p1, HINSTANCE__* p2, uint p3, D3D_FEATURE_LEVEL* p4, uint p5, uint p6, ID3D11Device** p7, D3D_FEATURE_LEVEL* p8, ID3D11DeviceContext** p9);

    /// <summary>
    /// Create and destroy entry points for the MireLix.IAIODewarperIfc object; the bool argument is
    /// marshalled as a single byte.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern MireLix.IAIODewarperIfc* CreateAIODewarper([MarshalAs(UnmanagedType.U1)]bool p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyAIODewarper(MireLix.IAIODewarperIfc* p0);

    /// <summary>
    /// Stream state and formatting calls; each takes the stream object as its this pointer, hence
    /// ThisCall.
    /// </summary>
    [DllImport("MSVCP140.dll", EntryPoint = "IosGood", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IosGood(std.ios_base* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosFlags", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int IosFlags(std.ios_base* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosWidth", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern long IosWidth(std.ios_base* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosWidth", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern long IosWidth(std.ios_base* p0, long p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.PanTiltZoom* PanTiltZoomConstruct(ixdalin.security.dewarping.PanTiltZoom* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.Point* PointConstruct(ixdalin.security.dewarping.Point* p0, uint p1, uint p2, uint p3, uint p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.Rectangle* RectangleConstruct(ixdalin.security.dewarping.Rectangle* p0, int p1, int p2, uint p3, uint p4, uint p5, uint p6);

    [DllImport("MSVCP140.dll", EntryPoint = "OstreamWriteFloat", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.ostream* OstreamWriteFloat(std.ostream* p0, float p1);

    [DllImport("MSVCP140.dll", EntryPoint = "IosFill", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern sbyte IosFill(std.ios* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosRdbuf", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.streambuf* IosRdbuf(std.ios* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosSetState", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void IosSetState(std.ios* p0, int p1, [MarshalAs(UnmanagedType.U1)]bool p2);

    [DllImport("MSVCP140.dll", EntryPoint = "OstreamFlush", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.ostream* OstreamFlush(std.ostream* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "OstreamOsfx", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void OstreamOsfx(std.ostream* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "IosTie", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.ostream* IosTie(std.ios* p0);

    [DllImport("MSVCP140.dll", EntryPoint = "StreambufPutChar", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int StreambufPutChar(std.streambuf* p0, sbyte p1);

    [DllImport("MSVCP140.dll", EntryPoint = "OstreamPut", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern std.ostream* OstreamPut(std.ostream* p0, sbyte p1);

    [DllImport("MSVCP140.dll", EntryPoint = "IosWiden", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern sbyte IosWiden(std.ios* p0, sbyte p1);

    [DllImport("MSVCP140.dll", EntryPoint = "StreambufPutN", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern long StreambufPutN(std.streambuf* p0, sbyte* p1, long p2);

    /// <summary>
    /// Native dewarper library exports. Both PTZ converters take two PanTiltZoom pointers and
    /// report status as a ReturnCode.
    /// </summary>
    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "PtzConvertForward", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.ReturnCode PtzConvertForward(ixdalin.security.dewarping.PanTiltZoom* p0, ixdalin.security.dewarping.PanTiltZoom* p1);

    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "PtzConvertBackward", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.ReturnCode PtzConvertBackward(ixdalin.security.dewarping.PanTiltZoom* p0, ixdalin.security.dewarping.PanTiltZoom* p1);

    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "ImageConstruct", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.Image* ImageConstruct(ixdalin.security.dewarping.Image* p0);

    /// <summary>
    /// Builds a configuration from a byte buffer, its length and a mounting type, writing a
    /// FactoryReturnCode through the last pointer. The result is released with DestroyConfiguration
    /// and is the input both dewarper factories below take.
    /// </summary>
    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "CreateConfiguration", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.IConfiguration* CreateConfiguration(byte* p0, uint p1, ixdalin.security.dewarping.CameraMounting.Type p2, ixdalin.security.dewarping.FactoryReturnCode.Type* p3);

    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "DestroyConfiguration", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyConfiguration(ixdalin.security.dewarping.IConfiguration* p0);

    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "CreateDewarperWithPtz", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.IDewarperWithPtz* CreateDewarperWithPtz(ixdalin.security.dewarping.IConfiguration* p0);

    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "CreateAlternateDewarperWithPtz", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern ixdalin.security.dewarping.IDewarperWithPtz* CreateAlternateDewarperWithPtz(ixdalin.security.dewarping.IConfiguration* p0);

    /// <summary>
    /// Releases a dewarper from either factory; CpuDewarperRelease calls it for both dewarper slots
    /// before DestroyConfiguration.
    /// </summary>
    [DllImport("Ixdalin_GPUDewarperAIO_native.dll", EntryPoint = "DestroyDewarper", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyDewarper(ixdalin.security.dewarping.IDewarper* p0);

    /// <summary>
    /// C++ exception-handling support routines from the runtime.
    /// </summary>
    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxQueryExceptionSize", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxDetectRethrow", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxDetectRethrow(void* p0);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxUnregisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxExceptionFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__RTDynamicCast", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [DllImport("MSVCP140.dll", EntryPoint = "UncaughtException", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool UncaughtException();

    /// <summary>
    /// Win32 critical-section leave and enter.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "LeaveCriticalSection", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__CxxRegisterExceptionObject", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("KERNEL32.dll", EntryPoint = "EnterCriticalSection", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Returns a CPU feature word; HasSse2 and JpegSetup both test bit 26 of it (mask 67108864).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int GetCpuIdFeatures();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int DecodeJpegImage(stbi__jpeg* p0);

    /// <summary>
    /// C runtime memory and stdio functions used by the image helpers: malloc and free back
    /// StbiMalloc and stbi_image_free, and fread, fseek and feof back the file callbacks.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* malloc(uint p0);

    [DllImport("ucrtbase.dll", EntryPoint = "fread", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint fread(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("ucrtbase.dll", EntryPoint = "feof", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int feof(_iobuf* p0);

    [DllImport("ucrtbase.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void free(void* p0);

    [DllImport("ucrtbase.dll", EntryPoint = "ldexp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern double ldexp(double p0, int p1);

    [DllImport("ucrtbase.dll", EntryPoint = "strtol", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int strtol(sbyte* p0, sbyte** p1, int p2);

    [DllImport("ucrtbase.dll", EntryPoint = "fopen_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int fopen_s(_iobuf** p0, sbyte* p1, sbyte* p2);

    [DllImport("ucrtbase.dll", EntryPoint = "strncmp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int strncmp(sbyte* p0, sbyte* p1, uint p2);

    [DllImport("ucrtbase.dll", EntryPoint = "fseek", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int fseek(_iobuf* p0, int p1, int p2);

    [DllImport("ucrtbase.dll", EntryPoint = "realloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* realloc(void* p0, uint p1);

    [DllImport("ucrtbase.dll", EntryPoint = "fclose", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int fclose(_iobuf* p0);

    [DllImport("ucrtbase.dll", EntryPoint = "ftell", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int ftell(_iobuf* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void* _getFiberPtrId();

    /// <summary>
    /// Runtime shutdown, used by UninitializeDefaultDomain only when native state was started from
    /// the class constructor.
    /// </summary>
    [DllImport("ucrtbase.dll", EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("KERNEL32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("ucrtbase.dll", EntryPoint = "abort", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Returns the address of the runtime's current-exception-context slot, which
    /// TerminateOnCxxException writes before calling terminate.
    /// </summary>
    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception_context", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void** __current_exception_context();

    [DllImport("ucrtbase.dll", EntryPoint = "terminate", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("VCRUNTIME140.dll", EntryPoint = "__current_exception", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern void** __current_exception();

    /// <summary>
    /// Releases the runtime state behind an exception_ptr; the object's own storage stays with the
    /// caller.
    /// </summary>
    internal static void ExceptionPtrDestroy(std.exception_ptr* ptr)
    {
        __ExceptionPtrDestroy(ptr);
    }

    /// <summary>
    /// Copy-assigns _Rhs into ptr through the runtime and returns ptr so assignments can chain.
    /// </summary>
    internal static std.exception_ptr* ExceptionPtrAssign(std.exception_ptr* ptr, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(ptr, _Rhs);
        return ptr;
    }

    /// <summary>
    /// Links an iterator to its container by copying the container's first 4-byte word into the
    /// iterator's first word; a null parent stores 0 instead.
    /// </summary>
    internal static void IteratorAdopt(std._Iterator_base12* iterator, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(int*)iterator = *(int*)_Parent;
        }
        else
        {
            *(int*)iterator = 0;
        }
    }

    /// <summary>
    /// Fills the ten 4-byte fields of a rasterizer description with fixed default values; the tag
    /// argument only selects this overload. Offsets 16 and 20 are floats, the rest ints.
    /// </summary>
    internal static CD3D11_RASTERIZER_DESC* RasterizerDescDefault(CD3D11_RASTERIZER_DESC* desc, CD3D11_DEFAULT defaultTag)
    {
        *(int*)desc = 3;
        *(int*)((nint)desc + 4) = 3;
        *(int*)((nint)desc + 8) = 0;
        *(int*)((nint)desc + 12) = 0;
        *(float*)((nint)desc + 16) = 0f;
        *(float*)((nint)desc + 20) = 0f;
        *(int*)((nint)desc + 24) = 1;
        *(int*)((nint)desc + 28) = 0;
        *(int*)((nint)desc + 32) = 0;
        *(int*)((nint)desc + 36) = 0;
        return desc;
    }

    /// <summary>
    /// Nothing to release: the descriptor holds only plain values. The same holds for the other
    /// empty Destroy helpers below.
    /// </summary>
    internal static void RasterizerDescDestroy(CD3D11_RASTERIZER_DESC* desc)
    {
    }

    /// <summary>
    /// Writes the format at offset 0 and the dimension at offset 4, then fills the union from
    /// offset 8 with just the arguments the chosen dimension uses. Dimensions not listed leave the
    /// union's bytes as they were.
    /// </summary>
    internal static CD3D11_SHADER_RESOURCE_VIEW_DESC* ShaderResourceViewDescInit(CD3D11_SHADER_RESOURCE_VIEW_DESC* desc, D3D_SRV_DIMENSION viewDimension, DXGI_FORMAT format, uint mostDetailedMip, uint mipLevels, uint firstArraySlice, uint arraySize, uint flags)
    {
        *(int*)desc = (int)format;
        *(int*)((nint)desc + 4) = (int)viewDimension;
        // Example: TEXTURE2DARRAY writes mostDetailedMip, mipLevels, firstArraySlice and arraySize
        // at 8, 12, 16 and 20, while TEXTURE2D stops after the first two.
        switch (viewDimension)
        {
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_BUFFER:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE1D:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE2D:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE3D:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURECUBE:
                *(int*)((nint)desc + 8) = (int)mostDetailedMip;
                *(int*)((nint)desc + 12) = (int)mipLevels;
                break;
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE1DARRAY:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE2DARRAY:
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURECUBEARRAY:
                *(int*)((nint)desc + 8) = (int)mostDetailedMip;
                *(int*)((nint)desc + 12) = (int)mipLevels;
                *(int*)((nint)desc + 16) = (int)firstArraySlice;
                *(int*)((nint)desc + 20) = (int)arraySize;
                break;
            // Multisampled 2D views carry no union data, so nothing past offset 4 is written.
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE2DMS:
                break;
            // Multisampled arrays have no mip fields, so the slice range moves down to offsets 8
            // and 12.
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_TEXTURE2DMSARRAY:
                *(int*)((nint)desc + 8) = (int)firstArraySlice;
                *(int*)((nint)desc + 12) = (int)arraySize;
                break;
            // Extended buffer view: the words at 8, 12 and 16 take mostDetailedMip, mipLevels and
            // flags in that order.
            case D3D_SRV_DIMENSION.D3D_SRV_DIMENSION_BUFFEREX:
                *(int*)((nint)desc + 8) = (int)mostDetailedMip;
                *(int*)((nint)desc + 12) = (int)mipLevels;
                *(int*)((nint)desc + 16) = (int)flags;
                break;
        }
        return desc;
    }

    internal static void ShaderResourceViewDescDestroy(CD3D11_SHADER_RESOURCE_VIEW_DESC* desc)
    {
    }

    /// <summary>
    /// Same pattern as ShaderResourceViewDescInit for render-target views: format and dimension
    /// first, then only the union words the dimension uses.
    /// </summary>
    internal static CD3D11_RENDER_TARGET_VIEW_DESC* RenderTargetViewDescInit(CD3D11_RENDER_TARGET_VIEW_DESC* desc, D3D11_RTV_DIMENSION viewDimension, DXGI_FORMAT format, uint mipSlice, uint firstArraySlice, uint arraySize)
    {
        *(int*)desc = (int)format;
        *(int*)((nint)desc + 4) = (int)viewDimension;
        switch (viewDimension)
        {
            // For buffers the two union words receive mipSlice and firstArraySlice, in that order.
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_BUFFER:
                *(int*)((nint)desc + 8) = (int)mipSlice;
                *(int*)((nint)desc + 12) = (int)firstArraySlice;
                break;
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE1D:
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE2D:
                *(int*)((nint)desc + 8) = (int)mipSlice;
                break;
            // 3D textures share the three-word array layout: mipSlice, firstArraySlice, arraySize.
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE1DARRAY:
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE2DARRAY:
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE3D:
                *(int*)((nint)desc + 8) = (int)mipSlice;
                *(int*)((nint)desc + 12) = (int)firstArraySlice;
                *(int*)((nint)desc + 16) = (int)arraySize;
                break;
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE2DMS:
                break;
            case D3D11_RTV_DIMENSION.D3D11_RTV_DIMENSION_TEXTURE2DMSARRAY:
                *(int*)((nint)desc + 8) = (int)firstArraySlice;
                *(int*)((nint)desc + 12) = (int)arraySize;
                break;
        }
        return desc;
    }

    internal static void RenderTargetViewDescDestroy(CD3D11_RENDER_TARGET_VIEW_DESC* desc)
    {
    }

    /// <summary>
    /// Fills a sampler description with fixed defaults: four ints, a float at 16, two ints, float 1
    /// at 28 through 40, then float.MinValue and float.MaxValue at 44 and 48.
    /// </summary>
    internal static CD3D11_SAMPLER_DESC* SamplerDescDefault(CD3D11_SAMPLER_DESC* desc, CD3D11_DEFAULT defaultTag)
    {
        *(int*)desc = 21;
        *(int*)((nint)desc + 4) = 3;
        *(int*)((nint)desc + 8) = 3;
        *(int*)((nint)desc + 12) = 3;
        *(float*)((nint)desc + 16) = 0f;
        *(int*)((nint)desc + 20) = 1;
        *(int*)((nint)desc + 24) = 1;
        *(float*)((nint)desc + 28) = 1f;
        *(float*)((nint)desc + 32) = 1f;
        *(float*)((nint)desc + 36) = 1f;
        *(float*)((nint)desc + 40) = 1f;
        *(float*)((nint)desc + 44) = float.MinValue;
        *(float*)((nint)desc + 48) = float.MaxValue;
        return desc;
    }

    internal static void SamplerDescDestroy(CD3D11_SAMPLER_DESC* desc)
    {
    }

    /// <summary>
    /// Each COM-pointer wrapper below is one 4-byte slot holding the interface pointer. AddressOf
    /// hands out the slot so a creation call can write into it, Get reads the pointer without
    /// touching its reference count, and PtrConstruct writes 0 so an unfilled wrapper reads as
    /// null.
    /// </summary>
    internal static ID3D11RenderTargetView** RenderTargetViewAddressOf(RenderTargetViewPtr* pointer)
    {
        return (ID3D11RenderTargetView**)pointer;
    }

    internal static ID3D11RenderTargetView* RenderTargetViewGet(RenderTargetViewPtr* pointer)
    {
        return *(ID3D11RenderTargetView**)pointer;
    }

    internal static RenderTargetViewPtr* RenderTargetViewPtrConstruct(RenderTargetViewPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11ShaderResourceView** ShaderResourceViewAddressOf(ShaderResourceViewPtr* pointer)
    {
        return (ID3D11ShaderResourceView**)pointer;
    }

    internal static ID3D11ShaderResourceView* ShaderResourceViewGet(ShaderResourceViewPtr* pointer)
    {
        return *(ID3D11ShaderResourceView**)pointer;
    }

    internal static ShaderResourceViewPtr* ShaderResourceViewPtrConstruct(ShaderResourceViewPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11RasterizerState* RasterizerStateGet(RasterizerStatePtr* pointer)
    {
        return *(ID3D11RasterizerState**)pointer;
    }

    internal static RasterizerStatePtr* RasterizerStatePtrConstruct(RasterizerStatePtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11SamplerState* SamplerStateGet(SamplerStatePtr* pointer)
    {
        return *(ID3D11SamplerState**)pointer;
    }

    internal static SamplerStatePtr* SamplerStatePtrConstruct(SamplerStatePtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11PixelShader* PixelShaderGet(PixelShaderPtr* pointer)
    {
        return *(ID3D11PixelShader**)pointer;
    }

    internal static PixelShaderPtr* PixelShaderPtrConstruct(PixelShaderPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11InputLayout* InputLayoutGet(InputLayoutPtr* pointer)
    {
        return *(ID3D11InputLayout**)pointer;
    }

    internal static InputLayoutPtr* InputLayoutPtrConstruct(InputLayoutPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11VertexShader* VertexShaderGet(VertexShaderPtr* pointer)
    {
        return *(ID3D11VertexShader**)pointer;
    }

    internal static VertexShaderPtr* VertexShaderPtrConstruct(VertexShaderPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11Buffer* BufferGet(BufferPtr* pointer)
    {
        return *(ID3D11Buffer**)pointer;
    }

    internal static BufferPtr* BufferPtrConstruct(BufferPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11DeviceContext* DeviceContextGet(DeviceContextPtr* pointer)
    {
        return *(ID3D11DeviceContext**)pointer;
    }

    /// <summary>
    /// Identical to DeviceContextGet; both return the stored pointer.
    /// </summary>
    internal static ID3D11DeviceContext* DeviceContextArrow(DeviceContextPtr* pointer)
    {
        return *(ID3D11DeviceContext**)pointer;
    }

    internal static DeviceContextPtr* DeviceContextPtrConstruct(DeviceContextPtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    internal static ID3D11Device* DeviceGet(DevicePtr* pointer)
    {
        return *(ID3D11Device**)pointer;
    }

    internal static DevicePtr* DevicePtrConstruct(DevicePtr* pointer)
    {
        *(int*)pointer = 0;
        return pointer;
    }

    /// <summary>
    /// Returns the pointer to the smaller value; on a tie _Left wins because the test is right
    /// &gt;= left.
    /// </summary>
    internal static int* MinInt(int* _Left, int* _Right)
    {
        return *_Right >= *_Left ? _Left : _Right;
    }

    internal static void* @new(uint __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static float fabsf(float _X)
    {
        return (float)System.Math.Abs((double)_X);
    }

    internal static void* @new(uint _Size, void* _Where)
    {
        return _Where;
    }

    internal static float abs(float _Xx)
    {
        return (float)System.Math.Abs((double)_Xx);
    }

    /// <summary>
    /// Forwards to the runtime's _stat64i32, reinterpreting the stat buffer, and returns that
    /// call's result unchanged.
    /// </summary>
    internal static int Stat(sbyte* _FileName, stat* _Stat)
    {
        return _stat64i32(_FileName, (_stat64i32*)_Stat);
    }

    internal static int IntMaxValue()
    {
        return int.MaxValue;
    }

    /// <summary>
    /// Plain allocation through the runtime new with no alignment step; AllocateDefault instead
    /// switches to AllocateManuallyAligned from 4096 bytes upward.
    /// </summary>
    internal static void* AllocateBytes(uint _Bytes)
    {
        return @new(_Bytes);
    }

    internal static uint ConvertLength(uint _Len)
    {
        return _Len;
    }

    internal static void ContainerOrphanAll(std._Container_base0* container)
    {
    }

    internal static void ContainerAllocProxy(std._Container_base0* container, std._Fake_allocator* allocator)
    {
    }

    internal static std._Fake_proxy_ptr_impl* FakeProxyConstruct(std._Fake_proxy_ptr_impl* proxy, std._Fake_allocator* allocator, std._Container_base0* container)
    {
        return proxy;
    }

    internal static void FakeProxyRelease(std._Fake_proxy_ptr_impl* proxy)
    {
    }

    internal static std.ByteAllocator* ByteAllocatorConstruct(std.ByteAllocator* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Small-string layout: offset 16 holds the size and offset 20 the capacity. With capacity 15
    /// or less the characters live inline from offset 0; from 16 upward the first word points to a
    /// heap buffer. Example: after StringTidyInit the capacity is 15, so the inline buffer is
    /// returned.
    /// </summary>
    internal static sbyte* StringData(std.basic_string* str)
    {
        sbyte* data = (sbyte*)str;
        if (*(uint*)((nint)str + 20) >= 16u)
        {
            data = *(sbyte**)str;
        }
        return data;
    }

    internal static std.CharAllocator* StringGetAllocator(std.basic_string* str)
    {
        return (std.CharAllocator*)str;
    }

    internal static std.CharAllocator* StringGetAllocatorConst(std.basic_string* str)
    {
        return (std.CharAllocator*)str;
    }

    /// <summary>
    /// Resets to the empty inline state: size 0, capacity 15, and a zero in the first inline byte
    /// so StringData sees an empty C string. A heap buffer held before is not released here.
    /// </summary>
    internal static void StringTidyInit(std.basic_string* str)
    {
        *(int*)((nint)str + 16) = 0;
        *(int*)((nint)str + 20) = 15;
        *(sbyte*)str = 0;
    }

    /// <summary>
    /// Measures the zero-terminated input and forwards the pointer and length to StringAssignCount.
    /// An empty input skips the loop and passes length 0.
    /// </summary>
    internal static std.basic_string* StringAssign(std.basic_string* str, sbyte* _Ptr)
    {
        sbyte* end = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                end = end + 1;
            } while (*end != 0);
        }
        int length = (int)((nint)end - (nint)_Ptr);
        return StringAssignCount(str, _Ptr, (uint)length);
    }

    internal static void BxtyDestroy(std._String_val._Bxty* storage)
    {
    }

    /// <summary>
    /// Same capacity test as StringData, applied to the value part directly.
    /// </summary>
    internal static sbyte* StringValData(std._String_val* str)
    {
        sbyte* data = (sbyte*)str;
        if (*(uint*)((nint)str + 20) >= 16u)
        {
            data = *(sbyte**)str;
        }
        return data;
    }

    internal static sbyte* StringValDataConst(std._String_val* str)
    {
        sbyte* data = (sbyte*)str;
        if (*(uint*)((nint)str + 20) >= 16u)
        {
            data = *(sbyte**)str;
        }
        return data;
    }

    internal static std.CharAllocator* AllocatorCopyConstruct(std.CharAllocator* allocator, std.CharAllocator* _Al)
    {
        return allocator;
    }

    /// <summary>
    /// Counts bytes up to the first zero; the first byte is checked before the loop, so an empty
    /// string gives 0.
    /// </summary>
    internal static uint CharTraitsLength(sbyte* _First)
    {
        sbyte* end = _First;
        if (*_First != 0)
        {
            do
            {
                end = end + 1;
            } while (*end != 0);
        }
        return (uint)(int)((nint)end - (nint)_First);
    }

    /// <summary>
    /// Returns the pointer to the larger value; ties return _Left.
    /// </summary>
    internal static uint* MaxUInt(uint* _Left, uint* _Right)
    {
        return *_Left >= *_Right ? _Left : _Right;
    }

    internal static std.CharAllocator* StringPairGetAllocator(std.StringPair* pair)
    {
        return (std.CharAllocator*)pair;
    }

    internal static std.CharAllocator* StringPairGetAllocatorConst(std.StringPair* pair)
    {
        return (std.CharAllocator*)pair;
    }

    /// <summary>
    /// Fixed maximum length of 2147483647, independent of the string's contents.
    /// </summary>
    internal static uint StringMaxSize(std.basic_string* str)
    {
        return 2147483647u;
    }

    /// <summary>
    /// A capacity of 16 or more means the characters are in a heap buffer rather than inline.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool StringIsLarge(std._String_val* str)
    {
        return *(uint*)((nint)str + 20) >= 16u;
    }

    /// <summary>
    /// Size-based allocation: 4096 bytes or more go through AllocateManuallyAligned for a 32-byte
    /// aligned block, smaller nonzero counts through plain new, and 0 returns null without
    /// allocating. AllocateDefault and AllocateBytesFor use the same split.
    /// </summary>
    internal static sbyte* AllocateChars(std.CharAllocator* allocator, uint _Count)
    {
        void* block;
        if (_Count >= 4096u)
        {
            block = AllocateManuallyAligned(_Count);
        }
        else if (_Count != 0u)
        {
            block = @new(_Count);
        }
        else
        {
            block = null;
        }
        return (sbyte*)block;
    }

    internal static void CharAssign(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Moves _Count bytes with memmove, so the ranges may overlap; returns the destination.
    /// </summary>
    internal static sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        return (sbyte*)memmove(_First1, _First2, _Count);
    }

    internal static std.ByteAllocator* PairGetFirst(std.ByteVectorPair* pair)
    {
        return (std.ByteAllocator*)pair;
    }

    internal static uint CharAllocatorMaxSize(std.CharAllocator* allocator)
    {
        return uint.MaxValue;
    }

    internal static byte* IteratorGet(byte** _It)
    {
        return *_It;
    }

    /// <summary>
    /// Returns the pointer to the smaller value; ties return _Left.
    /// </summary>
    internal static uint* MinUInt(uint* _Left, uint* _Right)
    {
        return *_Right >= *_Left ? _Left : _Right;
    }

    internal static std.CharAllocator* ForwardCharAllocator(std.CharAllocator* _Arg)
    {
        return _Arg;
    }

    internal static void DestroyCharPointer(sbyte** _Obj)
    {
    }

    internal static void ConstructCharPointer(sbyte** _Obj, sbyte** value)
    {
        *_Obj = *value;
    }

    internal static sbyte* UnfancyChars(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static void DestroyByteRange(byte* _First, byte* _Last, std.ByteAllocator* _Al)
    {
    }

    internal static std._String_val* StringValAddressOf(std._String_val* _Val)
    {
        return _Val;
    }

    internal static std._String_val* StringValAddressOfConst(std._String_val* _Val)
    {
        return _Val;
    }

    internal static uint ConvertCount(uint _Count)
    {
        return _Count;
    }

    internal static void* AllocateDefault(uint _Bytes)
    {
        if (_Bytes >= 4096u)
        {
            return AllocateManuallyAligned(_Bytes);
        }
        if (_Bytes != 0u)
        {
            return @new(_Bytes);
        }
        return null;
    }

    internal static std.CharAllocator* CharAllocatorSelf(std.CharAllocator* allocator)
    {
        return allocator;
    }

    internal static std._String_val._Bxty* BxtyConstruct(std._String_val._Bxty* storage)
    {
        return storage;
    }

    /// <summary>
    /// Only the value part is initialized, through ConstructPairValue on the same address; the
    /// allocator argument is not read.
    /// </summary>
    internal static std.ByteVectorPair* CompressedPairConstruct(std.ByteVectorPair* pair, std._One_then_variadic_args_t __unnamed000, std.ByteAllocator* _Val1)
    {
        ConstructPairValue((std.ByteVectorVal*)pair);
        return pair;
    }

    internal static void DestroyPointerRange(byte** _First, byte** _Last)
    {
    }

    internal static std.CharAllocator* ForwardCharAllocatorConst(std.CharAllocator* _Arg)
    {
        return _Arg;
    }

    internal static sbyte** CharPointerAddressOf(sbyte** _Val)
    {
        return _Val;
    }

    internal static sbyte** ForwardCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Over-allocates by 35 bytes, 31 of alignment slack plus 4 for a back pointer, then rounds up
    /// to a 32-byte boundary. Example: new returns 0x1000; 0x1000 + 35 = 0x1023, masked to 0x1020,
    /// and 0x1000 is stored at 0x101C. Rounding from +35 leaves between 4 and 35 bytes below the
    /// aligned address, so the back pointer fits.
    /// </summary>
    internal static void* AllocateManuallyAligned(uint _Bytes)
    {
        uint blockSize = _Bytes + 35u;
        // Unsigned wraparound test: if adding 35 overflows, the sum is not larger than the
        // request. Example: 4294967290 wraps to 29, so ThrowBadArrayNewLength is called.
        if (blockSize <= _Bytes)
        {
            ThrowBadArrayNewLength();
        }
        void* container = @new(blockSize);
        if (container != null)
        {
            void* aligned = (void*)(((nint)container + 35) & ~(nint)31);
            *(int*)((nint)aligned - 4) = (int)container;
            return aligned;
        }
        // A null from new is not returned; the runtime's invalid-parameter handler runs instead,
        // and the null return after it is reached only if that call comes back.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    /// <summary>
    /// Deletes the held object when one is present; the holder's slot itself is not cleared here.
    /// </summary>
    internal static void HolderRelease(std.HeldObjectPtr* holder)
    {
        std.HeldObject* held = *(std.HeldObject**)holder;
        if (held != null)
        {
            DeleteHeldObject(held);
        }
    }

    internal static uint ByteAllocatorMaxSize(std.ByteAllocator* allocator)
    {
        return uint.MaxValue;
    }

    internal static byte* AllocateBytesFor(std.ByteAllocator* allocator, uint _Count)
    {
        void* block;
        if (_Count >= 4096u)
        {
            block = AllocateManuallyAligned(_Count);
        }
        else if (_Count != 0u)
        {
            block = @new(_Count);
        }
        else
        {
            block = null;
        }
        return (byte*)block;
    }

    internal static std.ByteAllocator* PairGetFirstConst(std.ByteVectorPair* pair)
    {
        return (std.ByteAllocator*)pair;
    }

    internal static std.ByteAllocator* ForwardByteAllocator(std.ByteAllocator* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Byte count between two pointers, narrowed to int.
    /// </summary>
    internal static int ByteDistance(byte* _First, byte* _Last)
    {
        return (int)((nint)_Last - (nint)_First);
    }

    /// <summary>
    /// Copies [_First, _Last) to _Dest with memmove and returns the address just past the copied
    /// bytes; the allocator is not used. Example: 10 bytes to 0x2000 return 0x200A, and an empty
    /// range returns _Dest.
    /// </summary>
    internal static byte* UninitializedMove(byte* _First, byte* _Last, byte* _Dest, std.ByteAllocator* _Al)
    {
        int count = (int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, (uint)count);
        return _Dest + count;
    }

    internal static byte* IteratorGetConst(byte** _It)
    {
        return *_It;
    }

    internal static byte* UnfancyBytes(byte* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Same as UninitializedMove without the allocator: copy by memmove, return the end of the
    /// destination range.
    /// </summary>
    internal static byte* CopyBytes(byte* _First, byte* _Last, byte* _Dest)
    {
        uint count = (uint)(int)((nint)_Last - (nint)_First);
        memmove(_Dest, _First, count);
        return _Dest + (int)count;
    }

    internal static void* @new(uint __unnamed000, void* _Where, ah.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// acos(0) is half of pi, so doubling stores pi in single precision; InitializePiConstant
    /// computes the same value through the double overload.
    /// </summary>
    internal static void InitializePi()
    {
        Pi = acos(0f) * 2f;
    }

    internal static void* @new(uint __unnamed000, void* _Where, af.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Field order differs from parameter order: width, height, mipLevels, arraySize, format,
    /// sampleCount, sampleQuality, usage, bindFlags, cpuaccessFlags and miscFlags at 4-byte steps
    /// from offset 0. Swapping arguments at a call site changes the wrong field with no error.
    /// </summary>
    internal static CD3D11_TEXTURE2D_DESC* Texture2DDescInit(CD3D11_TEXTURE2D_DESC* desc, DXGI_FORMAT format, uint width, uint height, uint arraySize, uint mipLevels, uint bindFlags, D3D11_USAGE usage, uint cpuaccessFlags, uint sampleCount, uint sampleQuality, uint miscFlags)
    {
        *(int*)desc = (int)width;
        *(int*)((nint)desc + 4) = (int)height;
        *(int*)((nint)desc + 8) = (int)mipLevels;
        *(int*)((nint)desc + 12) = (int)arraySize;
        *(int*)((nint)desc + 16) = (int)format;
        *(int*)((nint)desc + 20) = (int)sampleCount;
        *(int*)((nint)desc + 24) = (int)sampleQuality;
        *(int*)((nint)desc + 28) = (int)usage;
        *(int*)((nint)desc + 32) = (int)bindFlags;
        *(int*)((nint)desc + 36) = (int)cpuaccessFlags;
        *(int*)((nint)desc + 40) = (int)miscFlags;
        return desc;
    }

    internal static void Texture2DDescDestroy(CD3D11_TEXTURE2D_DESC* desc)
    {
    }

    internal static void StringPairDestroy(std.StringPair* pair)
    {
    }

    internal static void StringValDestroy(std._String_val* str)
    {
    }

    internal static void* @new(uint __unnamed000, void* _Where, i.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    internal static float acosf(float _X)
    {
        return (float)System.Math.Acos((double)_X);
    }

    internal static float acos(float _Xx)
    {
        return (float)System.Math.Acos((double)_Xx);
    }

    internal static void InitializePiConstant()
    {
        PiConstant = (float)System.Math.Acos(0d) * 2f;
    }

    /// <summary>
    /// Copy and assignment read nothing from other and just return the destination.
    /// </summary>
    internal static ixdalin.security.dewarping.PtzConverter* PtzConverterCopy(ixdalin.security.dewarping.PtzConverter* converter, ixdalin.security.dewarping.PtzConverter* other)
    {
        return converter;
    }

    internal static ixdalin.security.dewarping.PtzConverter* PtzConverterAssign(ixdalin.security.dewarping.PtzConverter* converter, ixdalin.security.dewarping.PtzConverter* other)
    {
        return converter;
    }

    /// <summary>
    /// Reports success without touching the object.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperDestructor(MireLix.C_AIOD_CPU* cpu)
    {
        return true;
    }

    /// <summary>
    /// Returns false for every input and leaves the size pointer unwritten.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperInitializeFromConfig(MireLix.C_AIOD_CPU* cpu, HWND__* hWnd, Ixdalin_GPUDewarperAIO_dotNet.E_AIOD_DewarpingMode mode, byte* lensConfigData, uint* configDataSize)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperCreate(MireLix.C_AIOD_CPU* cpu, HWND__* hWnd)
    {
        return true;
    }

    /// <summary>
    /// Releases the three native handles the object keeps at offsets 32, 36 and 40: two dewarpers,
    /// then the configuration, which the dewarper factories take as input. Each slot is zeroed
    /// afterwards, so a second call finds nulls and only returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperRelease(MireLix.C_AIOD_CPU* cpu)
    {
        ixdalin.security.dewarping.IDewarper* dewarper = *(ixdalin.security.dewarping.IDewarper**)((nint)cpu + 32);
        if (dewarper != null)
        {
            DestroyDewarper(dewarper);
        }
        ixdalin.security.dewarping.IDewarper* secondDewarper = *(ixdalin.security.dewarping.IDewarper**)((nint)cpu + 36);
        if (secondDewarper != null)
        {
            DestroyDewarper(secondDewarper);
        }
        ixdalin.security.dewarping.IConfiguration* configuration = *(ixdalin.security.dewarping.IConfiguration**)((nint)cpu + 40);
        if (configuration != null)
        {
            DestroyConfiguration(configuration);
        }
        *(int*)((nint)cpu + 32) = 0;
        *(int*)((nint)cpu + 36) = 0;
        *(int*)((nint)cpu + 40) = 0;
        return true;
    }

    /// <summary>
    /// Returns false for every input and writes no out parameter; the overlay, save and set-image
    /// methods below behave the same way.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperReCreateInputTexture(MireLix.C_AIOD_CPU* cpu, byte* imageData, uint* width, uint* height, uint* stride, uint boundsX, uint boundsY, uint boundsW, uint boundsH)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperRemoveOverlay(MireLix.C_AIOD_CPU* cpu, int overlay_id)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperRemoveAllOverlays(MireLix.C_AIOD_CPU* cpu)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperReCreateOverlayTexture(MireLix.C_AIOD_CPU* cpu, int overlay_id, byte* imageData, uint* width, uint* height, uint* stride, uint boundsX1, uint boundsY1, uint boundsW, uint boundsH)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperSaveImage(MireLix.C_AIOD_CPU* cpu, sbyte* filename, [MarshalAs(UnmanagedType.U1)] bool saveInputImage)
    {
        return false;
    }

    /// <summary>
    /// Returns the constant 49 regardless of the object's state.
    /// </summary>
    internal static uint CpuDewarperGetInputImageSize(MireLix.C_AIOD_CPU* cpu)
    {
        return 49u;
    }

    /// <summary>
    /// Returns 0 and leaves width, height and stride unwritten.
    /// </summary>
    internal static uint CpuDewarperGetInputImageResolution(MireLix.C_AIOD_CPU* cpu, uint* width, uint* height, uint* stride)
    {
        return 0u;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CpuDewarperSetInputImageData(MireLix.C_AIOD_CPU* cpu, MireLix.AIODewarperImage* image)
    {
        return false;
    }

    internal static void CpuDewarperSetPathToMediaFiles(MireLix.C_AIOD_CPU* cpu, sbyte* relative_dir)
    {
    }

    /// <summary>
    /// The sentry's success flag is the byte at offset 4; any nonzero value counts as true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SentryIsOk(std.ostream.sentry* sentry)
    {
        return *(byte*)((nint)sentry + 4) != 0;
    }

    /// <summary>
    /// Returns -1 as the end-of-file value.
    /// </summary>
    internal static int EofValue()
    {
        return -1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IntEquals(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    internal static void* @new(uint __unnamed000, void* _Where, l.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Shifts the CPU feature word right by 26 and keeps one bit, giving 1 or 0; JpegSetup tests
    /// the same bit with the mask 67108864.
    /// </summary>
    internal static int HasSse2()
    {
        return (int)((uint)GetCpuIdFeatures() >> 26) & 1;
    }

    /// <summary>
    /// Points the decoder context at an in-memory buffer: offset 168 is the read cursor, 172 the
    /// end, and 176 and 180 keep copies of both for Rewind. The words at 16 and 32 are cleared.
    /// Example: a 100-byte buffer at 0x5000 sets cursor and origin to 0x5000 and both ends to
    /// 0x5064.
    /// </summary>
    internal static void StartMemory(stbi__context* s, byte* buffer, int len)
    {
        *(int*)((nint)s + 16) = 0;
        *(int*)((nint)s + 32) = 0;
        *(byte**)((nint)s + 176) = buffer;
        *(byte**)((nint)s + 168) = buffer;
        byte* end = buffer + len;
        *(byte**)((nint)s + 180) = end;
        *(byte**)((nint)s + 172) = end;
    }

    /// <summary>
    /// Callback adapters treating the user pointer as a C FILE. FileRead asks for size one-byte
    /// items, so its return is the byte count actually read.
    /// </summary>
    internal static int FileRead(void* user, sbyte* data, int size)
    {
        return (int)fread(data, 1u, (uint)size, (_iobuf*)user);
    }

    /// <summary>
    /// Skips n bytes from the current position, origin 1 being SEEK_CUR; a negative n moves
    /// backward.
    /// </summary>
    internal static void FileSkip(void* user, int n)
    {
        fseek((_iobuf*)user, n, 1);
    }

    internal static int FileEof(void* user)
    {
        return feof((_iobuf*)user);
    }

    /// <summary>
    /// Restores cursor and end from the copies StartMemory saved, so the next reader sees the
    /// buffer from its first byte.
    /// </summary>
    internal static void Rewind(stbi__context* s)
    {
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
    }

    internal static sbyte* stbi_failure_reason()
    {
        return stbi__g_failure_reason;
    }

    /// <summary>
    /// Stores the message in a shared static and returns 0, so a caller can return the call's
    /// result as its own failure value. Each call overwrites the previous reason, and the static is
    /// shared by all threads.
    /// </summary>
    internal static int SetFailureReason(sbyte* str)
    {
        stbi__g_failure_reason = str;
        return 0;
    }

    internal static void* StbiMalloc(uint size)
    {
        return malloc(size);
    }

    internal static void stbi_image_free(void* retval_from_stbi_load)
    {
        free(retval_from_stbi_load);
    }

    /// <summary>
    /// Sets the shared flag read by LoadAndFlip and FlipFloatImage; it affects every later load,
    /// not one image.
    /// </summary>
    internal static void stbi_set_flip_vertically_on_load(int flag_true_if_should_flip)
    {
        stbi__vertically_flip_on_load = flag_true_if_should_flip;
    }

    /// <summary>
    /// Decodes with LoadMain, then, if flipping is on and decoding succeeded, swaps rows top to
    /// bottom in place. channels is req_comp when one was requested, otherwise the decoded count in
    /// *comp. Example: height 5 runs 5 &gt;&gt; 1 = 2 passes, swapping rows 0 and 4, then 1 and 3;
    /// row 2 stays.
    /// </summary>
    internal static byte* LoadAndFlip(stbi__context* s, int* x, int* y, int* comp, int req_comp)
    {
        byte* image = LoadMain(s, x, y, comp, req_comp);
        if (stbi__vertically_flip_on_load != 0 && image != null)
        {
            int width = *x;
            int height = *y;
            int channels = req_comp != 0 ? req_comp : *comp;
            // Element offsets of the two rows being swapped; they move toward each other by one
            // row width per pass.
            int bottomRow = (height - 1) * width;
            int topRow = 0;
            for (int row = 0; row < height >> 1; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    byte* top = image + (topRow + column) * channels;
                    byte* bottom = image + (bottomRow + column) * channels;
                    for (int channel = 0; channel < channels; channel++)
                    {
                        byte swap = *top;
                        *top = *bottom;
                        *bottom = swap;
                        top++;
                        bottom++;
                    }
                }
                bottomRow -= width;
                topRow += width;
            }
        }
        return image;
    }

    /// <summary>
    /// Float counterpart of LoadAndFlip's row swap; it flips a buffer that is already decoded
    /// instead of decoding one.
    /// </summary>
    internal static void FlipFloatImage(float* result, int* x, int* y, int* comp, int req_comp)
    {
        if (stbi__vertically_flip_on_load != 0 && result != null)
        {
            int width = *x;
            int height = *y;
            int channels = req_comp != 0 ? req_comp : *comp;
            int bottomRow = (height - 1) * width;
            int topRow = 0;
            for (int row = 0; row < height >> 1; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    float* top = result + (topRow + column) * channels;
                    float* bottom = result + (bottomRow + column) * channels;
                    for (int channel = 0; channel < channels; channel++)
                    {
                        float swap = *top;
                        *top = *bottom;
                        *bottom = swap;
                        top++;
                        bottom++;
                    }
                }
                bottomRow -= width;
                topRow += width;
            }
        }
    }

    internal static void stbi_ldr_to_hdr_gamma(float gamma)
    {
        stbi__l2h_gamma = gamma;
    }

    internal static void stbi_ldr_to_hdr_scale(float scale)
    {
        stbi__l2h_scale = scale;
    }

    /// <summary>
    /// Stores the reciprocal so later conversions multiply instead of divide. Example: gamma 2.2
    /// stores about 0.4545; gamma 0 gives positive infinity, since the division is done in double.
    /// </summary>
    internal static void stbi_hdr_to_ldr_gamma(float gamma)
    {
        stbi__h2l_gamma_i = (float)(1d / gamma);
    }

    internal static void stbi_hdr_to_ldr_scale(float scale)
    {
        stbi__h2l_scale_i = (float)(1d / scale);
    }

    /// <summary>
    /// Reads two 16-bit big-endian halves, high half first; the separate statement fixes that
    /// order. Example: bytes 00 01 00 02 give 1 * 65536 + 2 = 65538.
    /// </summary>
    internal static uint ReadUInt32BigEndian(stbi__context* s)
    {
        uint high = (uint)ReadUInt16BigEndian(s);
        return (uint)ReadUInt16BigEndian(s) + high * 65536u;
    }

    /// <summary>
    /// Little-endian counterpart: the first 16-bit read is the low half. Example: bytes 02 00 01 00
    /// give 2 + 1 * 65536 = 65538.
    /// </summary>
    internal static uint ReadUInt32LittleEndian(stbi__context* s)
    {
        uint low = (uint)ReadUInt16LittleEndian(s);
        return (uint)(ReadUInt16LittleEndian(s) * 65536) + low;
    }

    /// <summary>
    /// Integer luminance with weights 77, 150 and 29, which sum to 256, so &gt;&gt; 8 divides by
    /// the total. Example: white (255, 255, 255) gives 255 * 256 &gt;&gt; 8 = 255.
    /// </summary>
    internal static byte ComputeLuma(int r, int g, int b)
    {
        return (byte)(g * 150 + r * 77 + b * 29 >> 8);
    }

    /// <summary>
    /// Precomputes a 512-entry shortcut table for AC coefficients. For each 9-bit prefix, the byte
    /// table at the start of h gives a symbol index, 255 meaning none; that symbol's run/size byte
    /// is at offset 1024 and its code length at 1280. When code length plus magnitude bits fit in
    /// 9, the entry packs value * 256 + run * 16 + total bit length; otherwise it stays 0.
    /// </summary>
    internal static void BuildFastAc(short* fast_ac, stbi__huffman* h)
    {
        for (int index = 0; index < 512; index++)
        {
            byte fast = *((byte*)h + index);
            fast_ac[index] = 0;
            if (fast < 255u)
            {
                byte* entry = (byte*)h + fast;
                int runSize = *(entry + 1024);
                int run = runSize >> 4 & 15;
                int magnitudeBits = runSize & 15;
                int length = *(entry + 1280);
                if (magnitudeBits != 0 && length + magnitudeBits <= 9)
                {
                    // Takes the magnitude bits that follow the code inside the 9-bit index; values
                    // below half the range are mapped to negatives. Example: 3 magnitude bits
                    // reading 2 give 1 - 8 + 2 = -5.
                    int value = (index << length & 511) >> 9 - magnitudeBits;
                    if (value < 1 << magnitudeBits - 1)
                    {
                        value = 1 - (1 << magnitudeBits) + value;
                    }
                    // Only values from -128 to 127 are stored, so that value * 256 plus the low
                    // fields fits in a short.
                    if ((uint)(value + 128) <= 255u)
                    {
                        fast_ac[index] = (short)((value * 16 + run) * 16 + length + magnitudeBits);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refills when no bits remain, then takes the top bit: the return is int.MinValue when it is 1
    /// and 0 otherwise, so callers test for nonzero. The buffer shifts left by one and the count
    /// drops by one.
    /// </summary>
    internal static int JpegGetBit(stbi__jpeg* j)
    {
        if (*(int*)((nint)j + 18112) < 1)
        {
            JpegGrowBufferUnsafe(j);
        }
        uint codeBuffer = *(uint*)((nint)j + 18108);
        *(int*)((nint)j + 18108) = (int)codeBuffer << 1;
        *(int*)((nint)j + 18112) = *(int*)((nint)j + 18112) - 1;
        return (int)codeBuffer & int.MinValue;
    }

    /// <summary>
    /// One unsigned comparison sends both negatives and values over 255 to the slow branch; 0
    /// through 255 pass straight through. Example: -3 becomes 0, 300 becomes 255.
    /// </summary>
    internal static byte Clamp(int x)
    {
        if ((uint)x > 255u)
        {
            if (x < 0)
            {
                return 0;
            }
            if (x > 255)
            {
                return 255;
            }
        }
        return (byte)x;
    }

    /// <summary>
    /// Clears the bit buffer and its count, the words at 18120, 17988, 17916 and 17844 and the one
    /// at 18144, sets the byte at 18116 to 0xFF, and reloads the countdown at 18172 from the
    /// interval at 18168. An interval of 0 maps to int.MaxValue so the countdown effectively never
    /// ends.
    /// </summary>
    internal static void JpegReset(stbi__jpeg* j)
    {
        *(int*)((nint)j + 18112) = 0;
        *(int*)((nint)j + 18108) = 0;
        *(int*)((nint)j + 18120) = 0;
        *(int*)((nint)j + 17988) = 0;
        *(int*)((nint)j + 17916) = 0;
        *(int*)((nint)j + 17844) = 0;
        *(sbyte*)((nint)j + 18116) = unchecked((sbyte)255);
        int restartInterval = *(int*)((nint)j + 18168);
        *(int*)((nint)j + 18172) = restartInterval == 0 ? int.MaxValue : restartInterval;
        *(int*)((nint)j + 18144) = 0;
    }

    /// <summary>
    /// Multiplies each of the 64 coefficients by its table entry in place; the product is truncated
    /// to 16 bits.
    /// </summary>
    internal static void Dequantize(short* data, byte* dequant)
    {
        for (int index = 0; index < 64; index++)
        {
            data[index] = (short)(dequant[index] * data[index]);
        }
    }

    internal static byte* ResampleRow1(byte* @out, byte* in_near, byte* in_far, int w, int hs)
    {
        return in_near;
    }

    /// <summary>
    /// Vertical 2x upsampling: each output is three parts near row to one part far row, rounded by
    /// +2 before &gt;&gt; 2. Example: near 100, far 0 gives (0 + 300 + 2) &gt;&gt; 2 = 75.
    /// </summary>
    internal static byte* ResampleRowV2(byte* @out, byte* in_near, byte* in_far, int w, int hs)
    {
        for (int index = 0; index < w; index++)
        {
            @out[index] = (byte)(in_far[index] + in_near[index] * 3 + 2 >> 2);
        }
        return @out;
    }

    /// <summary>
    /// Horizontal 2x upsampling into 2 * w bytes. Inner samples blend 3:1 with the left neighbour
    /// for the even output and the right neighbour for the odd one; the first and last outputs copy
    /// the edge samples. A one-pixel row is duplicated, having no neighbours.
    /// </summary>
    internal static byte* ResampleRowH2(byte* @out, byte* in_near, byte* in_far, int w, int hs)
    {
        if (w == 1)
        {
            byte only = *in_near;
            @out[1] = only;
            @out[0] = only;
            return @out;
        }
        @out[0] = in_near[0];
        @out[1] = (byte)(in_near[1] + in_near[0] * 3 + 2 >> 2);
        int index = 1;
        for (; index < w - 1; index++)
        {
            int center = in_near[index] * 3 + 2;
            @out[index * 2] = (byte)(in_near[index - 1] + center >> 2);
            @out[index * 2 + 1] = (byte)(in_near[index + 1] + center >> 2);
        }
        @out[index * 2] = (byte)(in_near[w - 1] + in_near[w - 2] * 3 + 2 >> 2);
        @out[index * 2 + 1] = in_near[w - 1];
        return @out;
    }

    /// <summary>
    /// Combined 2x upsampling in both directions. Each column first mixes near and far 3:1, a value
    /// scaled by 4; adjacent columns are mixed 3:1 again, so the scale is 16 and + 8 &gt;&gt; 4
    /// rounds. The outermost outputs use only their own column with + 2 &gt;&gt; 2. Example: near
    /// 100, far 0 give current 300 and first output 75.
    /// </summary>
    internal static byte* ResampleRowHV2(byte* @out, byte* in_near, byte* in_far, int w, int hs)
    {
        if (w == 1)
        {
            byte only = (byte)((int)(*in_far + *in_near * 3u + 2u) >> 2);
            @out[1] = only;
            @out[0] = only;
            return @out;
        }
        int current = in_near[0] * 3 + in_far[0];
        @out[0] = (byte)(current + 2 >> 2);
        for (int index = 1; index < w; index++)
        {
            int previous = current;
            current = in_near[index] * 3 + in_far[index];
            @out[index * 2 - 1] = (byte)(current + previous * 3 + 8 >> 4);
            @out[index * 2] = (byte)(previous + current * 3 + 8 >> 4);
        }
        @out[w * 2 - 1] = (byte)(current + 2 >> 2);
        return @out;
    }

    /// <summary>
    /// Nearest-neighbour horizontal upsampling by any factor hs: each input byte repeats hs times.
    /// Example: w 2, hs 3 turns [a, b] into [a, a, a, b, b, b].
    /// </summary>
    internal static byte* ResampleRowGeneric(byte* @out, byte* in_near, byte* in_far, int w, int hs)
    {
        for (int index = 0; index < w; index++)
        {
            for (int repeat = 0; repeat < hs; repeat++)
            {
                @out[index * hs + repeat] = in_near[index];
            }
        }
        return @out;
    }

    internal static void YCbCrToRgbRow(byte* @out, byte* y, byte* pcb, byte* pcr, int count, int step)
    {
        for (int index = 0; index < count; index++)
        {
            int luma = y[index] * 1048576 + 524288;
            int cr = pcr[index] - 128;
            int cb = pcb[index] - 128;
            int red = cr * 1470208 + luma >> 20;
            // The cb product is masked to a multiple of 65536 before use, dropping its low 16
            // bits.
            int green = (cb * -360960 & -65536) - cr * 748800 + luma >> 20;
            int blue = cb * 1858048 + luma >> 20;
            // Out-of-range results are clamped with one unsigned test each, as in Clamp.
            if ((uint)red > 255u)
            {
                red = red >= 0 ? 255 : 0;
            }
            if ((uint)green > 255u)
            {
                green = green >= 0 ? 255 : 0;
            }
            if ((uint)blue > 255u)
            {
                blue = blue >= 0 ? 255 : 0;
            }
            @out[0] = (byte)red;
            @out[1] = (byte)green;
            @out[2] = (byte)blue;
            @out[3] = 255;
            @out += step;
        }
    }

    /// <summary>
    /// Installs the three kernel pointers at offsets 18176, 18180 and 18184, then swaps in the SIMD
    /// versions when bit 26 of the CPU feature word is set. It must run before decoding reads those
    /// slots.
    /// </summary>
    internal static void JpegSetup(stbi__jpeg* j)
    {
        *(int*)((nint)j + 18176) = IdctBlockKernel;
        *(int*)((nint)j + 18180) = YCbCrToRgbKernel;
        *(int*)((nint)j + 18184) = ResampleRowHV2Kernel;
        if ((GetCpuIdFeatures() & 67108864) != 0)
        {
            *(int*)((nint)j + 18176) = IdctSimdKernel;
            *(int*)((nint)j + 18180) = YCbCrToRgbSimdKernel;
            *(int*)((nint)j + 18184) = ResampleRowHV2SimdKernel;
        }
    }

    /// <summary>
    /// Reverses the low 16 bits by swapping adjacent bits, then pairs, then nibbles, then bytes.
    /// Example: 1 becomes 0x8000.
    /// </summary>
    internal static int BitReverse16(int n)
    {
        n = n >> 1 & 21845 | (n & 21845) << 1;
        n = n >> 2 & 13107 | (n & 13107) << 2;
        n = n >> 4 & 3855 | (n & 3855) << 4;
        return n >> 8 & 255 | (n & 255) << 8;
    }

    /// <summary>
    /// Reverses v within a field of bits width: a full 16-bit reverse, then a right shift by 16 -
    /// bits. Example: v 1 with bits 3 becomes 0x8000 &gt;&gt; 13 = 4, binary 100.
    /// </summary>
    internal static int BitReverse(int v, int bits)
    {
        int reversed = v >> 1 & 21845 | (v & 21845) << 1;
        reversed = reversed >> 2 & 13107 | (reversed & 13107) << 2;
        reversed = reversed >> 4 & 3855 | (reversed & 3855) << 4;
        return (reversed >> 8 & 255 | (reversed & 255) << 8) >> 16 - bits;
    }

    /// <summary>
    /// Takes n bits from the low end of the bit buffer, refilling first when fewer than n remain.
    /// Example: buffer 0b1011 with n 2 returns 0b11 and leaves 0b10.
    /// </summary>
    internal static uint ZlibReceive(stbi__zbuf* z, int n)
    {
        if (*(int*)((nint)z + 8) < n)
        {
            ZlibFillBits(z);
        }
        uint codeBuffer = *(uint*)((nint)z + 12);
        int value = (1 << n) - 1 & (int)codeBuffer;
        *(int*)((nint)z + 12) = (int)(codeBuffer >> n);
        *(int*)((nint)z + 8) = *(int*)((nint)z + 8) - n;
        return (uint)value;
    }

    /// <summary>
    /// Slow path for codes longer than the 9-bit fast table. The bit-reversed buffer is compared
    /// with the per-length limits at offset 1096, starting at length 10, until a limit exceeds it;
    /// reaching 16 means no valid code and returns -1. The symbol index is the code's top bits
    /// minus the first code of that length (1024) plus its first symbol slot (1124), read from
    /// 1444.
    /// </summary>
    internal static int ZlibHuffmanDecodeSlow(stbi__zbuf* buffer, stbi__zhuffman* z)
    {
        int codeBuffer = *(int*)((nint)buffer + 12);
        int reversed = BitReverse16(codeBuffer);
        int size = 10;
        int* maxCode = (int*)((nint)z + 1096);
        if (reversed >= *maxCode)
        {
            do
            {
                size++;
                maxCode++;
            } while (reversed >= *maxCode);
            if (size == 16)
            {
                return -1;
            }
        }
        int index = (reversed >> 16 - size) - *(ushort*)(size * 2 + (nint)z + 1024) + *(ushort*)(size * 2 + (nint)z + 1124);
        *(int*)((nint)buffer + 12) = (int)((uint)codeBuffer >> size);
        *(int*)((nint)buffer + 8) = *(int*)((nint)buffer + 8) - size;
        return *(ushort*)(index * 2 + (nint)z + 1444);
    }

    /// <summary>
    /// Ensures at least 16 bits, then looks up the low 9 bits in the fast table. A nonzero entry
    /// packs the code length above bit 9 and the symbol below it; 0 sends the code to the slow
    /// path. Example: an entry of 7 * 512 + 65 consumes 7 bits and returns 65.
    /// </summary>
    internal static int ZlibHuffmanDecode(stbi__zbuf* buffer, stbi__zhuffman* z)
    {
        if (*(int*)((nint)buffer + 8) < 16)
        {
            ZlibFillBits(buffer);
        }
        int codeBuffer = *(int*)((nint)buffer + 12);
        int fast = *(ushort*)((codeBuffer & 511) * 2 + (nint)z);
        if (fast != 0)
        {
            int size = fast >> 9;
            *(int*)((nint)buffer + 12) = (int)((uint)codeBuffer >> size);
            *(int*)((nint)buffer + 8) = *(int*)((nint)buffer + 8) - size;
            return fast & 511;
        }
        return ZlibHuffmanDecodeSlow(buffer, z);
    }

    /// <summary>
    /// Sets output start and cursor to obuf, the limit to obuf + olen and the word at 28 to exp,
    /// then parses; the buffer's input fields must already be set by the caller.
    /// </summary>
    internal static int ZlibDecode(stbi__zbuf* buffer, sbyte* obuf, int olen, int exp, int parse_header)
    {
        *(sbyte**)((nint)buffer + 20) = obuf;
        *(sbyte**)((nint)buffer + 16) = obuf;
        *(sbyte**)((nint)buffer + 24) = obuf + olen;
        *(int*)((nint)buffer + 28) = exp;
        return ZlibParse(buffer, parse_header);
    }

    /// <summary>
    /// Decodes with an initial output size guess of 16384 bytes.
    /// </summary>
    internal static sbyte* stbi_zlib_decode_malloc(sbyte* buffer, int len, int* outlen)
    {
        return stbi_zlib_decode_malloc_guesssize(buffer, len, 16384, outlen);
    }

    /// <summary>
    /// Returns whichever of a, b and c is closest to the estimate a + b - c; ties prefer a, then b.
    /// Example: a 10, b 20, c 15 give estimate 15 and distances 5, 5 and 0, so c is returned.
    /// </summary>
    internal static int Paeth(int a, int b, int c)
    {
        int estimate = a - c + b;
        int distanceA = System.Math.Abs(estimate - a);
        int distanceB = System.Math.Abs(estimate - b);
        int distanceC = System.Math.Abs(estimate - c);
        if (distanceA <= distanceB && distanceA <= distanceC)
        {
            return a;
        }
        return distanceB > distanceC ? c : b;
    }

    /// <summary>
    /// Applies a transparent-colour key to the pixels at offset 12; the count is the product of the
    /// context words at 0 and 4. With two channels, alpha becomes 0 where the first byte equals
    /// tc[0] and 255 elsewhere. With four channels only matching pixels get alpha 0, and others
    /// keep theirs. Always returns 1.
    /// </summary>
    internal static int PngComputeTransparency(stbi__png* z, byte* tc, int out_n)
    {
        stbi__context* context = *(stbi__context**)z;
        uint pixelCount = (uint)(*(int*)((nint)context + 4) * *(int*)context);
        byte* pixel = *(byte**)((nint)z + 12);
        if (out_n == 2)
        {
            for (uint index = 0; index < pixelCount; index++)
            {
                pixel[1] = (byte)(pixel[0] != tc[0] ? 255 : 0);
                pixel += 2;
            }
        }
        else
        {
            for (uint index = 0; index < pixelCount; index++)
            {
                if (pixel[0] == tc[0] && pixel[1] == tc[1] && pixel[2] == tc[2])
                {
                    pixel[3] = 0;
                }
                pixel += 4;
            }
        }
        return 1;
    }

    internal static void stbi_set_unpremultiply_on_load(int flag_true_if_should_unpremultiply)
    {
        stbi__unpremultiply_on_load = flag_true_if_should_unpremultiply;
    }

    internal static void stbi_convert_iphone_png_to_rgb(int flag_true_if_should_convert)
    {
        stbi__de_iphone_flag = flag_true_if_should_convert;
    }

    /// <summary>
    /// Swaps the first and third byte of each pixel in place. Three-channel images (context word at
    /// 12 equal to 3) only swap; four-channel images also divide each colour by alpha when
    /// unpremultiply is on. Example: alpha 128 and third byte 64 give 64 * 255 / 128 = 127 in the
    /// first byte.
    /// </summary>
    internal static void PngDeIphone(stbi__png* z)
    {
        stbi__context* context = *(stbi__context**)z;
        uint pixelCount = (uint)(*(int*)((nint)context + 4) * *(int*)context);
        byte* pixel = *(byte**)((nint)z + 12);
        if (*(int*)((nint)context + 12) == 3)
        {
            for (uint index = 0; index < pixelCount; index++)
            {
                byte swap = pixel[0];
                pixel[0] = pixel[2];
                pixel[2] = swap;
                pixel += 3;
            }
        }
        else if (stbi__unpremultiply_on_load != 0)
        {
            for (uint index = 0; index < pixelCount; index++)
            {
                byte alpha = pixel[3];
                byte first = pixel[0];
                // Zero alpha would divide by zero, so those pixels are only swapped.
                if (alpha != 0)
                {
                    pixel[0] = (byte)(pixel[2] * 255 / alpha);
                    pixel[1] = (byte)(pixel[1] * 255 / alpha);
                    pixel[2] = (byte)(first * 255 / alpha);
                }
                else
                {
                    pixel[0] = pixel[2];
                    pixel[2] = first;
                }
                pixel += 4;
            }
        }
        else
        {
            for (uint index = 0; index < pixelCount; index++)
            {
                byte swap = pixel[0];
                pixel[0] = pixel[2];
                pixel[2] = swap;
                pixel += 4;
            }
        }
    }

    /// <summary>
    /// The format probes share one shape: run the check, then restore cursor and end from the
    /// copies at 176 and 180, so the next probe reads from the start whatever the result.
    /// </summary>
    internal static int PngTest(stbi__context* s)
    {
        int result = PngCheckHeader(s);
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return result;
    }

    internal static int BmpTest(stbi__context* s)
    {
        int result = BmpTestRaw(s);
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Index of the highest set bit by halving the search range; 0 returns -1. Example: 80 is at
    /// least 16, giving 4 and z 5; 5 is at least 4, giving 6 and z 1; the result is 6.
    /// </summary>
    internal static int HighBit(uint z)
    {
        int bit = 0;
        if (z == 0u)
        {
            return -1;
        }
        if (z >= 65536u)
        {
            bit = 16;
            z = z >> 16;
        }
        if (z >= 256u)
        {
            bit = bit + 8;
            z = z >> 8;
        }
        if (z >= 16u)
        {
            bit = bit + 4;
            z = z >> 4;
        }
        if (z >= 4u)
        {
            bit = bit + 2;
            z = z >> 2;
        }
        if (z >= 2u)
        {
            bit = bit + 1;
        }
        return bit;
    }

    /// <summary>
    /// Population count by adding bit counts in ever wider fields, two bits, four, eight, then
    /// halves, keeping the low 8 bits. Example: 0xFF gives 8.
    /// </summary>
    internal static int BitCount(uint value)
    {
        value = (value >> 1 & 1431655765u) + (value & 1431655765u);
        value = (value >> 2 & 858993459u) + (value & 858993459u);
        value = (value >> 4) + value & 252645135u;
        value = (value >> 8) + value;
        return (int)(value >> 16) + (int)value & 255;
    }

    /// <summary>
    /// Shifts v (left for a negative shift), then adds copies shifted down by bits until eight bits
    /// are covered, spreading a narrow value over the byte range. Example: 248 with shift 0 and
    /// bits 5 adds 248 &gt;&gt; 5 = 7, giving 255.
    /// </summary>
    internal static int ShiftSigned(int v, int shift, int bits)
    {
        if (shift < 0)
        {
            v = v << -shift;
        }
        else
        {
            v = v >> shift;
        }
        int result = v;
        int offset = bits;
        if (bits < 8)
        {
            do
            {
                result = (v >> offset) + result;
                offset = bits + offset;
            } while (offset < 8);
        }
        return result;
    }

    /// <summary>
    /// Compares the first four bytes, read big-endian, with a fixed 32-bit signature and rewinds
    /// either way.
    /// </summary>
    internal static int PsdTest(stbi__context* s)
    {
        uint high = (uint)ReadUInt16BigEndian(s);
        bool isPsd = ReadUInt16BigEndian(s) + (int)(high * 65536u) == 943870035;
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return isPsd ? 1 : 0;
    }

    /// <summary>
    /// Channel mask: bits 128, 64, 32 and 16 select bytes 0 to 3 independently. Example: 0xA0 (128
    /// + 32) copies bytes 0 and 2 only.
    /// </summary>
    internal static void PicCopyValue(int channel, byte* dest, byte* src)
    {
        if ((channel & 128) != 0)
        {
            *dest = *src;
        }
        if ((channel & 64) != 0)
        {
            dest[1] = src[1];
        }
        if ((channel & 32) != 0)
        {
            dest[2] = src[2];
        }
        if ((channel & 16) != 0)
        {
            dest[3] = src[3];
        }
    }

    internal static int PicTest(stbi__context* s)
    {
        int result = PicTestCore(s);
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return result;
    }

    internal static int GifTest(stbi__context* s)
    {
        int result = GifTestRaw(s);
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Writes one LZW code's pixels: the prefix chain at 2088, one 4-byte entry per code, is
    /// emitted first by recursion, so bytes come out in order. Pixels past the last row are
    /// dropped. A palette entry is copied with first and third bytes swapped, and only if its alpha
    /// is at least 128; otherwise the pixel keeps its prior bytes. x advances 4 bytes per pixel.
    /// </summary>
    internal static void GifOutCode(stbi__gif* g, ushort code)
    {
        short prefix = *(short*)(code * 4 + (nint)g + 2088);
        if (prefix >= 0)
        {
            GifOutCode(g, (ushort)prefix);
        }
        int currentY = *(int*)((nint)g + 18508);
        if (currentY >= *(int*)((nint)g + 18500))
        {
            return;
        }
        byte* pixel = *(byte**)((nint)g + 8) + currentY + *(int*)((nint)g + 18504);
        byte* color = *(byte**)((nint)g + 18472) + *(byte*)(code * 4 + (nint)g + 2091) * 4;
        if (color[3] >= 128u)
        {
            pixel[0] = color[2];
            pixel[1] = color[1];
            pixel[2] = color[0];
            pixel[3] = color[3];
        }
        *(int*)((nint)g + 18504) = *(int*)((nint)g + 18504) + 4;
        // At the end of a line x returns to the start column and y advances by the step. While y
        // is past the bottom and passes remain, a new pass starts with step (1 << pass) * line
        // size and y half a step below the start row. Example: pass 3 with line size 400 gives
        // step 3200 and y start + 1600.
        if (*(int*)((nint)g + 18504) >= *(int*)((nint)g + 18496))
        {
            *(int*)((nint)g + 18504) = *(int*)((nint)g + 18488);
            *(int*)((nint)g + 18508) = *(int*)((nint)g + 18508) + *(int*)((nint)g + 18480);
            int maxY = *(int*)((nint)g + 18500);
            while (*(int*)((nint)g + 18508) >= maxY)
            {
                int parse = *(int*)((nint)g + 18476);
                if (parse <= 0)
                {
                    break;
                }
                int step = (1 << parse) * *(int*)((nint)g + 18512);
                *(int*)((nint)g + 18480) = step;
                *(int*)((nint)g + 18508) = (step >> 1) + *(int*)((nint)g + 18492);
                *(int*)((nint)g + 18476) = parse - 1;
            }
        }
    }

    /// <summary>
    /// Fills a rectangle with the background palette colour, index at offset 20 into the table at
    /// 40, bytes swapped like GifOutCode and alpha 0. The bounds are byte offsets: x steps 4 bytes
    /// per pixel and y steps the width word at offset 0 times 4.
    /// </summary>
    internal static void GifFillBackground(stbi__gif* g, int x0, int y0, int x1, int y1)
    {
        byte* color = (byte*)(*(int*)((nint)g + 20) * 4 + (nint)g + 40);
        for (int y = y0; y < y1; y = *(int*)g * 4 + y)
        {
            for (int x = x0; x < x1; x += 4)
            {
                byte* pixel = *(byte**)((nint)g + 8) + x + y;
                pixel[0] = color[2];
                pixel[1] = color[1];
                pixel[2] = color[0];
                pixel[3] = 0;
            }
        }
    }

    internal static int HdrTest(stbi__context* s)
    {
        int result = HdrTestCore(s);
        *(byte**)((nint)s + 168) = *(byte**)((nint)s + 176);
        *(byte**)((nint)s + 172) = *(byte**)((nint)s + 180);
        return result;
    }

    /// <summary>
    /// Expands one four-byte shared-exponent pixel. A nonzero fourth byte e scales each mantissa
    /// byte by 2^(e - 136). Example: e 129 and mantissa 128 give 128 * 2^-7 = 1.0. For two or fewer
    /// requested components the three mantissas are averaged. A zero exponent yields black, with 1
    /// in any alpha slot.
    /// </summary>
    internal static void HdrConvert(float* output, byte* input, int req_comp)
    {
        byte exponent = input[3];
        if (exponent != 0)
        {
            float scale = (float)ldexp(1d, exponent - 136);
            if (req_comp <= 2)
            {
                output[0] = (float)((double)(float)(input[2] + input[1] + input[0]) * (double)scale / 3d);
            }
            else
            {
                output[0] = (float)((double)(uint)input[0] * (double)scale);
                output[1] = (float)((double)(uint)input[1] * (double)scale);
                output[2] = (float)((double)(uint)input[2] * (double)scale);
            }
            if (req_comp == 2)
            {
                // The input has no alpha, so the alpha slot is always 1.
                output[1] = 1f;
            }
            else if (req_comp == 4)
            {
                output[3] = 1f;
            }
        }
        else
        {
            switch (req_comp)
            {
                case 4:
                    output[3] = 1f;
                    output[2] = 0f;
                    output[1] = 0f;
                    output[0] = 0f;
                    break;
                case 3:
                    output[2] = 0f;
                    output[1] = 0f;
                    output[0] = 0f;
                    break;
                case 2:
                    output[1] = 1f;
                    output[0] = 0f;
                    break;
                case 1:
                    output[0] = 0f;
                    break;
            }
        }
    }

    /// <summary>
    /// Reads only the header: signature, a 16-bit field that must be 1, six skipped bytes, a
    /// channel count of at most 16, 32-bit height then width, and two 16-bit fields that must be 8
    /// and 3. Any failed check rewinds and returns 0; success sets *comp to 4. *y and *x are
    /// written before the last two checks, so they may be set even when 0 is returned.
    /// </summary>
    internal static int PsdInfo(stbi__context* s, int* x, int* y, int* comp)
    {
        uint signatureHigh = (uint)ReadUInt16BigEndian(s);
        if (ReadUInt16BigEndian(s) + (int)(signatureHigh * 65536u) != 943870035)
        {
            Rewind(s);
            return 0;
        }
        if (ReadUInt16BigEndian(s) != 1)
        {
            Rewind(s);
            return 0;
        }
        Skip(s, 6);
        if ((uint)ReadUInt16BigEndian(s) > 16u)
        {
            Rewind(s);
            return 0;
        }
        uint heightHigh = (uint)ReadUInt16BigEndian(s);
        *y = ReadUInt16BigEndian(s) + (int)heightHigh * 65536;
        uint widthHigh = (uint)ReadUInt16BigEndian(s);
        *x = ReadUInt16BigEndian(s) + (int)widthHigh * 65536;
        if (ReadUInt16BigEndian(s) != 8)
        {
            Rewind(s);
            return 0;
        }
        if (ReadUInt16BigEndian(s) != 3)
        {
            Rewind(s);
            return 0;
        }
        *comp = 4;
        return 1;
    }

    /// <summary>
    /// Whitespace test: space, tab, line feed, vertical tab, form feed and carriage return.
    /// </summary>
    internal static int PnmIsSpace(sbyte c)
    {
        switch (c)
        {
            case 32:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
                return 1;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Adding 208 in a byte subtracts 48 modulo 256, mapping '0' to '9' onto 0 to 9 and any other
    /// character above 9. Example: '5' (53) gives 5 and is a digit; '/' (47) wraps to 255 and is
    /// not.
    /// </summary>
    internal static int PnmIsDigit(sbyte c)
    {
        return (byte)(c + 208) > 9u ? 0 : 1;
    }

    /// <summary>
    /// Frees the pixel buffer in the first field, then the optional buffer at offset 20, then the
    /// structure itself, which must be last because the fields live inside it. imgData must not be
    /// null, since its first field is read unconditionally.
    /// </summary>
    internal static void ImageDataRGBAFree(ImageDataRGBA* imgData)
    {
        free(*(void**)imgData);
        void* extra = *(void**)((nint)imgData + 20);
        if (extra != null)
        {
            free(extra);
        }
        free(imgData);
    }

    /// <summary>
    /// Thrown when cleanup after a failed load itself fails, carrying both the load error and the
    /// cleanup error.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer's list; InitializeUninitializer registers
    /// DomainUnload this way.
    /// </summary>
    internal static void RegisterModuleUninitializer(System.EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Copies a native GUID field by field: a 4-byte part at 0, two 2-byte parts at 4 and 6, and
    /// eight single bytes at 8 to 15.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static System.Guid FromGuid(_GUID* guid)
    {
        System.Guid result = new System.Guid(*(uint*)guid, *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
        return result;
    }

    /// <summary>
    /// True only when the stored native entry reason is greater than 1.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        return __scrt_native_dllmain_reason > 1u;
    }

    /// <summary>
    /// Returns 0; the KeepAlive call is on a boxed constant, so no live object is affected.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static int NoOpCallback(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// Initialization is needed if per-process work exists but is not done, or native work exists,
    /// is not done, and native startup is still uninitialized.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        return HasPerProcess() && !InitializedPerProcess || HasNative() && !InitializedNative && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsUninitialization()
    {
        return DefaultDomainEntered;
    }

    internal static void ResetCurrentDomainInitialized()
    {
        CurrentDomainInitialized = 0;
    }

    internal static void ResetCurrentDomainUninitialized()
    {
        CurrentDomainUninitialized = 0;
    }

    internal static void ResetDomainEntered()
    {
        DomainEntered = false;
    }

    internal static void ResetPerAppDomainProgress()
    {
        PerAppDomainProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetPerProcessProgress()
    {
        PerProcessProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetVtablesProgress()
    {
        VtablesProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    internal static void ResetNativeProgress()
    {
        NativeProgress = CrtImplementationDetails.Progress.NotStarted;
    }

    /// <summary>
    /// Records this phase's failure message in the GC root first, so an exception from the core
    /// step reports where loading stopped.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* support)
    {
        GcRootSet((GcRoot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomainCore();
    }

    /// <summary>
    /// Same pattern: set the phase message, then register DomainUnload to run on unload.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* support)
    {
        GcRootSet((GcRoot*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(DomainUnload));
    }

    [System.Security.SecurityCritical]
    internal static void Cleanup()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callbacks and clears the per-process flag. _cexit runs only when native state
    /// was started from the class constructor, after which native startup returns to uninitialized.
    /// Always returns 0.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static int UninitializeDefaultDomain(void* cookie)
    {
        _exit_callback();
        InitializedPerProcess = false;
        if (InitializedNativeFromCCTOR)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            InitializedNativeFromCCTOR = false;
        }
        InitializedNative = false;
        return 0;
    }

    /// <summary>
    /// Runs at most once per domain: CurrentDomainInitialized must be set, and the exchange on
    /// CurrentDomainUninitialized lets only the first caller through. The domain count drops before
    /// Cleanup, and the domain that brings it to zero also uninitializes the default domain.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void DomainUnload(object source, System.EventArgs arguments)
    {
        if (CurrentDomainInitialized != 0 && System.Threading.Interlocked.Exchange(ref CurrentDomainUninitialized, 1) == 0)
        {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref DomainCount) == 0;
            Cleanup();
            if (lastDomain)
            {
                UninitializeInDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the domain count taken in LanguageSupportInitialize after a failed load. An exception
    /// raised while cleaning up is wrapped together with the original failure into a nested load
    /// exception, so the first error is kept.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void LanguageSupportCleanup(CrtImplementationDetails.LanguageSupport* support, System.Exception innerException)
    {
        try
        {
            bool lastDomain = System.Threading.Interlocked.Decrement(ref DomainCount) == 0;
            Cleanup();
            if (lastDomain)
            {
                UninitializeInDefaultDomain();
            }
        }
        catch (System.Exception nestedException)
        {
            ThrowNestedModuleLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the GC handle that later phases store their failure messages in;
    /// LanguageSupportDestroy frees it.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* support)
    {
        GcRootAlloc((GcRoot*)support);
        return support;
    }

    [System.Security.SecurityCritical]
    internal static void LanguageSupportDestroy(CrtImplementationDetails.LanguageSupport* support)
    {
        GcRootFree((GcRoot*)support);
    }

    /// <summary>
    /// Load sequence: set a generic message, count this domain, then run the core step. The count
    /// is taken in the finally of an empty try inside a constrained region, so the increment and
    /// domainCounted are not separated by an asynchronous abort. On any exception the count is
    /// undone only if taken, then a load exception carries the last message stored in the root.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void LanguageSupportInitialize(CrtImplementationDetails.LanguageSupport* support)
    {
        bool domainCounted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            GcRootSet((GcRoot*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref DomainCount);
                domainCounted = true;
            }
            LanguageSupportInitializeCore(support);
        }
        catch (System.Exception exception)
        {
            if (domainCounted)
            {
                LanguageSupportCleanup(support, exception);
            }
            ThrowModuleLoadException(GcRootGetString((GcRoot*)support), exception);
        }
        catch
        {
            if (domainCounted)
            {
                LanguageSupportCleanup(support, null);
            }
            ThrowModuleLoadException(GcRootGetString((GcRoot*)support), null);
        }
    }

    /// <summary>
    /// The root's first word is a GCHandle in pointer form; its target is read back as the current
    /// message string.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static string GcRootGetString(GcRoot* root)
    {
        System.IntPtr pointer = new System.IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)pointer;
        return (string)handle.Target;
    }

    /// <summary>
    /// Replaces the handle's target with t and returns the same root for chaining.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static GcRoot* GcRootSet(GcRoot* root, string t)
    {
        System.IntPtr pointer = new System.IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)pointer;
        handle.Target = t;
        return root;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so the root no longer refers to any handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void GcRootFree(GcRoot* root)
    {
        System.IntPtr pointer = new System.IntPtr(*(void**)root);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Allocates a normal handle with a null target and stores its pointer form in the root's first
    /// word; GcRootSet fills the target later.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static GcRoot* GcRootAlloc(GcRoot* root)
    {
        System.IntPtr handle = (System.IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    /// <summary>
    /// Exception filter: if the record's first word equals a fixed code, it publishes the record
    /// and the context, the second pointer of the exception pointers at offset 4, as the current
    /// exception and calls terminate. Any other code returns 0, letting the search continue.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, UnmanagedCode = true)]
    internal static int TerminateOnCxxException(_EXCEPTION_POINTERS* pExPtrs)
    {
        EHExceptionRecord* record = *(EHExceptionRecord**)pExPtrs;
        if (*(int*)record != -529697949)
        {
            return 0;
        }
        *__current_exception() = record;
        *__current_exception_context() = *(void**)((nint)pExPtrs + 4);
        terminate();
        return 0;
    }

    /// <summary>
    /// Signed-count overload: converts count to uint and forwards to the other __ehvec_dtor
    /// overload.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void __ehvec_dtor(void* ptr, uint size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (uint)count, destructor);
    }

    /// <summary>
    /// Returns the stored GCHandle boxed as a ValueType, or null when no lock object has been
    /// stored.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ValueType GetLockObjectHandle()
    {
        if (LockHandle != null)
        {
            System.IntPtr pointer = new System.IntPtr(LockHandle);
            return GCHandle.FromIntPtr(pointer);
        }
        return null;
    }

    /// <summary>
    /// Clears the handle pointer before storing the new object, so StoreLockObject starts from an
    /// empty slot.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void SetLockObject(object value)
    {
        LockHandle = null;
        StoreLockObject(value);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized()
    {
        return GetLockObject() != null;
    }

    /// <summary>
    /// Creates the lock object on first use and restarts the count at 0 before incrementing, so the
    /// first reference leaves LockCount at 1.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void LockAddRef()
    {
        if (!IsLockInitialized())
        {
            SetLockObject(new object());
            LockCount = 0;
        }
        LockCount = LockCount + 1;
    }

    /// <summary>
    /// Drops one reference; the last one destroys the lock object. Calls must pair with LockAddRef,
    /// or the count passes zero without destruction.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void LockRelease()
    {
        LockCount = LockCount - 1;
        if (LockCount == 0)
        {
            LockDestruct();
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static void LockEnter()
    {
        System.Threading.Monitor.Enter(GetLockObject());
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void LockExit()
    {
        System.Threading.Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Enters the monitor only if the lock object exists; the result tells the caller whether a
    /// matching TryLockExit is owed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockEnter()
    {
        bool entered = false;
        if (IsLockInitialized())
        {
            LockEnter();
            entered = true;
        }
        return entered;
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockExit()
    {
        bool exited = false;
        if (IsLockInitialized())
        {
            LockExit();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Takes a reference, creating the lock on first use, and reports whether a lock object now
    /// exists.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LockInitialize()
    {
        LockAddRef();
        return IsLockInitialized();
    }

    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static void LockUninitialize()
    {
        LockRelease();
    }

    /// <summary>
    /// Appends func to an exit list whose begin and end pointers are stored encoded, growing the
    /// array of 4-byte slots when full. Returns 0 on success and -1 for a null func, an
    /// uninitialized lock or a failed allocation. All pointer work happens under the module lock.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
    {
        delegate*<void> registered = null;
        if (func == null)
        {
            return -1;
        }
        if (TryLockEnter())
        {
            try
            {
                try
                {
                    delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    int usedBytes = (int)((nint)end - (nint)begin);
                    // Fullness test: entries in use are usedBytes >> 2, and the list grows once
                    // that reaches the capacity. Example: capacity 32 with 128 bytes used gives 31
                    // < 32, so it grows.
                    if (*__pexit_list_size - 1u < (uint)usedBytes >> 2)
                    {
                        try
                        {
                            // Grows by the smaller of the current size and 512 entries. Example:
                            // capacity 32 is 128 bytes, so the block becomes 256 bytes and the
                            // capacity 64. The capacity changes only after the reallocation
                            // succeeds.
                            uint listBytes = *__pexit_list_size * 4u;
                            uint growBytes = listBytes < 2048u ? listBytes : 2048u;
                            System.IntPtr grown = Marshal.ReAllocHGlobal(new System.IntPtr(begin), new System.IntPtr((int)(listBytes + growBytes)));
                            end = (delegate*<void>*)((nint)grown.ToPointer() + usedBytes);
                            begin = (delegate*<void>*)grown.ToPointer();
                            uint listSize = *__pexit_list_size;
                            uint growEntries = 512u < listSize ? 512u : listSize;
                            *__pexit_list_size = listSize + growEntries;
                        }
                        catch (System.OutOfMemoryException)
                        {
                            // If the large growth runs out of memory, retry with room for two more
                            // entries; end is rebased by the distance between old and new blocks.
                            // A second failure reaches the outer catch, leaving registered null
                            // and the result -1.
                            System.IntPtr grown = Marshal.ReAllocHGlobal(new System.IntPtr(begin), new System.IntPtr((int)(*__pexit_list_size * 4u + 8u)));
                            end = (delegate*<void>*)((nint)grown.ToPointer() - (nint)begin + (nint)end);
                            begin = (delegate*<void>*)grown.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 2u;
                        }
                    }
                    *end = func;
                    // Advance one 4-byte slot and re-encode both pointers, since begin may have
                    // moved.
                    end = (delegate*<void>*)((nint)end + 4);
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer(end);
                }
                catch (System.OutOfMemoryException)
                {
                }
            }
            finally
            {
                // The lock is released on every path, including failed allocation.
                TryLockExit();
            }
            if (registered != null)
            {
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sets up the exit list in a 128-byte block, 32 four-byte slots, with begin and end equal for
    /// an empty list. Returns 1 only when the lock initialized, otherwise 0.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_m()
    {
        int result = 0;
        if (LockInitialize())
        {
            System.IntPtr block = Marshal.AllocHGlobal(128);
            __onexitbegin_m = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Per-domain counterpart of _initatexit_m; it returns 1 whether or not the lock initialized,
    /// and sets up the list only when it did.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static int _initatexit_app_domain()
    {
        if (LockInitialize())
        {
            System.IntPtr block = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Handle of the module that contains this code, taken from a type defined in it.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static System.ModuleHandle ThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the given value as a metadata method token, resolves it in this module, and returns
    /// the method's native entry point as a callable pointer.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
    {
        System.ModuleHandle module = ThisModuleHandle();
        System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)(void*)methodToken);
        System.IntPtr address = method.GetFunctionPointer();
        return (delegate*<void*>)address.ToPointer();
    }
}
