// Written from its callers (the file is not in the part): what the line debugger does next.
namespace RhinoDLR_Python
{
  public enum StepResult
  {
    NotDebugging,
    Break,
    Continue,
    StepIn,
    StepOver,
    StepOut,
    RunToEnd
  }
}
