/*
 * Asks for an annotation style, then gathers every annotation whose style id matches none of the
 * document's styles, from both document objects and block definition contents. Each one is pointed
 * at the chosen style and listed on the command line. Only annotations outside block definitions
 * are committed. Those inside definitions are changed on the geometry object but reported as not
 * saved, and all of them count toward the final total.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class FixAnnotationsWithNoStyleCommand : Command
  {
    public override string EnglishName
    {
      get => Rhino.UI.LOC.COMMANDNAME("FixAnnotationsThatHaveInvalidStyle");
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var get_str = new GetString();
      {
        get_str.SetCommandPrompt("Assign annotation style to all annotations that don't have a valid one.");
        get_str.AcceptNothing(true);
        var opt_index_dst = doc.DimStyles.CurrentIndex;
        // Spaces become underscores so each style name can be shown as a command-line list value.
        // The chosen list position is later passed to FindIndex as a style table index.
        var opt_index = get_str.AddOptionList("Style",
          doc.DimStyles.Select(ds => ds.Name.Replace(' ', '_')).AsEnumerable(), opt_index_dst);
        // Each click on the Style option re-prompts. Pressing Enter (nothing is accepted) or
        // typing a string ends the loop and keeps the current choice.
        while (true)
        {
          var get_rc = get_str.Get();

          if (get_str.CommandResult() != Result.Success)
          {
            return get_str.CommandResult();
          }

          if (get_rc == GetResult.Option)
          {
            if (get_str.OptionIndex() == opt_index)
            {
              opt_index_dst = get_str.Option().CurrentListOptionIndex;
            }
          }
          else
          {
            break;
          }
        }

        var dst = doc.DimStyles.FindIndex(opt_index_dst);

        // Each object is tagged true when it comes from a block definition. The query is lazy and
        // is evaluated only by the foreach below.
        var objects_to_fix =
        doc.InstanceDefinitions.SelectMany(b => b.GetObjects()).Select(
          ro => Tuple.Create(true, ro)
         ).Concat(
        doc.Objects.Select(
          ro => Tuple.Create(false, ro)
         )).Select(
          ao1 => new { idef = ao1.Item1, RhinoObject = ao1.Item2, AnnotationBase = ao1.Item2.Geometry as AnnotationBase }
         ).Where(ao =>
         {
           return ao.AnnotationBase != null && doc.DimStyles.Select(ds => ds.Id).All(id => id != ao.AnnotationBase.DimensionStyleId);
         });

        var num_fixed = 0;
        RhinoApp.WriteLine();

        RhinoApp.WriteLine($"Assign the following annotations to the style: '{dst.Name}' (id: {dst.Id}):");
        foreach (var ao in objects_to_fix)
        {
          num_fixed++;
          RhinoApp.WriteLine($"  annotation (id: {ao.RhinoObject.Id})");
          ao.AnnotationBase.DimensionStyleId = dst.Id;
          if (!ao.idef)
          {
            ao.RhinoObject.CommitChanges();
          }
          else
          {
            RhinoApp.WriteLine($"Could not save annotation (id : {ao.RhinoObject.Id}) because it is in a block definition.  This is a known bug that is being worked on.");
          }
        }

        // Picks the plural ending: 1 gives "annotation", while 0 or 2 give "annotations".
        var s = (num_fixed == 1) ? "" : "s";
        RhinoApp.Write($"'{num_fixed}' annotation{s} fixed");
        RhinoApp.WriteLine();
      }

      doc.Views.Redraw();

      return Result.Success;
    }
  }
}
