// Stand-in for the host SDK's assembly: the host program reaches the hooks the real host calls.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
