// Stand-in for the host SDK's assembly: the host program reaches the hooks the real host calls.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
// The host's internal native API (UnsafeNativeMethods) is visible to the parts that call it, as the host makes it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Commands")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Toolbars")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RDK_EtoUI")]
// The host application's version (RhinoApp.Version), as the parts' build constants name it.
[assembly: System.Reflection.AssemblyVersion("7.34.23267.11002")]
