// Stand-in for the host SDK's one-call prompts: each prints its prompt and reads the answer from the command line.
using Rhino.Commands;

namespace Rhino.Input
{
  public static class RhinoGet
  {
    /// <summary>A line of text; an empty answer is taken only when acceptNothing (keeping the default), Cancel or the end of input cancels.</summary>
    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(outputString) ? prompt : $"{prompt} <{outputString}>");
      if (answer == null || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      if (answer.Length == 0)
        return acceptNothing ? Result.Nothing : Result.Cancel;
      outputString = answer;
      return Result.Success;
    }
  }
}
