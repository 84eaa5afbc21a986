/*
 * A hidden, non-undoable command that only prints a notice saying plug-in unloading is no longer
 * available; it changes nothing.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;

namespace GrasshopperPlugin
{
  [Guid("fc760140-ef99-42da-b2b4-2cdff7a4c8c4"), CommandStyle(Style.Hidden | Style.NotUndoable)]
  public class GrasshopperUnloadPluginCommand : Command
  {
    public override string EnglishName => "GrasshopperUnloadPlugin";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The notice is one string with Environment.NewLine breaks and is written with Write, so the
      // final newline ends the output.
      RhinoApp.Write($"Dear expert user, the _GrasshopperUnloadPlugin command has been deactivated because reasons. {Environment.NewLine}" +
        $"To be less facetious, it never really did what it claimed to do, and in the process of not-quite-doing-what-it-pretended-to-do caused more problems than it solved.{Environment.NewLine}" +
        $"If you absolutely, positively need this feature in order to achieve and/or maintain a life worth living, please post something to this effect on https://discourse.teltera.com/{Environment.NewLine}" +
        $"We apologise for the inconvenience.{Environment.NewLine}");
      // Returns Success even though nothing is unloaded, so a script that calls it sees no
      // failure.
      return Result.Success;
    }
  }
}
