// Stand-in for the host SDK's assembly: the host program reaches the hooks the real host calls.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
// The host's internal native API (UnsafeNativeMethods) is visible to the parts that call it, as the host makes it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Commands")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Toolbars")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RDK_EtoUI")]
