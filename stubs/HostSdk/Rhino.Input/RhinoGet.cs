// Stand-in for the host SDK's one-call prompts, made of the prompt classes; a string or a file name is read from
// the command line.
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public static class RhinoGet
  {
    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      rhObject = null;
      using (var go = new GetObject())
      {
        go.SetCommandPrompt(prompt);
        go.AcceptNothing(acceptNothing);
        go.GeometryFilter = filter;
        if (go.Get() != GetResult.Object)
          return go.CommandResult();
        rhObject = go.Object(0);
        return Result.Success;
      }
    }

    /// <summary>False: no prompt is waiting when a caller asks (prompts here read their answer at once).</summary>
    public static bool InGet(RhinoDoc doc) => false;

    public static bool InGetPoint(RhinoDoc doc) => false;

    public static bool InGetObject(RhinoDoc doc) => false;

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

    /// <summary>A whole number; an empty answer keeps the given one when acceptNothing.</summary>
    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber)
    {
      using (var gi = new GetInteger())
      {
        gi.SetCommandPrompt(prompt);
        gi.AcceptNothing(acceptNothing);
        if (gi.Get() != GetResult.Number)
          return gi.CommandResult();
        outputNumber = gi.Number();
        return Result.Success;
      }
    }

    /// <summary>The name typed, or null when the answer is empty or cancels.</summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent)
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(defaultName) ? title : $"{title} <{defaultName}>");
      return string.IsNullOrEmpty(answer) || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase) ? null : answer;
    }
  }
}
