// Types named by the C++ runtime helpers that Module1 keeps from its C++/CLI build. Nothing calls those
// helpers; the types only let them compile, with members only where the helpers read them.

namespace std
{
    internal struct locale
    {
        internal struct id { }
    }

    internal struct ios_base
    {
        internal struct failure { }
    }

    internal struct exception { }
    internal struct runtime_error { }
    internal struct _System_error { }
    internal struct system_error { }
    internal struct exception_ptr { }
    internal struct error_category { }
    internal struct _Iterator_base12 { }
    internal struct _Container_base12 { }

    internal unsafe struct error_code
    {
        internal int _Myval;
        internal error_category* _Mycat;
    }

    internal unsafe struct error_condition
    {
        internal int _Myval;
        internal error_category* _Mycat;
    }
}

namespace msclr.interop.details
{
    internal struct char_buffer { }
}

internal struct _iobuf { }
internal struct _s__ThrowInfo { }
internal struct _EXCEPTION_POINTERS { }
internal struct StdBase { }
internal struct StdAllocator { }
internal struct StdCharAllocator { }
internal struct StdPair { }

internal struct StdStringValue
{
    internal uint _Mysize;
    internal uint _Myres;
}

internal struct StdStringStorage
{
    internal uint _Mysize;
    internal uint _Myres;
}
