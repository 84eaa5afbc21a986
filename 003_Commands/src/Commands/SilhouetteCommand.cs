/*
 * Silhouette curves are computed for selected surfaces, polysurfaces, meshes and block instances
 * as seen from the active viewport. Each selected object gets its own background Task. GetCancel
 * waits on all the tasks, and OnTaskCompleted adds each finished task's curves to the document and
 * selects them. The InternalEdges toggle is stored in the command settings and read back as the
 * default on the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  [System.Runtime.InteropServices.Guid("ACEC55CA-665E-4D6D-A7E9-24C168DCF29F")]
  public class SilhouetteCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Silhouette");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Block instances are allowed here because CreateSilhouettes explodes them into their
      // pieces.
      const ObjectType filter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh |
        ObjectType.InstanceReference;

      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select surfaces, extrusions, or meshes to silhouette", 9));
      go.GeometryFilter = filter;
      go.GroupSelect = true;

      var include_creases = Settings.GetBool("InternalEdges", true);
      var opt_creases = new OptionToggle(include_creases, Localization.LocalizeCommandOptionValue("No", 13), Localization.LocalizeCommandOptionValue("Yes", 14));
      go.AddOptionToggle(Localization.LocalizeCommandOptionName("InternalEdges", 12), ref opt_creases);

      while (GetResult.Option == go.GetMultiple(1, 0)) ;
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();

      var tol = doc.ModelAbsoluteTolerance;
      var angletol = doc.ModelAngleToleranceRadians;
      var view = doc.Views.ActiveView;
      if (null == view)
        return Result.Failure;

      var viewport = new ViewportInfo(view.ActiveViewport);
      if (!viewport.IsValid)
        return Result.Failure;

      // The toggle is read after picking ends, so a change made during selection is used and
      // saved.
      include_creases = opt_creases.CurrentValue;
      Settings.SetBool("InternalEdges", include_creases);
      // Clearing the selection first means only the new curves are selected when the command ends.
      doc.Objects.UnselectAll();
      RhinoApp.WriteLine(Localization.LocalizeString("Creating silhouettes", 10));
      var tasks = new List<Task<IEnumerable<Silhouette>>>();
      var gc = new GetCancel();
      gc.SetCommandPrompt(Localization.LocalizeString("Creating silhouettes... Press Esc to cancel", 11));

      var objrefs = go.Objects();
      foreach (var objref in objrefs)
      {
        // Each task captures its own objref. The same token goes to Task.Run and to the
        // computation so Esc stops both queued and running work.
        var task = Task.Run(() => CreateSilhouettes(objref, viewport, tol, angletol, include_creases, gc.Token), gc.Token);
        tasks.Add(task);
      }
      // The handler is attached before WaitAll so that every completed task reaches it.
      gc.TaskCompleted += OnTaskCompleted;
      var rc = gc.WaitAll(tasks, doc);

      //dispose objrefs
      foreach (var objref in objrefs)
        objref.Dispose();

      return rc;
    }

    static void OnTaskCompleted(object sender, TaskCompleteEventArgs e)
    {
      // Canceled and faulted tasks are skipped, as is a null result from a missing object or block
      // definition.
      if (e.Task is Task<IEnumerable<Silhouette>> callingTask && callingTask.Status == TaskStatus.RanToCompletion)
      {
        var result = callingTask.Result;
        if (result != null)
        {
          foreach (var group in result)
          {
            var id = e.Doc.Objects.AddCurve(group.Curve);
            e.Doc.Objects.Select(id);
          }
          // A redraw is requested for any non-null result, even an empty one.
          e.Redraw = true;
        }
      }
    }

    static IEnumerable<Silhouette> CreateSilhouettes(ObjRef objref, ViewportInfo viewport, double tolerance, double angleTolerance, bool includeCreases, CancellationToken cancelToken )
    {
      var rhobj = objref.Object();
      if (rhobj == null)
        return null;

      // Projecting and tangent outlines plus open boundaries. Internal creases are added when the toggle is on.
      var enumCreaseFlags = SilhouetteType.Projecting | SilhouetteType.TangentProjects | SilhouetteType.Tangent | SilhouetteType.Boundary;
      if (includeCreases)
        enumCreaseFlags |= SilhouetteType.NonSilhouetteCrease;

      if (rhobj is InstanceObject iref)
      {
        var idef = iref.InstanceDefinition;
        if (idef == null)
          return null;

        var allsilhouettes = new List<Silhouette>();
        // The exploded pieces and xforms are matched by index, so piece i is moved by xforms[i].
        iref.Explode(true, out RhinoObject[] exploded, out _, out Transform[] xforms);
        for (var i = 0; i < exploded.Length; i++)
        {
          // Hidden pieces are skipped, and so is any piece that is not a mesh, extrusion, surface
          // or brep, such as a curve.
          if (!exploded[i].Visible)
            continue;
          var geom = exploded[i].Geometry;
          if (!(geom is Mesh || geom is Extrusion || geom is Surface || geom is Brep))
            continue;

          // The piece is moved into the instance's placement before its outline is computed, so
          // the curves line up with what the viewport shows.
          geom.Transform(xforms[i]);
          allsilhouettes.AddRange(Silhouette.Compute(geom, enumCreaseFlags, viewport, tolerance, angleTolerance, (IEnumerable<Plane>)null, cancelToken));
        }

        return allsilhouettes;
      }

      var geometry = objref.Geometry();
      return Silhouette.Compute(geometry, enumCreaseFlags, viewport, tolerance, angleTolerance, (IEnumerable<Plane>)null, cancelToken);
    }
  }
}
