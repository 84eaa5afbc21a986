// Stand-in for the node editor SDK's assertion log: a failed assertion is written to the command line.
using System;

namespace Grasshopper
{
  public static class Tracing
  {
    public static void Assert(Guid id, string message) => Rhino.RhinoApp.WriteLine($"Assert {id:B}: {message}");

    public static void Assert(Guid id, Exception ex) => Assert(id, ex.Message);

    public static void Assert(Guid id, string message, Exception ex) => Assert(id, message + ": " + ex.Message);
  }
}
