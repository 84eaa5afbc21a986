// Stand-in for the host's internal native API (global UnsafeNativeMethods), the entry points part 003 (Commands) calls.
// It answers as the host does when it has nothing (null pointers, 0, false); a holder keeps what the caller put in it.
// Other parts' entry points are in UnsafeNativeMethods.<part>.cs beside this file.
internal static partial class UnsafeNativeMethods
{
}
