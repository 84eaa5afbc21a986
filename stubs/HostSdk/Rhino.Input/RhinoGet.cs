// Stand-in for the host SDK's one-call prompts, made of the prompt classes.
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
  }
}
