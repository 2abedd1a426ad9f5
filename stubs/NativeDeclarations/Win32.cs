// Stand-in: declarations of outside code for module1.cs - the Win32 types it points to (layout-free;
// module1.cs reads them by byte offset). Declared here, in the global namespace, where module1.cs looks
// them up; the reference assemblies hold inaccessible types of the same names.

internal struct HWND__ { }

internal struct HINSTANCE__ { }

internal struct _RTL_CRITICAL_SECTION { }

internal struct _EXCEPTION_POINTERS { }

internal struct _GUID { }
