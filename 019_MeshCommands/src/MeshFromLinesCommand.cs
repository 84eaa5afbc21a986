/*
 * Prompts for at least three curves that are linear within the model absolute tolerance, builds a
 * mesh whose faces are the polygons those lines enclose, and adds it to the document. The three
 * options are read from persistent settings, shown on the selection prompt, and written back
 * whenever any option is switched. After a successful selection, the mesh is created with the
 * model tolerance and unwelded. It is then placed either with default attributes or on the layer
 * of the first selected line, and the input lines are deleted if that option is on.
 */
using System;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshCommands
{
  public class MeshFromLinesCommand : Command
  {
    const string MAX_FACE_VALENCE_KEY_S = "MaxSidesPerFace";
    const string DELETE_INPUT_KEY_S = "DeleteInput";
    const string OUTPUT_LAYER_KEY_S = "OutputLayer";
    public override string EnglishName => LOC.COMMANDNAME("MeshFromLines");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The stored value is read with default 4 and bounds 3 to 12, and the option limits typed
      // values to the same 3 to 12 range.
      var valence_option = new OptionInteger(Settings.GetInteger(MAX_FACE_VALENCE_KEY_S, 4, 3, 12), 3, 12);
      var delete_input_option = new OptionToggle(Settings.GetBool(DELETE_INPUT_KEY_S, false), Localization.LocalizeCommandOptionValue("No", 7), Localization.LocalizeCommandOptionValue("Yes", 8));
      var to_layer_of_first_line_option = new OptionToggle(Settings.GetBool(OUTPUT_LAYER_KEY_S, false), Localization.LocalizeCommandOptionValue("Current", 9), Localization.LocalizeCommandOptionValue("LayerOfFirstLine", 10));

      // The custom filter rejects any curve that is not linear, and the last argument sets the
      // minimum selection count to 3. Preselected lines are deselected by the helper once they are
      // accepted.
      Result res = GetExtensions.GetMultipleObjectsAdvanced(Localization.LocalizeString("Select at least 3 lines", 33), out var linesRef, false, ObjectType.Curve, (rhobj, geometry, ci) => ((Curve)geometry).IsLinear(doc.ModelAbsoluteTolerance), go =>
      {
        go.AddOptionInteger(Localization.LocalizeCommandOptionName(MAX_FACE_VALENCE_KEY_S, 4), ref valence_option);
        go.AddOptionToggle(Localization.LocalizeCommandOptionName(DELETE_INPUT_KEY_S, 5), ref delete_input_option);
        go.AddOptionToggle(Localization.LocalizeCommandOptionName(OUTPUT_LAYER_KEY_S, 6), ref to_layer_of_first_line_option);
      }, (go, opt, co) =>
      {
        // All three settings are saved on every option switch, whichever option changed. The
        // stored values therefore keep the last state shown on the prompt, even if the selection
        // is then canceled.
        Settings.SetInteger(MAX_FACE_VALENCE_KEY_S, valence_option.CurrentValue);
        Settings.SetBool(DELETE_INPUT_KEY_S, delete_input_option.CurrentValue);
        Settings.SetBool(OUTPUT_LAYER_KEY_S, to_layer_of_first_line_option.CurrentValue);
      }, 3);

      // The values are copied out before the options are disposed. Disposal also runs when the
      // selection failed, before the early return below.
      int max_face_valence = valence_option.CurrentValue;
      bool delete_input = delete_input_option.CurrentValue;
      bool to_layer_of_first_line = to_layer_of_first_line_option.CurrentValue;

      valence_option.Dispose();
      delete_input_option.Dispose();
      to_layer_of_first_line_option.Dispose();

      if (res != Result.Success)
        return res;

      var boundary = new Curve[linesRef.Length];
      for(int i = 0; i < boundary.Length; i++)
      {
        var c = linesRef[i].Curve();
        // Every selected object passed the curve filter, so a null curve here throws instead of
        // reaching mesh creation.
        boundary[i] = c ?? throw new InvalidOperationException("Filter for curves did not operate correctly.");
      }


      // A null result means the lines enclosed no polygon with at most max_face_valence sides.
      var mesh = Mesh.CreateFromLines(boundary, max_face_valence, doc.ModelAbsoluteTolerance);

      if (mesh is null)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Lines did not form any polygon.", 1));
        return Result.Nothing;
      }

      // Vertices are split along edges where neighbouring faces meet at more than 60 degrees, so
      // those creases keep separate normals.
      mesh.Unweld(RhinoMath.ToRadians(60), true);
      var atts = doc.CreateDefaultAttributes();

      // linesRef[0] is the first object returned by the selection.
      if (to_layer_of_first_line)
        atts.LayerIndex = linesRef[0].Object().Attributes.LayerIndex;

      // An empty id means the add failed, and in that case the input lines are kept.
      if (doc.Objects.Add(mesh, atts) == Guid.Empty)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Unexpected error while adding the mesh to the document.", 2));
        return Result.Failure;
      }

      // The second argument deletes the lines quietly.
      if (delete_input)
        doc.Objects.Delete(linesRef.Select(r => r.ObjectId), true);

      RhinoApp.WriteLine(Localization.LocalizeString("Added a mesh with {0} polygons and {1} vertices.", 3), mesh.Faces.Count.ToString(CultureInfo.CurrentUICulture), mesh.Vertices.Count.ToString(CultureInfo.CurrentUICulture));
      doc.Views.Redraw();

      return Result.Success;
    }

  }
}
