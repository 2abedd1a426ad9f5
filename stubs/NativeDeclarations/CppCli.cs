// Stand-in: declarations of outside code for module1.cs - the C++/CLI runtime's (msvcmrt) types it uses:
// its implementation-details namespace (CrtImplementationDetails), the placement-new tags, and
// gcroot<String^> (GcRoot).

/// <summary>gcroot&lt;System::String^&gt;: its first word is a GCHandle.</summary>
internal struct GcRoot { }

namespace ad
{
    internal struct __clr_placement_new_t { }
}

namespace af
{
    internal struct __clr_placement_new_t { }
}

namespace ah
{
    internal struct __clr_placement_new_t { }
}

namespace i
{
    internal struct __clr_placement_new_t { }
}

namespace k
{
    internal struct __clr_placement_new_t { }
}

namespace l
{
    internal struct __clr_placement_new_t { }
}

namespace CrtImplementationDetails
{
    internal enum Progress
    {
        NotStarted
    }

    internal struct LanguageSupport { }

    /// <summary>Names this module: its type's Module is the module that holds Module1.</summary>
    internal class ThisModule { }

    internal class ModuleLoadException : System.Exception
    {
        internal ModuleLoadException(string message) : base(message)
        {
        }

        internal ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A failure while cleaning up after a failed load; keeps the cleanup's exception beside the first.
    /// </summary>
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        internal ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        internal System.Exception NestedException { get; }
    }

    internal class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>Runs handler when the domain unloads or the process exits.</summary>
        internal void AddHandler(System.EventHandler handler)
        {
            System.AppDomain.CurrentDomain.DomainUnload += handler;
            System.AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }
}
