// Written from its callers (the file is not in the part): shows a script's exception to the user; here on
// the command line (no window is drawn), as the exception's type and message and, for a Python error, its
// traceback.
using System;

namespace RhinoDLR_Python
{
  static class ExceptionForm
  {
    public static void ShowException(Exception ex)
    {
      Rhino.RhinoApp.WriteLine($"{ex.GetType().Name}: {ex.Message}");
      Rhino.RhinoApp.Write(RhinoPython.PythonScriptScope.GetStackTrace(ex));
    }
  }
}
