// The library's own native types that module1.cs points to. Layout-free: module1.cs reaches their fields
// by byte offset.

internal struct ImageDataRGBA { }

namespace MireLix
{
    internal struct C_AIOD_CPU { }

    internal struct IAIODewarperIfc { }

    internal struct AIODewarperImage { }
}

namespace ixdalin.security.dewarping
{
    internal struct IConfiguration { }

    internal struct IDewarper { }

    internal struct IDewarperWithPtz { }

    internal struct Image { }

    internal struct PanTiltZoom { }

    internal struct Point { }

    internal struct Rectangle { }

    internal struct PtzConverter { }

    internal enum ReturnCode
    {
    }

    internal struct CameraMounting
    {
        internal enum Type
        {
        }
    }

    internal struct FactoryReturnCode
    {
        internal enum Type
        {
        }
    }
}
