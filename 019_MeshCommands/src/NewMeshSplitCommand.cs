/*
 * Splits selected surfaces, polysurfaces, meshes, SubDs and extrusions with a set of cutting
 * objects. It replaces each selected object that yields any result with those results as new mesh
 * objects. Two selections run in order: the first gathers the objects to split, and the second
 * gathers the cutters and sets the options that the split later reads through GetExtensions.
 * Meshes are taken from both sets, with the cutter meshes extracted against a box around the
 * objects to split. One task per target mesh then calls Split against every cutter and pushes
 * (selection index, piece) pairs into a shared concurrent bag. After all tasks finish, the pieces
 * are added and the originals that produced them are deleted.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MeshCommands
{
  [CommandStyle(Style.None)]
  public class NewMeshSplitCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("MeshSplit");
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go0 = new GetObject();
      go0.ClearObjects();
      go0.GroupSelect = true;
      go0.EnablePreSelect(true, true);
      go0.SubObjectSelect = false;
      go0.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
      go0.SetCommandPrompt(Localization.LocalizeString("Select objects to split", 38));
      go0.AppendAllOptions(false, true);
      if (!go0.AwaitResult(allowPointSelection: true))
        return Result.Cancel;

      var go1 = new GetObject();
      go1.ClearObjects();
      go1.GroupSelect = true;
      go1.EnablePreSelect(false, true);
      go1.SubObjectSelect = false;
      go1.DeselectAllBeforePostSelect = false;
      go1.SetCommandPrompt(Localization.LocalizeString("Select cutting objects", 39));
      go1.GeometryFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
      go1.AppendCoplanarOptions();
      go1.AppendSplitBoundaryOptions();
      // Splitting the inputs with each other only makes sense with more than one object to split,
      // so the option is offered only then.
      if (go0.ObjectCount > 1)
      {
        go1.AddOption(Localization.LocalizeCommandOptionName("PermitSplittingInputsWithEachOther", 43));
      }
      // The pre_selected callback turns on deselect-before-post-select, clears the document
      // selection and rebuilds the option list with tolerance, coplanar and boundary options.
      if (!go1.AwaitResult(allowPointSelection: true, pre_selected: (int oi, int i) =>
      {
        go1.DeselectAllBeforePostSelect = true;
        doc.Objects.UnselectAll();
        doc.Views.Redraw();
        go1.ClearCommandOptions();
        go1.AppendTeleranceOptions();
        go1.AppendCoplanarOptions();
        go1.AppendSplitBoundaryOptions();
        return true;
      }))
      {
        return Result.Cancel;
      }

      // The box is the union of all extracted target meshes, and it is later handed to the
      // extraction of each cutter mesh.
      var cutBox = BoundingBox.Empty;
      // Each mesh is stored with its selection index i, which OriginalIndexAt reads back so that
      // every piece can find the selected object whose attributes it copies and which it replaces.
      var meshes0 = new InvisibleTupleAdapter();
      for (int i = 0; i < go0.ObjectCount; i++)
      {
        var obj = go0.Object(i)?.Object();
        if (null == obj)
          continue;
        var mesh = GetExtensions.ExtractMeshFromObject(obj);
        if (null == mesh)
          continue;
        meshes0.Add(i, mesh);
        cutBox.Union(mesh.GetBoundingBox(true));
      }
      // If no target mesh could be extracted, the box stays empty and invalid and is not scaled.
      // Otherwise it grows 5% about its center, so a box 10 units wide becomes 10.5 units wide.
      if (cutBox.IsValid)
      {
        var enlarge = Transform.Scale(cutBox.Center, 1.05);
        cutBox.Transform(enlarge);
      }
      var meshes1 = new List<Mesh>();
      for(int i = 0; i < go1.ObjectCount; i++)
      {
        var objref = go1.Object(i);
        var obj = objref?.Object();
        if (null == obj)
          continue;
        var meshParams = obj.GetRenderMeshParameters();

        // This is the construction-plane normal of the view in which the cutter was picked. The
        // null-conditional chain passes null when there is no view or viewport.
        var viewportVec = objref?.SelectionView()?.ActiveViewport?.ConstructionPlane().Normal;

        var mesh = GetExtensions.ExtractMeshFromObject(obj, cutBox, viewportVec, meshParams);
        if (null == mesh)
          continue;
        meshes1.Add(mesh);
      }

      var results = new ConcurrentBag<Tuple<int, Mesh>>();

      var cancel = new GetCancel()
      {
        ProgressReporting = true,
        ProgressMessage = Localization.LocalizeString("Performing splits. Press ESC to cancel.", 40)
      };
      var options = new ParallelOptions() { CancellationToken = cancel.Token };
      var tolerance = GetExtensions.GetAdmendedTolerance(doc);

      // Amendments run on both the targets and the cutters before any task starts, and they use
      // the same amended tolerance that the split uses.
      GetExtensions.CheckAndPerformAmendements(meshes0, tolerance, meshes1);

      var text_log = TextLog.NewCommandLine();

      var parallel_progress = new ParallelProgressAdapter(cancel.Progress, meshes0.Count);
      var tasks = new List<Task>();
      for (int i = 0; i < meshes0.Count; i++)
      {
        if (null == meshes0[i])
          continue;
        // The for loop shares a single i across iterations, so each task captures its own copy;
        // without it, tasks starting late would read a later index.
        int current = i;
        var task = Task.Run(() =>
          {
            // A task that starts after ESC was pressed does no work.
            if (cancel.Token.IsCancellationRequested)
              return;

            // The coplanar flag is true only when CurrentCoplanarResult is positive.
            var split_pieces = meshes0[current].Split(
              meshes1,
              tolerance,
              0 < GetExtensions.CurrentCoplanarResult,
              GetExtensions.CreateNgonsIsOn,
              text_log,
              cancel.Token,
              parallel_progress[current]);
            if (null == split_pieces)
              return;

            // Pieces finished after a cancel are disposed rather than added, so a cancelled run
            // adds nothing.
            if (cancel.Token.IsCancellationRequested)
            {
              for (int j = 0; j < split_pieces.Length; j++)
                split_pieces[j]?.Dispose();
              return;
            }

            // One piece means the cutters did not divide this mesh. With DiscardUnsplitMeshes on,
            // it adds no result, so its original is neither replaced nor deleted.
            if (GetExtensions.DiscardUnsplitMeshesIsOn && 1 == split_pieces.Length)
              return;

            foreach (var mesh in split_pieces)
            {
              results.Add(Tuple.Create(meshes0.OriginalIndexAt(current), mesh));
            }

          }, cancel.Token);

        tasks.Add(task);
      }

      if (Result.Cancel == cancel.WaitAll(tasks.ToArray(), doc))
        return cancel.CommandResult();

      int groupCount = 0;
      // Both arrays are indexed by the selection index that each result carries in Item1.
      var deleteOriginalObjects = new bool[go0.ObjectCount];
      var originalIds = new Guid[go0.ObjectCount];
      for (int i = 0; i < go0.ObjectCount; i++)
      {
        var obj = go0.Object(i)?.Object();
        if (null == obj)
        {
          originalIds[i] = Guid.Empty;
          continue;
        }
        originalIds[i] = obj.Id;
        // This counts objects that belong to at least one group, and it is used only for the
        // warning below.
        if (obj.GroupCount > 0)
          groupCount += 1;
      }

      var newIds = new List<Guid>();
      foreach (var res in results)
      {
        deleteOriginalObjects[res.Item1] = true;
        var attr = go0.Object(res.Item1)?.Object()?.Attributes?.Duplicate();
        // The copied attributes still hold the id of the original, which is still in the document
        // at this point, so each new mesh gets a fresh id.
        attr.ObjectId = Guid.NewGuid();
        var id = doc.Objects.AddMesh(res.Item2, attr);
        newIds.Add(id);
      }

      go0.Dispose();
      go1.Dispose();

      // Originals are deleted only after all pieces have been added, and only those marked by at
      // least one result.
      for (int i = 0; i < originalIds.Length; i++)
      {
        if (deleteOriginalObjects[i])
          doc.Objects.Delete(originalIds[i], false);
      }

      if (0 < groupCount)
        RhinoApp.WriteLine(Localization.LocalizeString("There are groups among the objects to be split. Some objects might be grouped after splitting.",41));

      if (results.Count > 0)
      {
        // The counts are the number of selected objects and the total number of pieces. For
        // example, three selected objects where one yields four pieces prints 3 and 4.
        if (originalIds.Length == 1)
          RhinoApp.WriteLine(Localization.LocalizeString("One mesh was split into a total of {0} meshes.",42), results.Count);
        else
          RhinoApp.WriteLine(Localization.LocalizeString("{0} meshes were split into a total of {1} meshes.",50), originalIds.Length, results.Count);
      }
      else if (GetExtensions.DiscardUnsplitMeshesIsOn)
      {
        // This hint appears only when nothing was added because of DiscardUnsplitMeshes.
        RhinoApp.WriteLine(Localization.LocalizeString("No meshes were split. Try setting DiscardUnsplitMeshes=No to get the intermediate results.", 47));
      }

      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
