using System.Reflection;
using System.Runtime.CompilerServices;

#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif

[assembly: AssemblyTitle("Toolbars User Interface Plugin")]
[assembly: AssemblyDescription("User interface plugin for Rhino to add toolbars, menus, and other user interface features.")]
[assembly: AssemblyCompany("Example Software Company")]
[assembly: AssemblyProduct("Toolbars User Interface Plugin")]
[assembly: AssemblyCopyright("Copyright © 2008-2010 Example Software Company")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("6.11.*")]
