/*
 * Subscribes a handler that prints a line to PlugIn.UnknownUserData. Nothing here removes the
 * subscription, so each run adds another one, and the message repeats once per run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime.Notifications;
using System;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestVelnefen2 : Command
  {
    public override string EnglishName => "TestVelnefen2";

    public void OnUnknownUserData(object sender, EventArgs args)
    {
      RhinoApp.WriteLine("Unknown userdata event called");
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      PlugIn.UnknownUserData += OnUnknownUserData;
      return Result.Success;
    }
  }
}
