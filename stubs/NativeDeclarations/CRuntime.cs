// Stand-in: declarations of outside code for module1.cs - the C runtime's and the C++ standard library's
// types it points to. module1.cs reaches every field by byte offset, so the structs have none.

internal struct _iobuf { }

internal struct _stat64i32 { }

internal struct stat { }

internal struct __std_exception_data { }

internal struct _s__ThrowInfo { }

internal struct EHExceptionRecord { }

namespace std
{
    internal struct exception_ptr { }

    internal struct ios_base { }

    internal struct _Container_base0 { }

    internal struct _Container_base12 { }

    internal struct _Iterator_base12 { }

    internal struct _Fake_allocator { }

    internal struct _Fake_proxy_ptr_impl { }

    internal struct _One_then_variadic_args_t { }

    internal struct basic_string { }

    internal struct HeldObject { }

    internal struct ByteAllocator { }

    internal struct ostream
    {
        internal struct sentry { }
    }

    internal struct ios { }

    internal struct streambuf { }

    internal struct StringPair { }

    internal struct _String_val
    {
        internal struct _Bxty { }
    }

    internal struct CharAllocator { }

    internal struct ByteVectorPair { }

    internal struct HeldObjectPtr { }

    internal struct ByteVectorVal { }
}

/// <summary>The C runtime startup's native initialization state.</summary>
internal enum __scrt_native_startup_state
{
    uninitialized
}
