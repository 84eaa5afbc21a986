/*
 * Picks one mesh, lets the user tune an area range through a view model, then acts on the faces
 * whose area falls inside it. The view model refills a face-index list that this command owns.
 * After a successful dialog or scripted run, the command reads back the range and mode and saves
 * the range to the command settings. It then collapses, outlines, extracts, copies or selects the
 * matching faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Extract polygon Mesh faces by Area.
  /// </summary>
  public class ExtractMeshFacesByAreaCommand : Rhino.Commands.Command
  {
    /// <summary>
    /// Derived commands set this before calling the base run. It seeds the view model and is
    /// replaced by the view model's mode on success.
    /// </summary>
    protected CommandMode Mode;

    /// <summary>
    /// Persisted lower bound. The -1 default marks a value never saved, which makes the view model
    /// compute a starting range from the mesh.
    /// </summary>
    public double GreaterThanFaceArea
    {
      get { return Settings.GetDouble("GreaterThanFaceArea", -1.0); }
      set { Settings.SetDouble("GreaterThanFaceArea", value); }
    }

    public double LessThanFaceArea
    {
      get { return Settings.GetDouble("LessThanFaceArea", -1.0); }
      set { Settings.SetDouble("LessThanFaceArea", value); }
    }

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("ExtractMeshFacesByArea"); }
    }

    /// <summary>
    /// The mesh call takes the upper bound first and the lower bound second. Only a valid mesh with
    /// at least one collapsed face replaces the document object. Zero collapses return Failure.
    /// </summary>
    private Rhino.Commands.Result CollapseFacesByArea(RhinoDoc doc, ObjRef obj, double greaterThanFaceArea, double lessThanFaceArea)
    {
      if (doc == null || obj == null)
        return Rhino.Commands.Result.Failure;

      var mesh = obj.Mesh();
      if (null == mesh)
        return Rhino.Commands.Result.Failure;

      int count = mesh.CollapseFacesByArea(lessThanFaceArea, greaterThanFaceArea);

      if (mesh.IsValid && count > 0)
      {
        ExtractMeshFacesByEdgeLengthCommand.ReportDetailsToUser(count, CommandMode.Collapse);
        doc.Objects.Replace(obj.ObjectId, mesh);
        doc.Views.Redraw();
        return Rhino.Commands.Result.Success;
      }

      return Rhino.Commands.Result.Failure;
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 309));
      go.GeometryFilter = ObjectType.Mesh;
      GetResult rc = go.Get();
      ObjRef obj_ref;
      Rhino.Geometry.Mesh mesh;

      // Any result other than a picked object, such as Escape, ends the command as Cancel.
      if (rc == GetResult.Object && go.Objects().Length > 0)
      {
        obj_ref = go.Object(0);
        if (null == obj_ref)
          return Rhino.Commands.Result.Failure;

        mesh = obj_ref.Mesh();
        if (null == mesh)
          return Rhino.Commands.Result.Failure;

        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
      else
        return Rhino.Commands.Result.Cancel;

      // Capacity is the face count. The view model clears and refills this same list, so after the
      // UI closes it holds the faces matching the final range.
      var indexArray = new List<Int32>(mesh.Faces.Count);

      RhinoApp.SetCommandPrompt("");

      var viewModel = new ExtractMeshFacesByAreaViewModel(doc, mesh, indexArray, Mode, GreaterThanFaceArea, LessThanFaceArea);

      // Called explicitly because the view model only refreshes on property changes made after its
      // constructor has finished.
      viewModel.UpdateView();

      var res = (mode == Rhino.Commands.RunMode.Scripted) 
        ? viewModel.CommandLine() 
        : viewModel.Dialog();

      // Settings are saved only on success, so a cancelled run keeps the previous range for next
      // time.
      if (res == Rhino.Commands.Result.Success)
      {
        GreaterThanFaceArea = viewModel.GreaterThanFaceArea;
        LessThanFaceArea = viewModel.LessThanFaceArea;
        Mode = viewModel.Mode;

        switch (Mode)
        {
          case CommandMode.Collapse:
            res = CollapseFacesByArea(doc, obj_ref, GreaterThanFaceArea, LessThanFaceArea);
            break;

          case CommandMode.Border:
            // Reference objects get the document's default attributes for the new border lines
            // instead of their own.
            var attribs = obj_ref.Object().Attributes;
            if (obj_ref.Object().IsReference)
              attribs = doc.CreateDefaultAttributes();

            res = viewModel.AddDisplayLinesToDoc(attribs);
            break;

          case CommandMode.Extract:
          case CommandMode.CopyFaces:
            res = ExtractMeshFacesByEdgeLengthCommand.ExtractMeshFaces(doc, obj_ref, indexArray, Mode, false);
            break;

          case CommandMode.SelectFaces:
            res = ExtractMeshFacesByEdgeLengthCommand.SelectMeshFaces(doc, obj_ref, indexArray);
            break;

          default:
            res = Rhino.Commands.Result.Failure;
            break;
        }
      }

      return res;
    }
  }
}
