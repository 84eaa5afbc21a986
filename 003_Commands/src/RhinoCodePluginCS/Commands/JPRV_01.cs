/*
 * Counts the selected block instances by definition name and prints one line per name with its
 * count, after reporting how many objects were picked. Definitions whose names begin with "-" or
 * "*" are left out of the tally. The loop body always exits on its first pass.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoCodePluginCS.Commands
{
  public class JPRV_01 : Command
  {
    public override string EnglishName => "JPRV_01";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var result = Result.Cancel;
      // Every path through the body ends in a break, so the loop runs once and serves only as a
      // place to exit early.
      while (true)
      {
        var go = new GetObject();
        go.AcceptNothing(true);
        go.SetCommandPrompt("Select block instances to count");
        go.EnablePreSelect(false, true);
        go.EnableClearObjectsOnEntry(false);
        go.GroupSelect = true;
        go.EnableUnselectObjectsOnExit(false);
        go.DeselectAllBeforePostSelect = false;
        go.SubObjectSelect = false;
        // The minimum of 1 with a maximum of 0 allows any number of objects from one upward.
        go.GetMultiple(1, 0);

        // Any non-success outcome, such as the user cancelling, becomes the command's return value
        // and nothing is printed.
        if (go.CommandResult() != Result.Success)
        {
          result = go.CommandResult();
          break;
        }

        var objRefs = go.Objects();

        // This total includes selected objects that are not block instances, which the tally below
        // skips.
        RhinoApp.WriteLine($"'{objRefs.Length}' objects selected.");

        var blocks = new Dictionary<string, int>();

        foreach (var objRef in objRefs)
        {
          if (objRef.Object() is InstanceObject instance)
          {
            var instanceDef = instance.InstanceDefinition;

            if (instanceDef.Name.StartsWith("-")) continue;
            if (instanceDef.Name.StartsWith("*")) continue;

            // For example, selecting three instances of "Chair" leaves a single entry, Chair → 3.
            if (blocks.ContainsKey(instanceDef.Name))
            {
              blocks[instanceDef.Name]++;
            }
            else
            {
              blocks.Add(instanceDef.Name, 1);
            }
          }
        }

        RhinoApp.WriteLine();

        foreach (var item in blocks)
        {
          RhinoApp.WriteLine($"Block '{item.Key}' occurs '{item.Value}x'.");
        }

        result = Result.Success;
        break;
      }

      return result;
    }
  }
}
