/*
 * Takes marks (curves, points, point clouds and text dots) drawn on a 2-D pattern and passes them
 * with the pattern to Squisher.SquishBack2dMarks, adding whatever it returns to the document. A
 * first loop prompts until the user picks a surface or mesh that Squisher reports as a squished
 * 2-D pattern. A second loop collects the marks, and for each kept mark it records the source
 * object's attributes with the object id cleared, or null. The returned list is then walked in
 * step with that attribute list.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
#region test squish back

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestSquishBackCSCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "TestSquishBackCS";

    #region squish
    /// <summary>
    /// Custom filter for the pattern pick: tests the object's own geometry, or the picked geometry
    /// when that is null, so only squished patterns can be selected.
    /// </summary>
    private static bool Get2dPatternObjectGeometryFilter(Rhino.DocObjects.RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      var objectGeometry = rhObject.Geometry;
      if (null != objectGeometry)
        return Squisher.Is2dPatternSquished(objectGeometry);
      return null != geometry && Squisher.Is2dPatternSquished(geometry);
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Starts true so a preselected object is accepted; after one rejected pick preselection is
      // turned off, and a second rejected pick cancels the command.
      bool preSelect = true;
      Rhino.Geometry.GeometryBase source_geometry = null;
      for (; ; )
      {
        GetObject go = new GetObject();
        go.SetCustomGeometryFilter(Get2dPatternObjectGeometryFilter);
        go.SetCommandPrompt("Select 2-D pattern surface or mesh");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Mesh;
        go.EnablePreSelect(preSelect, true);
        GetResult res = go.Get();
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();
        if (Rhino.Input.GetResult.Object == res)
        {
          var objref = go.Object(0);
          if (null != objref)
          {
            source_geometry = objref.Geometry();
            if (Squisher.Is2dPatternSquished(source_geometry))
              break;
            // A rejected preselected object is dropped silently and the prompt simply repeats;
            // only an object the user actually picked gets the message.
            if (!go.ObjectsWerePreselected)
              RhinoApp.WriteLine("Select a 2-D pattern made with the {0} command.", TestSquishCSCommand.EnglishCommandName);
            if (!preSelect)
              return Result.Cancel;
            preSelect = false;
          }
        }
      }// loop until valid surface or mesh selected

      if (null == source_geometry)
        return Result.Cancel;

      List<GeometryBase> geometry = new List<GeometryBase>();
      List<ObjectAttributes> attrs = new List<ObjectAttributes>();
      // Reset so the mark prompt can also accept objects selected before it appears.
      preSelect = true;
      for (; ; )
      {
        GetObject go = new GetObject();
        go.SetCommandPrompt("Select curves and points on 2-D pattern");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Point | Rhino.DocObjects.ObjectType.PointSet | Rhino.DocObjects.ObjectType.Curve | Rhino.DocObjects.ObjectType.TextDot;
        go.EnablePreSelect(preSelect, true);
        // At least one object, with no upper limit.
        GetResult res = go.GetMultiple(1, 0);
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();

        if (Rhino.Input.GetResult.Object == res)
        {
          geometry.Capacity = go.ObjectCount;
          for (int i = 0; i < go.ObjectCount; i++)
          {
            var objref = go.Object(i);
            // Tries curve, point, point cloud and text dot in turn; an object yielding none is
            // skipped and adds no entry to either list, so geometry and attrs stay the same
            // length.
            GeometryBase g = objref.Curve();
            if (null == g) g = objref.Point();
            if (null == g) g = objref.PointCloud();
            if (null == g) g = objref.TextDot();
            if (null == g) continue;
            ObjectAttributes attr = null;
            geometry.Add(g);
            var rh_obj = objref.Object();
            if (null != rh_obj)
            {
              attr = rh_obj.Attributes;
              if (null != attr)
                attr.ObjectId = System.Guid.Empty;
            }
            attrs.Add(attr);
          }
        }

        // With no usable marks the prompt repeats with preselection off.
        if (geometry.Count > 0)
          break;
        preSelect = false;
      }// loop until object selected

      if (geometry.Count <= 0)
        return Result.Cancel;

      var list = Squisher.SquishBack2dMarks(source_geometry, geometry);
      if (list == null)
        return Result.Cancel;
      // ai tracks the position in attrs and advances on null entries too, so results stay aligned:
      // for [c0, null, c2], c0 gets attrs[0] and c2 gets attrs[2].
      int ai = 0;
      foreach (var gi in list)
      {
        if (null != gi)
        {
          ObjectAttributes attr = attrs[ai];
          if (null == attr)
            attr = doc.CreateDefaultAttributes();
          doc.Objects.Add(gi, attr);
        }
        ai++;
      }

      return Result.Success;
    }
    #endregion
  }
}
#endregion
