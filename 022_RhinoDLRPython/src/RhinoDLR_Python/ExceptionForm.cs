// Written from its callers (the file is not in the part): shows a script's exception to the user; here on
// the command line (no window is drawn), as the engine formats it: the traceback with each file and line,
// then the error's type and message (for a syntax error, the file, line and the line's text).
using System;
using Microsoft.Scripting.Hosting;

namespace RhinoDLR_Python
{
  static class ExceptionForm
  {
    public static void ShowException(Exception ex)
    {
      Rhino.RhinoApp.WriteLine(RhinoPython.Host.Engine.GetService<ExceptionOperations>().FormatException(ex).TrimEnd());
    }
  }
}
