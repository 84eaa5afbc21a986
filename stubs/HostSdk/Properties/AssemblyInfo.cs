// Stand-in for the host SDK's assembly: the host program reaches the hooks the real host calls.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
// Part 026 calls the host's internal native API (UnsafeNativeMethods).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Toolbars")]
