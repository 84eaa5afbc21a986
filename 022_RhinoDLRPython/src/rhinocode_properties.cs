using System.Runtime.InteropServices;
using System.Reflection;


// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyTitle("IronPython Script Editor")]
[assembly: AssemblyDescription("IronPython Script Editor")]
[assembly: AssemblyProduct("IronPython Script Editor")]
[assembly: AssemblyTrademark("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

[assembly: AssemblyAlgorithmId(0x00008004)]
