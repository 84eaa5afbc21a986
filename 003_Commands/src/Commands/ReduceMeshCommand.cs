/*
 * Reduces the polygon count of one or more picked meshes and replaces each document object with
 * its reduced copy. RunCommand collects the meshes and a face total in which each quad counts as
 * two triangles, then either shows a semi-modal dialog (interactive mode) or walks command-line
 * options. Both paths end in ReduceMeshFunction, which fills a mesh list parallel to the
 * selection, with null at each index that was not reduced. Locked mesh points are per-object lists
 * of topology-vertex indices in a ComponentSelectionStack, where Push snapshots the current set
 * before an edit so Undo can Pop back to it. In the dialog a display conduit reads that same list
 * and stack to draw the previewed meshes and the locked points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Command = Rhino.Commands.Command;
using Result = Rhino.Commands.Result;

namespace Commands.Commands
{
  public class ReduceMeshCommand : Command
  {
    /// <summary>
    /// Static so the static custom geometry filter used while unlocking points can reach the stack
    /// being edited; RemoveLockedMeshPoints assigns it just before the pick starts.
    /// </summary>
    internal static ComponentSelectionStack lockedComponentsRef;

    /// <summary>
    /// The settings fields below are passed by ref to CallUi and written back, so whatever they
    /// hold after one run is the starting point of the next run on this instance.
    /// </summary>
    public ReduceMeshCommand()
    {
      ObjectSelection = new List<ObjRef>();
      m_show_locked = true;
    }
    public override string EnglishName => LOC.COMMANDNAME("ReduceMesh");

    /// <summary>
    /// Cleared at the start of each run; index i here matches index i of the mesh list that
    /// ReduceMeshFunction fills, and the replacement loop relies on that.
    /// </summary>
    private List<ObjRef> ObjectSelection { get; set; }
    private double m_reduction_percent;
    private bool m_planar_only;
    private int m_radio_button_checked;
    private bool m_show_locked;
    /// <summary>
    /// Accuracy runs from 1 (fast) to ACCURACY_DEFAULT (accurate), the range the command-line
    /// option enforces.
    /// </summary>
    private int m_accuracy = ACCURACY_DEFAULT;
    /// <summary>
    /// Also the upper bound of the Accuracy option and the accuracy value the dialog is constructed
    /// with.
    /// </summary>
    private const int ACCURACY_DEFAULT = 10;

    #region Static Methods

    /// <summary>
    /// Returns subPart as a share of total, clamped to 0..100; for example 150 of 600 gives 25.0,
    /// and a subPart larger than total still gives 100.
    /// </summary>
    private static double FractionToPercent(int subPart, int total)
    {
      var percent = 100.0 * ((double)subPart / (double)total);
      return Math.Max(Math.Min(percent, 100.0), 0.0);
    }

    /// <summary>
    /// Inverse of FractionToPercent: 25 percent of 600 gives 150. Math.Round uses
    /// round-half-to-even here, so 50 percent of 5 (2.5) gives 2, not 3.
    /// </summary>
    private static int PercentMultiply(double percent, int total)
    {
      var share = (percent / 100.0) * total;
      return (int)Math.Round(share);
    }

    #endregion

    /// <summary>
    /// Picks meshes, clears the user's selection while the UI runs and restores it afterwards, then
    /// replaces each object whose reduced mesh is non-null; the reduced meshes come from CallUi
    /// through mesh_list.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      #region Prompt the user for the select mesh(es)
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt(Localization.LocalizeString("Select meshes", 137));
        go.GeometryFilter = ObjectType.Mesh;
        // At least one object is required and there is no upper limit.
        go.GetMultiple(1, 0);
        ObjectSelection.Clear();

        if (go.Result() == Rhino.Input.GetResult.Cancel || go.Result() == Rhino.Input.GetResult.Nothing)
          return Result.Cancel;

        // Any other result, such as an option, or an empty pick ends the command here.
        if (go.Result() != Rhino.Input.GetResult.Object || go.ObjectCount < 1)
        {
          Rhino.RhinoApp.WriteLine(Localization.LocalizeString("At least one mesh is required.", 138));
          return Result.Cancel;
        }
        for (int i = 0; i < go.ObjectCount; i++)
        {
          ObjRef objref = go.Object(i);

          // A single object without mesh geometry fails the whole command before anything in the
          // document changes.
          Mesh m = objref.Mesh();
          if (null == m)
            return Result.Failure;
          ObjectSelection.Add(objref);
        }
      }
      #endregion

      #region Save off a parable of which objects are currently selected
      //
      // Don't change user's mesh selection while running the command
      int original_total_face_count = 0; //The number of polygons in the original mesh before reduction.
      foreach (ObjRef obj in ObjectSelection)
      {
        Mesh mesh = obj.Mesh();
        if (null == mesh)
          continue;
        // Quads count double because reduction works on triangles; 10 triangles plus 5 quads count
        // as 20 faces. This total sizes the dialog's steppers and the command-line face-count
        // option.
        original_total_face_count += mesh.Faces.TriangleCount + 2 * mesh.Faces.QuadCount;
      }
      // Scripted runs go through the command-line options instead of the dialog.
      bool display_dialog = (mode == RunMode.Interactive);
      RhinoList<Mesh> mesh_list = new RhinoList<Mesh>();
      List<ObjRef> selected_objects = new List<ObjRef>();
      // Snapshot of the current selection so it can be put back after the UI, which clears it and
      // may select vertices while locking points.
      foreach (RhinoObject obj in doc.Objects.GetSelectedObjects(false, false))
      {
        selected_objects.Add(new ObjRef(obj));
      }
      doc.Objects.UnselectAll();
      doc.Views.Redraw();
      Result res = CallUi(doc, mesh_list, original_total_face_count, ref m_reduction_percent,
                 ref m_planar_only, ref m_accuracy,
                 ref m_radio_button_checked, ref m_show_locked,
                 display_dialog
                 );
      // Don't change user's mesh selection while running the command
      doc.Objects.UnselectAll();
      // Restores the snapshot whether CallUi succeeded, failed or was cancelled.
      doc.Objects.Select(selected_objects, true);
      #endregion

      // Any picked object that is hidden is shown again; an ObjRef that no longer resolves to an
      // object returns Failure before any replacement is made.
      foreach (ObjRef objRef in ObjectSelection)
      {
        RhinoObject rhinoObject = objRef.Object();
        if (null == rhinoObject)
          return Result.Failure;

        if (rhinoObject.IsHidden)
        {
          doc.Objects.Show(rhinoObject, false);
        }
      }

      // Cancel from CallUi is reported as Failure here too, and no object is replaced.
      if (res != Rhino.Commands.Result.Success)
      {
        doc.Views.Redraw();
        return Result.Failure;
      }

      // Index i of mesh_list belongs to ObjectSelection[i]; a null entry means that mesh was not
      // reduced, so its object is left as it is.
      for (int i = 0; i < mesh_list.Count; i++)
      {
        Mesh m = mesh_list[i];
        if (null != m)
          doc.Objects.Replace(ObjectSelection[i], m);
      }

      mesh_list.Clear();

      doc.Views.Redraw();

      return Result.Success;
    }

    #region Public Methods

    /// <summary>
    /// Interactive path: the dialog computes the reduced meshes itself (on preview or OK) and the
    /// settings are copied back only when it closes with true. Scripted path: options are read from
    /// the command line with a fresh lock stack, then the reduction runs once with no redraw and
    /// its own cancellation source.
    /// </summary>
    public Result CallUi(RhinoDoc doc, RhinoList<Mesh> meshArray, int faceCount,
               ref double reducePercent, ref bool planarOnly, ref int accuracy,
               ref int radioButtonChecked, ref bool showLocked, bool displayDialog)
    {
      if (displayDialog)
      {
        ReduceMeshDialog rm = new ReduceMeshDialog(doc, ObjectSelection, meshArray, faceCount, reducePercent, planarOnly, ACCURACY_DEFAULT, radioButtonChecked, showLocked);
        // ShowSemiModal returns false on Cancel and also when the dialog's final reduction failed
        // or was escaped.
        if (!rm.ShowSemiModal(doc, RhinoEtoApp.MainWindow))
        {
          return Result.Cancel;
        }
        else
        {
          reducePercent = rm.ReducePercent;
          planarOnly = rm.PlanarOnly;
          radioButtonChecked = rm.RadioButtonChecked;
          showLocked = rm.ShowLocked;
        }
      }
      else
      {
        // A new stack per run, so locked points chosen on the command line never carry into a
        // later run.
        ComponentSelectionStack locked_components = new ComponentSelectionStack();
        if (!AskForOptions(doc, ObjectSelection, locked_components,
              faceCount,
              ref reducePercent, ref planarOnly, ref accuracy
              ))
          return Result.Cancel;

        if (!ReduceMeshFunction(doc, ObjectSelection, locked_components,
              meshArray, reducePercent, planarOnly, accuracy,
              false, false, null))
          return Result.Failure;
      }


      return Result.Success;
    }

    #endregion

    #region Locked Geometry Functions

    /// <summary>
    /// Maps an object id to the component indices selected on it. Add skips an index already
    /// present with the same type and number, so each list acts as a set.
    /// </summary>
    internal class ComponentSelection : Dictionary<Guid, List<ComponentIndex>>
    {
      public void Add(Guid uuid, ComponentIndex ci)
      {
        List<ComponentIndex> list = GetList(uuid, true);
        if (-1 == FindIndex(list, ci))
          list.Add(ci);
      }

      /// <summary>
      /// Does not create a list for an unknown id; List.Remove compares both type and index and
      /// removes only the first match.
      /// </summary>
      public void Remove(Guid uuid, ComponentIndex ci)
      {
        List<ComponentIndex> list = GetList(uuid, false);
        if (null != list)
          list.Remove(ci);
      }

      /// <summary>
      /// With bCreateIfNotFound true, a miss registers an empty list under the id, so merely asking
      /// for an object's list adds that id as a key.
      /// </summary>
      public List<ComponentIndex> GetList(Guid uuid, bool bCreateIfNotFound = true)
      {
        List<ComponentIndex> list = null;
        if (!ContainsKey(uuid))
        {
          if (bCreateIfNotFound)
          {
            list = new List<ComponentIndex>();
            Add(uuid, list);
          }
        }
        else
          list = this[uuid];
        return list;
      }

      static int FindIndex(List<ComponentIndex> list, ComponentIndex ci)
      {
        return list.FindIndex(x => x.Index == ci.Index && x.ComponentIndexType == ci.ComponentIndexType);
      }

      /// <summary>
      /// Builds new lists entry by entry through Add, so editing the clone never touches this
      /// selection; an id whose list is empty gets no key in the clone.
      /// </summary>
      public ComponentSelection DeepClone()
      {
        ComponentSelection ret = new ComponentSelection();
        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in this)
        {
          foreach (ComponentIndex ci in kv.Value)
          {
            ret.Add(kv.Key, ci);
          }
        }
        return ret;
      }

      /// <summary>
      /// True when both sides have the same set of ids and, for every id, each list contains every
      /// entry of the other; order and repeats are ignored. A null argument gives false.
      /// </summary>
      public bool Equals(ComponentSelection other)
      {
        if (other == null)
          return false;

        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in this)
        {
          if (!other.ContainsKey(kv.Key))
          {
            return false;
          }
        }

        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in other)
        {
          if (!ContainsKey(kv.Key))
          {
            return false;
          }
        }

        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in this)
        {
          List<ComponentIndex> otherIndices = other[kv.Key];
          List<ComponentIndex> ownIndices = kv.Value;

          foreach (ComponentIndex ci in otherIndices)
          {
            if (!ownIndices.Contains(ci))
            {
              return false;
            }
          }

          foreach (ComponentIndex ci in ownIndices)
          {
            if (!otherIndices.Contains(ci))
            {
              return false;
            }
          }

        }

        return true;
      }
    }

    /// <summary>
    /// Undo history for locked points. Edits go to m_current; callers Push first, which saves a
    /// deep copy, so Pop can restore the state from before that edit. Pop on an empty stack keeps
    /// the current set, so Undo past the first edit does nothing.
    /// </summary>
    internal class ComponentSelectionStack
    {
      Stack<ComponentSelection> m_stack;
      ComponentSelection m_current;

      public ComponentSelectionStack()
      {
        m_stack = new Stack<ComponentSelection>();
        m_current = new ComponentSelection();
      }

      public void Add(Guid uuid, ComponentIndex ci)
      {
        m_current.Add(uuid, ci);
      }

      public void Remove(Guid uuid, ComponentIndex ci)
      {
        m_current.Remove(uuid, ci);
      }

      public void Push()
      {
        m_stack.Push(m_current.DeepClone());
      }

      public void Pop()
      {
        if (0 < m_stack.Count)
          m_current = m_stack.Pop();
      }

      /// <summary>
      /// Goes through GetList with creation on, so every id asked about gets an entry, possibly
      /// empty, in the current set.
      /// </summary>
      public List<ComponentIndex> Current(Guid uuid)
      {
        return m_current.GetList(uuid, true);
      }

      /// <summary>
      /// Returns the live set, not a copy; anything that must stay fixed, such as the preview
      /// snapshot, has to DeepClone it.
      /// </summary>
      public ComponentSelection Current()
      {
        return m_current;
      }
    }

    /// <summary>
    /// Command-line loop for locked points: each option edits lockedComponents and prompts again
    /// until Enter ends the loop with true; Cancel, or an option that cannot be read, returns
    /// false.
    /// </summary>
    static bool AskForLockingOptions(RhinoDoc doc, IList<ObjRef> objectSelection, ComponentSelectionStack lockedComponents)
    {
      bool rc = true;
      GetString go = new GetString();
      go.SetCommandPrompt(Localization.LocalizeString("Locked mesh points", 985));

      int val_accept_lock_mesh_points = go.AddOption(Localization.LocalizeCommandOptionName("Add", 992));
      int val_remove_locked_mesh_points = go.AddOption(Localization.LocalizeCommandOptionName("Remove", 993));
      int val_undo_lock = go.AddOption(Localization.LocalizeCommandOptionName("Undo", 994));
      int val_accept_all_naked = go.AddOption(Localization.LocalizeCommandOptionName("AddAllNaked", 995));

      // Pressing Enter with no option yields GetResult.Nothing, which is how the user leaves this
      // prompt.
      go.AcceptNothing(true);
      go.AcceptString(false);

      bool keep_going = true;
      while (keep_going)
      {
        GetResult get_rc = go.Get();

        if (get_rc == GetResult.Cancel)
          return false;

        if (get_rc == GetResult.Nothing)
        {
          keep_going = false;
          break;
        }

        if (get_rc == GetResult.Option)
        {
          CommandLineOption o = go.Option();
          if (null == o)
            return false;
          int i = o.Index;

          if (val_accept_lock_mesh_points == i)
          {
            AddLockedMeshPoints(doc, lockedComponents);
          }
          else if (val_remove_locked_mesh_points == i)
          {
            RemoveLockedMeshPoints(doc, lockedComponents);
          }
          else if (val_accept_all_naked == i)
          {
            LockAllNakedEdgeMeshPoints(doc, objectSelection, lockedComponents);
          }
          else if (val_undo_lock == i)
          {
            // Reverts to the snapshot taken before the last Add, Remove or AddAllNaked step.
            lockedComponents.Pop();
            doc.Views.Redraw();
          }

          continue;
        }

        // Reached only for results other than Cancel, Nothing or Option.
        RhinoApp.WriteLine(Localization.LocalizeString("Invalid option", 140));
      }

      return rc;
    }

    /// <summary>
    /// Lets the user pick mesh vertices and adds them to the locked set as topology-vertex indices.
    /// The document selection is saved, cleared for the pick, and restored afterwards. One Push
    /// covers the whole batch, so one Undo removes every point picked in this call.
    /// </summary>
    internal static void AddLockedMeshPoints(RhinoDoc doc, ComponentSelectionStack lockedComponents)
    {
      List<ObjRef> selth = new List<ObjRef>();
      RhinoObject[] newselth = doc.Objects.GetSelectedObjects(false, false);
      foreach (RhinoObject th in newselth)
      {
        selth.Add(new ObjRef(th));
      }
      doc.Objects.UnselectAll();
      doc.Views.Redraw();

      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt(Localization.LocalizeString("Select mesh points to lock", 983));

        int val_brush = -1;
        go.GeometryFilter = ObjectType.MeshVertex;

        bool keep_going = true;
        while (keep_going)
        {
          // Loops only while the pick ends on an option; any other non-cancel result leaves the
          // loop with whatever was picked.
          GetResult rc = go.GetMultiple(0, 0);
          if (rc == GetResult.Cancel)
            return;

          if (rc == GetResult.Option)
          {
            CommandLineOption o = go.Option();
            if (null == o)
            {
              return;
            }
            if (val_brush == o.Index)
            {
              RhinoApp.RunScript("_SelBrush", true);
            }
          }
          else
            keep_going = false;
        }

        // No snapshot is pushed when nothing was picked, so Undo is not spent on an empty step.
        if (0 < go.ObjectCount)
        {
          lockedComponents.Push();

          for (int i = 0; i < go.ObjectCount; i++)
          {
            ObjRef objref = go.Object(i);
            if (objref.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.MeshTopologyVertex)
            {
              lockedComponents.Add(objref.ObjectId,
                new Rhino.Geometry.ComponentIndex(
                  objref.GeometryComponentIndex.ComponentIndexType,
                  objref.GeometryComponentIndex.Index));
            }
            else if (objref.GeometryComponentIndex.ComponentIndexType == ComponentIndexType.MeshVertex)
            {
              RhinoObject rhObject = objref.Object();
              if (null != rhObject)
              {
                MeshObject mo = objref.Object() as MeshObject;
                if (null != mo)
                {
                  MeshTopologyVertexList tv = mo.MeshGeometry.TopologyVertices;
                  if (null != tv)
                  {
                    // Several mesh vertices can sit at one location and share one topology vertex;
                    // storing the topology index keeps each locked point as a single entry that
                    // DrawOverlay and the reducer can use directly.
                    int i_ = mo.MeshGeometry.TopologyVertices.TopologyVertexIndex(objref.GeometryComponentIndex.Index);
                    if ((0 <= i_) && (i_ < tv.Count))
                    {
                      lockedComponents.Add(objref.ObjectId,
                        new Rhino.Geometry.ComponentIndex(
                          ComponentIndexType.MeshTopologyVertex,
                          i_));
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Puts back the selection saved at the start; the vertex picks are dropped.
      doc.Objects.UnselectAll();
      doc.Objects.Select(selth);

      doc.Views.Redraw();

      RhinoApp.SetCommandPromptMessage("");
    }

    /// <summary>
    /// Accepts a component only when the stack in lockedComponentsRef already holds it for that
    /// object, so only locked points can be picked for unlocking. Contains compares type and index,
    /// so a pick must match a stored entry exactly; with no stack set, every component passes.
    /// </summary>
    internal static bool RemoveLockedMeshPointsGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      return ((null == lockedComponentsRef) || (lockedComponentsRef.Current(rhObject.Attributes.ObjectId).Contains(componentIndex)));
    }

    internal static void RemoveLockedMeshPoints(RhinoDoc doc, ComponentSelectionStack lockedComponents)
    {
      List<ObjRef> selth = new List<ObjRef>();
      RhinoObject[] newselth = doc.Objects.GetSelectedObjects(false, false);
      foreach (RhinoObject th in newselth)
      {
        selth.Add(new ObjRef(th));
      }
      doc.Objects.UnselectAll();
      doc.Views.Redraw();

      using (GetObject go = new GetObject())
      {
        // Must be set before the pick so the filter sees this stack and not one from an earlier
        // call.
        lockedComponentsRef = lockedComponents;

        go.SetCommandPrompt(Localization.LocalizeString("Select mesh points to unlock", 984));
        go.GeometryFilter = ObjectType.MeshVertex;
        go.SetCustomGeometryFilter(RemoveLockedMeshPointsGeometryFilter);

        // A single pick with no option loop; zero picks leaves the locked set and the undo stack
        // unchanged.
        go.GetMultiple(0, 0);

        if (0 < go.ObjectCount)
        {
          lockedComponents.Push();

          for (int i = 0; i < go.ObjectCount; i++)
          {
            ObjRef objref = go.Object(i);
            lockedComponents.Remove(objref.ObjectId,
              new Rhino.Geometry.ComponentIndex(
                objref.GeometryComponentIndex.ComponentIndexType,
                objref.GeometryComponentIndex.Index));
          }
        }
      }

      doc.Objects.UnselectAll();
      doc.Objects.Select(selth);

      doc.Views.Redraw();

      RhinoApp.SetCommandPromptMessage("");
    }

    /// <summary>
    /// Locks both end points of every naked edge, which is a topology edge with exactly one
    /// connected face, on each picked mesh. Geometry is looked up in the document by id, and one
    /// Push before the loop lets a single Undo revert all objects at once; Add drops points already
    /// locked.
    /// </summary>
    internal static void LockAllNakedEdgeMeshPoints(RhinoDoc doc, IList<ObjRef> objectSelection, ComponentSelectionStack lockedComponents)
    {
      lockedComponents.Push();

      foreach (ObjRef objRef in objectSelection)
      {
        Guid uuid = objRef.ObjectId;
        RhinoObject rhObject = doc.Objects.Find(uuid);
        if (null != rhObject)
        {
          MeshObject mo = rhObject as MeshObject;
          if (null != mo)
          {
            Mesh m = mo.MeshGeometry;
            MeshTopologyEdgeList tedges = m.TopologyEdges;

            for (int i = 0; i < tedges.Count; i++)
            {
              int[] fi = tedges.GetConnectedFaces(i);
              if (1 == fi.Length)
              {
                IndexPair pair = tedges.GetTopologyVertices(i);

                lockedComponents.Add(uuid, new Rhino.Geometry.ComponentIndex(ComponentIndexType.MeshTopologyVertex, pair.I));
                lockedComponents.Add(uuid, new Rhino.Geometry.ComponentIndex(ComponentIndexType.MeshTopologyVertex, pair.J));
              }
            }
          }
        }
      }

      doc.Views.Redraw();
    }

    #endregion

    /// <summary>
    /// Command-line counterpart of the dialog. Each outer pass builds a fresh GetString so the
    /// prompt shows values updated in the last pass; the inner loop handles one answer and breaks.
    /// Enter or PlanarOnly finishes with true; Cancel, an unreadable option or a cancelled lock
    /// prompt returns false. Fields not touched by an option keep the values passed in.
    /// </summary>
    private static bool AskForOptions(RhinoDoc doc, IList<ObjRef> objectSelection, ComponentSelectionStack lockedComponents,
          int originalTotalFaceCount,
          ref double faceReducePercentage,
          ref bool planarOnly,
          ref int accuracy)
    {
      int reduceto_n_faces = originalTotalFaceCount;

      bool rc = true;

      // Starts at the full face count (no reduction) and is bounded to 1..originalTotalFaceCount.
      OptionInteger newFaceCount = new OptionInteger(reduceto_n_faces, 1, originalTotalFaceCount);
      OptionDouble reducePercentage = new OptionDouble(0, 0, 100);
      // Starts from the accuracy passed in and is bounded to 1..ACCURACY_DEFAULT.
      OptionInteger accuracyOption = new OptionInteger(accuracy, 1, ACCURACY_DEFAULT);

      //Mesh reduce loop
      while (rc)
      {
        GetString go = new GetString();
        go.SetCommandPrompt(Localization.LocalizeString("Choose mesh reduction option", 139));
        int new_face_count_option = go.AddOptionInteger(Localization.LocalizeCommandOptionName("NewFaceCount", 996), ref newFaceCount);

        int reduce_percentage_option = go.AddOptionDouble(Localization.LocalizeCommandOptionName("ReductionPercentage", 687), ref reducePercentage);
        int planar_only_option = go.AddOption(Localization.LocalizeCommandOptionName("PlanarOnly", 688));
        int accuracy_option = go.AddOptionInteger(Localization.LocalizeCommandOptionName("Accuracy", 689),
          ref accuracyOption, Localization.LocalizeString("Accuracy (1=fast, 10=accurate)", 686));

        int val_choose_locked_locked = go.AddOption(Localization.LocalizeCommandOptionName("LockMeshPoints", 997));

        go.AcceptNothing(true);
        go.AcceptString(false);

        bool keep_going = true;
        while (keep_going)
        {
          GetResult get_rc = go.Get();

          if (get_rc == GetResult.Cancel)
            return false;

          if (get_rc == GetResult.Nothing)
          {
            rc = false;
            keep_going = false;
            break;
          }

          if (get_rc == GetResult.Option)
          {
            CommandLineOption o = go.Option();
            if (null == o)
              return false;
            int i = o.Index;

            if (planar_only_option == i)
            {
              // Sets planar-only mode and finishes option entry at once, as Enter would.
              planarOnly = true;
              rc = false;
              keep_going = false;
              break;
            }

            if (new_face_count_option == i)
            {
              // Converts a target face count into a reduction percentage and mirrors it into the
              // percentage option; 250 faces of 1000 keeps 25 percent, so the reduction is 75.
              faceReducePercentage = 100 - FractionToPercent(newFaceCount.CurrentValue, originalTotalFaceCount);
              reducePercentage.CurrentValue = faceReducePercentage;
              keep_going = false;
              break;
            }

            if (reduce_percentage_option == i)
            {
              // Converts a percentage into a target face count. With 1000 faces at 99.96 percent,
              // PercentMultiply gives 1000 and the target would be 0, so it is raised to 1 and the
              // percentage is recomputed as 100 minus 0.1, which is 99.9.
              reduceto_n_faces = originalTotalFaceCount - PercentMultiply(reducePercentage.CurrentValue, originalTotalFaceCount);
              if (0 == reduceto_n_faces)
              {
                reduceto_n_faces = 1;
                reducePercentage.CurrentValue = 100 - FractionToPercent(reduceto_n_faces, originalTotalFaceCount);
              }
              faceReducePercentage = reducePercentage.CurrentValue;
              newFaceCount.CurrentValue = reduceto_n_faces;
              keep_going = false;
              break;
            }

            if (accuracy_option == i)
            {
              // Copied straight out, since the option already enforces 1..ACCURACY_DEFAULT.
              accuracy = accuracyOption.CurrentValue;
              keep_going = false;
              break;
            }

            if (val_choose_locked_locked == i)
            {
              // Cancelling inside the lock prompt cancels all option entry, not just the locking
              // step.
              if (!AskForLockingOptions(doc, objectSelection, lockedComponents))
                return false;

              keep_going = false;
              break;
            }

            // An option not handled above goes back to the same prompt.
            continue;
          }

          RhinoApp.WriteLine(Localization.LocalizeString("Invalid option", 140));
        }

      }

      return true;
    }

    #region PublicStatic methods

    /// <summary>
    /// Reduces a duplicate of each selected mesh and appends it, or null, to meshList so that index
    /// m stays tied to objectSelection[m]. Progress and totals are tracked across all meshes for
    /// the command-line messages. Escape cancels the token and returns false, leaving meshList
    /// partly filled; otherwise the result is true even if every mesh failed. Objects left
    /// unreduced are deselected at the end.
    /// </summary>
    static bool ReduceMeshFunction(RhinoDoc doc, IList<ObjRef> objectSelection, ComponentSelectionStack lockedComponentStack, RhinoList<Mesh> meshList, double reducePercent,
          bool planarOnly,
          int accuracy,
          bool display,
          bool displayDialog,
          CancellationTokenSource cancelTokenSource
          )
    {
      if (null == objectSelection)
        return false;

      if (null == lockedComponentStack)
        return false;

      if (null == meshList)
        return false;

      int objectCount = objectSelection.Count;

      // Any previous results are discarded, so meshList only ever holds this call's output.
      meshList.Clear();
      meshList.Capacity = objectCount;

      #region Determine starting total mesh polygon count and total desired polygon count
      //Total number of triangle and quad faces in the original meshes.
      int originalTotalFaceCount = 0;
      //There are 2 different face counts that are tracked. When meshes are converted from triangle
      //faces to quad faces the actual polygon count diverges from the original count, which can be
      //confusing. However, we should try to convert quad faces to triangles faces after the reduce
      //function is called, so this may not be needed.

      foreach (ObjRef objRef in objectSelection)
      {
        // Same triangle-equivalent total as in RunCommand, recomputed from the current geometry.
        originalTotalFaceCount += objRef.Mesh().Faces.TriangleCount + 2 * objRef.Mesh().Faces.QuadCount;
      }
      //The total number of polygon faces the reduced mesh should have.
      int totalDesiredFaceCount = (int)Math.Round(originalTotalFaceCount * (100.0 - reducePercent) / 100.0);

      #endregion

      #region Reduce function data objects setup

      ReduceMeshProgressReporter progress = new ReduceMeshProgressReporter
      {
        ObjectCount = objectCount,
        OriginalTotalFaceCount = originalTotalFaceCount,
        TotalDesiredFaceCount = totalDesiredFaceCount,
        PlanarOnly = planarOnly
      };

      // Sum of the face counts each object ends with, reduced or not, for the final summary.
      int total_faces = 0;

      // The scripted path passes no token source, so one is made here for Escape to cancel.
      if (null == cancelTokenSource)
      {
        cancelTokenSource = new CancellationTokenSource();
      }

      CancellationToken token = cancelTokenSource.Token;

      for (int m = 0; m < objectCount; m++)
      {
        // Works on a copy so the document mesh is untouched until the caller replaces the object.
        Mesh mesh = objectSelection[m].Mesh().DuplicateMesh();
        // Asking for the list also registers an empty entry for an object with no locked points,
        // so cis is never null.
        List<ComponentIndex> cis = lockedComponentStack.Current(objectSelection[m].ObjectId);

        //There are mesh boxes with 0 area, these mess up the reduce function.
        mesh.Faces.CullDegenerateFaces();
        //The reduce algorithm will fail if the mesh has quad faces.
        if (!mesh.Faces.ConvertQuadsToTriangles())
        {
          meshList.Add(null); //Add a null mesh to the output so that the index for the mesh stays consistent.
          // This path adds nothing to total_faces and does not raise FailedReductionCount.
          continue;
        }

        int oldFaceCount = mesh.Faces.Count;
        // The target uses the count after triangulation and quad conversion, so it can differ from
        // this mesh's share of the summed total; 400 triangles at 30 percent gives 280, and the
        // floor is one face.
        int newFaceCount = PercentMultiply(100.0 - reducePercent, oldFaceCount);
        newFaceCount = (int)Math.Max(1.0, newFaceCount);

        // Report reads these while Reduce runs, so they must be set before the call.
        progress.CurrentObjectIndex = m;
        progress.CurrentObjectFaceCount = oldFaceCount;
        progress.CurrentObjectDesiredFaceCount = newFaceCount;

        //Creates an acceptable command line output.
        String msg;
        if (objectCount > 1)
          msg = string.Format(CultureInfo.InvariantCulture.NumberFormat,
                  Localization.LocalizeString("Preparing mesh reduction (Mesh {0} of {1})", 144), m + 1, objectCount);
        else
          msg = string.Format(CultureInfo.InvariantCulture.NumberFormat,
                  Localization.LocalizeString("Preparing mesh reduction.", 145));
        RhinoApp.SetCommandPrompt(msg);
        // Lets the application repaint so the prompt text appears before the reduction starts.
        RhinoApp.Wait();

        // Bound only around this mesh's Reduce call and removed right after it, so Escape outside
        // reduction has no effect on the token.
        EventHandler handleEscape = (sender, args) =>
        {
          cancelTokenSource.Cancel();
          return;
        };
        RhinoApp.EscapeKeyPressed += handleEscape;

        // Planar-only mode forbids distortion; the locked topology vertices are passed as an array
        // copy of this object's list.
        ReduceMeshParameters parameters = new ReduceMeshParameters()
        {
          DesiredPolygonCount = newFaceCount,
          AllowDistortion = !planarOnly,
          Accuracy = accuracy,
          NormalizeMeshSize = false,
          CancelToken = token,
          ProgressReporter = progress,
          LockedComponents = cis.ToArray()
        };

        bool reducedToDesiredCount = mesh.Reduce(parameters, true);
        RhinoApp.EscapeKeyPressed -= handleEscape;

        // A reduction that misses its target or yields an invalid mesh is treated as a failure and
        // the mesh is not kept.
        if (reducedToDesiredCount && mesh.IsValid)
        {
          //Total number of faces reduced.
          total_faces += mesh.Faces.Count;

          //Number of polygons actually reduced from original mesh.
          int actualFacesReduced = mesh.Faces.Count;

          //Only count the faces reduced that we know how many actually did get reduced from the original 
          //mesh for the "Reduced from x polygons to y polygons in the command line output.
          int facesReducedThisIteration = oldFaceCount - actualFacesReduced;

          //Convert the triangle mesh faces into quad mesh faces
          // RhinoMath.ToRadians(5.0) DEFAULT
          mesh.Faces.ConvertTrianglesToQuads(0.08726646259971647, 2.0);

          meshList.Add(mesh);

          // Report adds this to the current object's progress for the running total.
          progress.CumulativeFacesReduced += facesReducedThisIteration;
        }
        else
        {
          //The user stopped the mesh reduction with the escape key.
          if (cancelTokenSource.IsCancellationRequested)
          {
            // Escape stops the whole run at once; meshes after this one are not attempted.
            return false;
          }

          //The mesh could not be reduced, so it keeps its original face count.
          total_faces += oldFaceCount;
          // Raising the desired total by the faces this mesh would have removed shrinks the
          // progress denominator in Report, so the overall percentage still reaches 100 over the
          // meshes that do reduce.
          progress.TotalDesiredFaceCount += oldFaceCount - newFaceCount;
          progress.FailedReductionCount++;
          meshList.Add(null);
        }


      }

      bool some_mesh_reduced_ok = false;
      // Every mesh failed, so there is no face-count summary.
      if (progress.FailedReductionCount == progress.ObjectCount)
      {
        //The command line tells the user that the mesh could not be reduced.
        if (progress.ObjectCount == 1)
          RhinoApp.WriteLine(
            string.Format(Localization.LocalizeString("The mesh could not be reduced.", 141)));

        else
          RhinoApp.WriteLine(
            string.Format(Localization.LocalizeString("None of the meshes could be reduced.", 142))); //Message
      }
      else
      {
        // Share of faces removed overall; 1000 reduced to 700 prints 30 %.
        int percentFaceDecimation = (int)Math.Round(FractionToPercent(originalTotalFaceCount - total_faces, originalTotalFaceCount));
        //Creates an acceptable command line output.
        RhinoApp.WriteLine(
          string.Format(CultureInfo.InvariantCulture.NumberFormat,
            Localization.LocalizeString("Reduced from {0} faces to {1} faces ({2} %)", 149), //Message
            originalTotalFaceCount, total_faces, percentFaceDecimation));

        if (progress.FailedReductionCount > 0)
          RhinoApp.WriteLine(
            string.Format(CultureInfo.InvariantCulture.NumberFormat,
              Localization.LocalizeString("Number of meshes that failed to be reduced: {0} (de-selected)", 143), //Message
              progress.FailedReductionCount));

        some_mesh_reduced_ok = true;
      }


      // Unreduced objects are deselected, and when nothing was reduced every object is.
      for (int m = 0; m < objectCount; m++)
      {
        if ((null == meshList[m]) || (!some_mesh_reduced_ok))
        {
          ObjRef objRef = objectSelection[m];
          objRef.Object().Select(false);
        }
      }


      // A null prompt clears the progress text left by Report.
      RhinoApp.SetCommandPrompt(null);

      // Redraws only when asked, as the dialog preview does, so the conduit shows the new meshes
      // at once.
      if (display)
      {
        doc.Views.Redraw();
      }
      #endregion

      return true;
    }
    #endregion



    #region private methods
    /// <summary>
    /// Semi-modal options dialog. Preview runs ReduceMeshFunction into the shared mesh array, which
    /// the conduit draws in place of the originals; OK reruns the reduction only when mode,
    /// percentage or locks differ from what was previewed, then closes with the result. CallUi
    /// reads the public fields back after a true result.
    /// </summary>
    private class ReduceMeshDialog : Dialog<bool>
    {
      #region private members
      private readonly RhinoDoc m_doc;
      private readonly IList<ObjRef> m_objectSelection;
      private readonly RhinoList<Mesh> m_mesh_array;

      /// <summary>
      /// Read back by CallUi after OK; PullValuesFromDialog refreshes them from the controls.
      /// </summary>
      public double ReducePercent;
      public bool PlanarOnly;
      public int RadioButtonChecked;
      public bool ShowLocked;

      private readonly int m_accuracy;

      /// <summary>
      /// Triangle-equivalent total of all picked meshes; it is the reduce-to stepper's maximum and
      /// the base for every percent/count conversion.
      /// </summary>
      private readonly int m_face_count;

      /// <summary>
      /// True only while the meshes in m_mesh_array match the current settings.
      /// </summary>
      private bool m_have_previewed;

      /// <summary>
      /// In case the users likes one of the previewed reductions, keep a parable of the 
      /// settings they chose for their exact preview. We do not want to show a preview of a different
      /// reduction, and they do not want to see a reduced mesh that is different because that would amount
      /// to wasted computation. The saved settings used in the preview let us check this.
      /// </summary>
      private double m_previewed_reduce_percent;

      /// <summary>
      /// In case the users likes one of the previewed reductions, keep a parable of the 
      /// settings they chose for their exact preview. We do not want to show a preview of a different
      /// reduction, and they do not want to see a reduced mesh that is different because that would amount
      /// to wasted computation. The saved settings used in the preview let us check this.
      /// </summary>
      private ComponentSelection m_previewed_locked_components;

      /// <summary>
      /// bReduceAmountSyncing keeps the two different face count entry fields in sync for
      /// ease of entry for the user.
      /// </summary>
      private bool bReduceAmountSyncing;

      /// <summary>
      /// Null until a preview or OK starts a reduction; Cancel and closing the dialog cancel it if
      /// set.
      /// </summary>
      private CancellationTokenSource m_cancellation_token_source;

      /// <summary>
      /// Each dialog starts with an empty lock set and undo history, separate from the command-line
      /// path.
      /// </summary>
      private ComponentSelectionStack m_locked_components;

      private Button m_preview_button;
      private NumericStepper m_reduce_to_numeric_up_down;
      private NumericStepper m_reduce_by_numeric_up_down;
      private RadioButton m_radio_button_0;
      private RadioButton m_radio_button_1;
      private RadioButton m_radio_button_2;
      private Button m_add_locked_button;
      private Button m_remove_locked_button;
      private Button m_undo_locked_button;
      private Button m_lock_naked_edges;
      private CheckBox m_draw_locked_check_box;

      private DrawMeshPreviewDisplayConduit m_preview_display_conduit;
      #endregion

      #region constructor(s)
      public ReduceMeshDialog(RhinoDoc doc, IList<ObjRef> objectSelection, RhinoList<Mesh> meshArray,
             int faceCount,
             double reducePercent,
             bool planarOnly,
             int accuracy,
             int radioButtonChecked,
             bool showLocked)
      {
        m_doc = doc;
        m_objectSelection = objectSelection;
        m_mesh_array = meshArray;
        m_face_count = faceCount;
        m_locked_components = new ComponentSelectionStack();

        ReducePercent = reducePercent;
        PlanarOnly = planarOnly;
        RadioButtonChecked = radioButtonChecked;
        ShowLocked = showLocked;
        m_accuracy = accuracy;

        BuildUi();
        UpdateUi();

        m_cancellation_token_source = null; //no preview has been made, so no need for cancel functionality.

        bReduceAmountSyncing = false;
      }
      #endregion

      #region private methods

      void BuildUi()
      {
        // On macOS the default button reads Reduce and the OK/Cancel order is swapped in the
        // button row.
        bool reverseButtons = HostUtils.RunningOnOSX;
        Title = Localization.LocalizeString("Reduce Mesh Options", 150);
        Resizable = false;
        Result = false;
        DefaultButton = new Button { Text = reverseButtons ? Localization.LocalizeString("Reduce", 185) : Localization.LocalizeString("O&K", 151) };
        DefaultButton.Click += DefaultButton_Click;
        AbortButton = new Button { Text = Localization.LocalizeString("C&ancel", 152) };
        AbortButton.Click += AbortButton_Click;

        #region locked_component UI
        m_preview_button = new Button { Text = Localization.LocalizeString("P&review", 153) };
        m_preview_button.Click += previewButton_Click;
        m_add_locked_button = new Button { Text = Localization.LocalizeString("A&dd", 986) };
        // Runs the handler through PushPickButton, the Rhino.UI helper for dialog buttons that
        // pick in the viewport.
        m_add_locked_button.Click += (s, e) =>
        {
          this.PushPickButton(addLockedButton_Click);
        };
        m_remove_locked_button = new Button { Text = Localization.LocalizeString("R&emove", 987) };
        m_remove_locked_button.Click += (s, e) =>
        {
          this.PushPickButton(removeLockedButton_Click);
        };
        m_undo_locked_button = new Button { Text = Localization.LocalizeString("U&ndo", 988) };
        m_undo_locked_button.Click += undoLockedButton_Click;

        m_lock_naked_edges = new Button { Text = Localization.LocalizeString("Add all n&aked", 989) };
        m_lock_naked_edges.Click += addAllNakedButton_Click;

        m_draw_locked_check_box = new CheckBox { Text = Localization.LocalizeString("S&how", 990) };
        m_draw_locked_check_box.Checked = ShowLocked;
        m_draw_locked_check_box.CheckedChanged += drawLockedCheckBox_CheckedChanged;

        // Closing by any route cancels a running reduction and stops the preview drawing.
        Closed += OnClosed;
        #endregion

        Label table_label = new Label { Text = Localization.LocalizeString("Starting polygon count:", 154) };
        Label face_count_label = new Label { Text = m_face_count.ToString("N0") };
        TableLayout face_count_layout = new TableLayout()
        {
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
            new TableRow
            {
              Cells = {table_label, face_count_label}
            }
          }
        };

        // Starting value converts the last percentage to faces; 1000 faces at 30 percent gives
        // 700.
        m_reduce_to_numeric_up_down = new NumericStepper
        {
          Increment = 1,
          MinValue = 1,
          MaxValue = m_face_count,
          Value = PercentMultiply(100 - ReducePercent, m_face_count),
          FormatString = "N0"
        };
        // Whole percents only, so a percentage carried over from a face count is shown rounded.
        m_reduce_by_numeric_up_down = new NumericStepper
        {
          DecimalPlaces = 0,
          Increment = 1,
          MinValue = 0,
          MaxValue = 100,
          Value = Math.Round(ReducePercent),
          FormatString = "N0"
        };
        // Each handler updates the other stepper; bReduceAmountSyncing stops the echo from coming
        // back.
        m_reduce_to_numeric_up_down.ValueChanged += ReduceToNumericStepperOnValueChanged;
        m_reduce_by_numeric_up_down.ValueChanged += ReduceByNumericStepperOnValueChanged;

        Label label_1 = new Label { Text = Localization.LocalizeString("polygons", 156) };
        Label label_5 = new Label { Text = Localization.LocalizeString("percent", 158) };

        m_radio_button_0 = new RadioButton { Text = Localization.LocalizeString("Reduce to", 155) };
        // Passing the first button as controller makes the three a single exclusive group.
        m_radio_button_1 = new RadioButton(m_radio_button_0) { Text = Localization.LocalizeString("Reduce by", 157) };
        m_radio_button_2 = new RadioButton(m_radio_button_0) { Text = Localization.LocalizeString("Planar only", 159) };

        // CheckedChanged fires on both check and uncheck, so the mode index is set only by the
        // button becoming checked; UpdateUi runs either way.
        m_radio_button_0.CheckedChanged += (a, b) =>
        {
          if (m_radio_button_0.Checked) RadioButtonChecked = 0;
          UpdateUi();
        };
        m_radio_button_1.CheckedChanged += (a, b) =>
        {
          if (m_radio_button_1.Checked) RadioButtonChecked = 1;
          UpdateUi();
        };
        m_radio_button_2.CheckedChanged += (a, b) =>
        {
          if (m_radio_button_2.Checked) RadioButtonChecked = 2;
          UpdateUi();
        };

        #region Set widget to last used

        // Restores the mode from the last run; any other value leaves no button checked.
        switch (RadioButtonChecked)
        {
          case 0:
            m_radio_button_0.Checked = true;
            break;
          case 1:
            m_radio_button_1.Checked = true;
            break;
          case 2:
            m_radio_button_2.Checked = true;
            break;
        }

        #endregion

        TableLayout entrylayout = new TableLayout
        {
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
            new TableRow
            {
              Cells = {m_radio_button_0, m_reduce_to_numeric_up_down, label_1}
            },
            new TableRow
            {
              Cells = {m_radio_button_1, m_reduce_by_numeric_up_down, label_5}
            },
            new TableRow
            {
              Cells = {m_radio_button_2, null}
            }
          }
        };

        #region locked_component UI

        TableLayout locked_components_layout = new TableLayout
        {
          Spacing = new Eto.Drawing.Size(5, 8),
          Rows =
          {
            new TableRow
            {
              Cells = { null, m_draw_locked_check_box}
            },
            new TableRow
            {
              Cells = { null, m_add_locked_button, m_remove_locked_button, m_undo_locked_button}
            },
            new TableRow
            {
              Cells = {null, m_lock_naked_edges}
            }
          }
        };
        GroupBox locked_point_group = new GroupBox
        {
          Content = locked_components_layout,
          Text = Localization.LocalizeString("Locked mesh points", 991)
        };
        #endregion

        TableLayout buttonlayout = new TableLayout
        {
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
            new TableRow
            {
              ScaleHeight = true,
              Cells = {m_preview_button, null, reverseButtons ? AbortButton : DefaultButton, reverseButtons ? DefaultButton : AbortButton}
            }
          }
        };
        TableLayout outer_layout = new TableLayout
        {
          Spacing = new Eto.Drawing.Size(5, 15),
          Rows = { locked_point_group, buttonlayout }
        };
        Content = new TableLayout
        {
          Padding = new Eto.Drawing.Padding(10),
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
            face_count_layout,
            entrylayout,
            outer_layout,
          }
        };

        // Parallel to m_objectSelection and so to m_mesh_array; a null ObjRef gets Guid.Empty so
        // later indices stay aligned.
        RhinoList<Guid> guids = new RhinoList<Guid>();
        foreach (ObjRef objRef in m_objectSelection)
        {
          if (null != objRef)
            guids.Add(objRef.ObjectId);
          else
            guids.Add(Guid.Empty);
        }

        // The conduit keeps references to the mesh array and lock stack, so later previews and
        // lock edits show up on redraw without handing anything over again.
        m_preview_display_conduit = new DrawMeshPreviewDisplayConduit(guids, m_mesh_array,
          m_locked_components)
        {
          Enabled = true
        };

        m_preview_display_conduit.ShowLocked = ShowLocked;
      }

      /// <summary>
      /// Enables only the stepper for the chosen mode and focuses it; planar-only mode disables
      /// both.
      /// </summary>
      void UpdateUi()
      {
        switch (RadioButtonChecked)
        {
          case 0:
            m_reduce_to_numeric_up_down.Enabled = true;
            m_reduce_by_numeric_up_down.Enabled = false;
            m_reduce_to_numeric_up_down.Focus();
            break;
          case 1:
            m_reduce_to_numeric_up_down.Enabled = false;
            m_reduce_by_numeric_up_down.Enabled = true;
            m_reduce_by_numeric_up_down.Focus();
            break;
          case 2:
            m_reduce_to_numeric_up_down.Enabled = false;
            m_reduce_by_numeric_up_down.Enabled = false;
            break;
        }
      }

      /// <summary>
      /// Percent to faces: reducing 1000 faces by 25 gives 750. The flag is raised while writing
      /// the other stepper so its handler does not write back.
      /// </summary>
      private void ReduceByNumericStepperOnValueChanged(object sender, EventArgs eventArgs)
      {
        double reduce_by = m_reduce_by_numeric_up_down.Value;
        int NFaces = PercentMultiply(100 - reduce_by, m_face_count);

        if (!bReduceAmountSyncing)
        {
          bReduceAmountSyncing = true;
          m_reduce_to_numeric_up_down.Value = NFaces;
          bReduceAmountSyncing = false;
        }
      }

      /// <summary>
      /// Faces to percent, rounded to a whole number: 333 of 1000 gives 66.7, shown as 67.
      /// </summary>
      private void ReduceToNumericStepperOnValueChanged(object sender, EventArgs eventArgs)
      {
        int reduce_to_n_faces = (int)m_reduce_to_numeric_up_down.Value;
        double reduce_by = 100 - FractionToPercent(reduce_to_n_faces, m_face_count);
        reduce_by = Math.Round(reduce_by);

        if (!bReduceAmountSyncing)
        {
          bReduceAmountSyncing = true;
          m_reduce_by_numeric_up_down.Value = reduce_by;
          bReduceAmountSyncing = false;
        }
      }

      private void OnClosed(object sender, EventArgs eventArgs)
      {
        if (null != m_cancellation_token_source)
        {
          m_cancellation_token_source.Cancel();
        }

        m_preview_display_conduit.Enabled = false;
      }

      /// <summary>
      /// Runs a reduction with the current settings and shows it. Both buttons are disabled until
      /// it returns; the conduit cache is reset because the array is refilled with new meshes.
      /// Settings and a deep copy of the locks are saved only when the run was not escaped.
      /// </summary>
      private void previewButton_Click(object sender, EventArgs e)
      {
        m_have_previewed = false;

        DefaultButton.Enabled = false;

        m_preview_button.Enabled = false;

        PullValuesFromDialog();

        m_cancellation_token_source = new CancellationTokenSource();

        m_preview_display_conduit.Reset();

        m_mesh_array.Clear();

        bool rc = ReduceMeshFunction(m_doc, m_objectSelection, m_locked_components, m_mesh_array, ReducePercent, PlanarOnly, m_accuracy,
          true, true, m_cancellation_token_source
          );

        if (rc)
        {
          // This is the preview settings
          m_previewed_reduce_percent = ReducePercent;
          // A copy, since Current() is the live set that later lock edits change.
          m_previewed_locked_components = m_locked_components.Current().DeepClone();

          m_have_previewed = true;
        }

        DefaultButton.Enabled = true;
        m_preview_button.Enabled = true;
      }

      private void addLockedButton_Click(object sender, EventArgs e)
      {
        // The dialog is disabled so it cannot be used while points are picked in the viewport.
        this.Enabled = false;

        ReduceMeshCommand.AddLockedMeshPoints(m_doc, m_locked_components);

        this.Enabled = true;
      }

      private void removeLockedButton_Click(object sender, EventArgs e)
      {
        this.Enabled = false;

        ReduceMeshCommand.RemoveLockedMeshPoints(m_doc, m_locked_components);

        this.Enabled = true;
      }

      /// <summary>
      /// Needs no picking, so the dialog stays enabled and the change is one undo step.
      /// </summary>
      private void addAllNakedButton_Click(object sender, EventArgs e)
      {
        ReduceMeshCommand.LockAllNakedEdgeMeshPoints(m_doc, m_objectSelection, m_locked_components);
      }

      private void undoLockedButton_Click(object sender, EventArgs e)
      {
        // Redraw so the conduit's locked-point markers reflect the restored set.
        m_locked_components.Pop();
        m_doc.Views.Redraw();
      }

      private void drawLockedCheckBox_CheckedChanged(object sender, EventArgs e)
      {
        if (null != m_preview_display_conduit)
        {
          // Only changes what DrawOverlay shows; ShowLocked itself is updated from the box in
          // PullValuesFromDialog.
          m_preview_display_conduit.ShowLocked = true == m_draw_locked_check_box.Checked;
          m_doc.Views.Redraw();
        }
      }

      /// <summary>
      /// Stops any running reduction and the preview drawing before closing with false, which
      /// CallUi turns into Cancel.
      /// </summary>
      private void AbortButton_Click(object sender, EventArgs e)
      {
        if (null != m_cancellation_token_source)
        {
          m_cancellation_token_source.Cancel();
        }

        m_preview_display_conduit.Enabled = false;

        Close(false);
      }

      /// <summary>
      /// The saved values are the settings from the last pull, which after a preview are the
      /// previewed ones. When they still match and the locks equal the preview snapshot, the meshes
      /// already in m_mesh_array are kept; otherwise the dialog hides and reduces again. A false
      /// result closes the dialog with false.
      /// </summary>
      private void DefaultButton_Click(object sender, EventArgs e)
      {
        double originalPercantage = ReducePercent;
        bool originalPlanar = PlanarOnly;

        PullValuesFromDialog();

        bool rc = true;

        if (
              (!m_have_previewed) ||
              (originalPercantage != ReducePercent) ||
              (originalPlanar != PlanarOnly) ||
              (!m_locked_components.Current().Equals(m_previewed_locked_components))
           )
        {
          // The user has changed something, it hasn't been previewed or they changed
          // some of the lock settings
          Visible = false;
          m_cancellation_token_source = new CancellationTokenSource();
          rc = ReduceMeshFunction(m_doc, m_objectSelection, m_locked_components, m_mesh_array, ReducePercent, PlanarOnly, m_accuracy,
                 false, true, m_cancellation_token_source
                 );
          m_preview_display_conduit.Reset();
        }

        Close(rc);
      }

      /// <summary>
      /// Copies control state into the public fields. Reduce-to mode derives the percentage, so 700
      /// of 1000 faces gives 30; reduce-by mode also clears m_have_previewed if the percentage
      /// moved; planar-only mode keeps the last percentage and sets PlanarOnly.
      /// </summary>
      void PullValuesFromDialog()
      {
        if (m_radio_button_0.Checked)
        {
          int reduce_to_n_faces = (int)m_reduce_to_numeric_up_down.Value;
          ReducePercent = 100 - FractionToPercent(reduce_to_n_faces, m_face_count);
        }

        else if (m_radio_button_1.Checked)
        {
          ReducePercent = m_reduce_by_numeric_up_down.Value;

          // Check if we've already run a preview and the answer is the same
          m_have_previewed = m_have_previewed && Math.Abs(m_previewed_reduce_percent - ReducePercent) < double.Epsilon;
        }

        // Determine planar only state
        PlanarOnly = m_radio_button_2.Checked != false;

        // Determine radio choice
        if (m_radio_button_0.Checked) RadioButtonChecked = 0;
        else if (m_radio_button_1.Checked) RadioButtonChecked = 1;
        else if (m_radio_button_2.Checked) RadioButtonChecked = 2;

        ShowLocked = m_draw_locked_check_box.Checked == true;
      }


      #endregion
    }
    /// <summary>
    /// Replaces each previewed object's normal drawing with the wires of its reduced mesh, and
    /// marks locked topology vertices in red when ShowLocked is on.
    /// </summary>
    private class DrawMeshPreviewDisplayConduit : DisplayConduit
    {
      public bool ShowLocked { get; set; }

      private readonly RhinoList<Guid> m_guids;
      private readonly RhinoList<Mesh> m_meshes;
      /// <summary>
      /// Filled lazily in PreDrawObject; Reset must be called whenever m_meshes is refilled or
      /// stale meshes would keep being drawn.
      /// </summary>
      private readonly Dictionary<Guid, Mesh> m_guid_to_mesh;

      private readonly ComponentSelectionStack m_component_selection;

      public DrawMeshPreviewDisplayConduit(RhinoList<Guid> guids, RhinoList<Mesh> meshes, ComponentSelectionStack componentSelection)
      {
        m_guids = guids;
        m_meshes = meshes;
        m_guid_to_mesh = new Dictionary<Guid, Mesh>();

        m_component_selection = componentSelection;
      }

      /// <summary>
      /// Marker positions come from each document object's own mesh, not from a preview mesh;
      /// entries that are not topology vertices or are out of range are skipped.
      /// </summary>
      protected override void DrawOverlay(DrawEventArgs e)
      {
        if (!ShowLocked)
          return;

        foreach (Guid uuid in m_component_selection.Current().Keys)
        {
          List<ComponentIndex> cis = m_component_selection.Current(uuid);

          RhinoObject ro = e.RhinoDoc.Objects.Find(uuid);
          if (null != ro)
          {
            MeshObject mo = ro as MeshObject;
            if (null != mo)
            {
              MeshTopologyVertexList vs = mo.MeshGeometry.TopologyVertices;
              if (null != vs)
              {
                foreach (ComponentIndex ci in cis)
                {
                  if ((ci.ComponentIndexType == ComponentIndexType.MeshTopologyVertex) &&
                      (0 <= ci.Index) && (ci.Index < vs.Count))
                  {
                    // Topology vertex coordinates are floats and are widened to doubles for
                    // drawing.
                    Point3d pt0 = new Point3d((double)vs[ci.Index].X, (double)vs[ci.Index].Y, (double)vs[ci.Index].Z);

                    //mesh vertex point for point style
                    float radius = e.Display.DisplayPipelineAttributes.PointRadius - 1;

                    // Uses the viewport's point style with a radius one less than its setting.
                    PointStyle point_style = e.Display.DisplayPipelineAttributes.PointStyle;

                    //draw the point
                    e.Display.DrawPoint(pt0, point_style, radius, System.Drawing.Color.Red);
                  }
                }
              }
            }
          }
        }
      }

      /// <summary>
      /// While no results exist the object draws normally. Otherwise a cached match is drawn at
      /// once, and the first match found by scanning the parallel lists is cached and drawn; null
      /// meshes are never cached, so their objects draw as usual.
      /// </summary>
      protected override void PreDrawObject(DrawObjectEventArgs e)
      {
        if (m_meshes.Count == 0) return;

        if (m_guid_to_mesh.ContainsKey(e.RhinoObject.Id))
        {
          e.DrawObject = false;
          DrawPreviewMesh(m_guid_to_mesh[e.RhinoObject.Id], e);
          return;
        }

        for (int i = 0; i < m_meshes.Count && i < m_guids.Count; i++)
        {
          //Prevent key from being created with a null mesh
          if (null != m_meshes[i])
          {
            Guid uuid = m_guids[i];
            if (uuid == e.RhinoObject.Id)
            {
              if (i < m_meshes.Count)
              {
                m_guid_to_mesh.Add(uuid, m_meshes[i]);
              }

              e.DrawObject = false;
              DrawPreviewMesh(m_meshes[i], e);
              return;
            }
          }
        }
      }

      /// <summary>
      /// Wires in the application's default object color stand in for the suppressed object.
      /// </summary>
      private void DrawPreviewMesh(Mesh mesh, DrawEventArgs e)
      {
        e.Display.DrawMeshWires(mesh, ApplicationSettings.AppearanceSettings.DefaultObjectColor);
      }

      internal void Reset()
      {
        m_guid_to_mesh.Clear();
      }
    }
    /// <summary>
    /// Receives fractional progress from Mesh.Reduce and writes it to the command prompt. One mesh
    /// shows that mesh's percent; several meshes also show overall progress built from
    /// CumulativeFacesReduced and the current mesh's share, with the failure count appended.
    /// </summary>
    private class ReduceMeshProgressReporter : IProgress<double>
    {
      public int ObjectCount { get; set; }
      public int CurrentObjectIndex { get; set; }
      public int CurrentObjectFaceCount { get; set; }
      public int CurrentObjectDesiredFaceCount { get; set; }
      public int CumulativeFacesReduced { get; set; }
      public int OriginalTotalFaceCount { get; set; }
      public int TotalDesiredFaceCount { get; set; }
      public int FailedReductionCount { get; set; }
      public bool PlanarOnly { get; set; }

      public ReduceMeshProgressReporter()
      {
        ObjectCount = 0;
        CurrentObjectIndex = 0;
        CurrentObjectFaceCount = 0;
        CurrentObjectDesiredFaceCount = 0;
        CumulativeFacesReduced = 0;
        OriginalTotalFaceCount = 0;
        TotalDesiredFaceCount = 0;
        FailedReductionCount = 0;
        PlanarOnly = false;
      }

      public void Report(double fractionComplete)
      {
        //Rounded up to the nearest int value from a double when displayed in the command line.
        int percentReduced = (int)Math.Round(100.0 * fractionComplete);

        // With ObjectCount 0 nothing is printed.
        if (ObjectCount == 1)
        {
          var msg = string.Format(Localization.LocalizeString("Reduced {0} %", 182), percentReduced);
          RhinoApp.SetCommandPrompt(msg);
          RhinoApp.Wait();
        }
        else if (ObjectCount > 1)
        {
          // Faces removed so far in this run: the earlier meshes' total plus the current mesh's
          // share. If earlier meshes removed 180 and the current one goes 400 to 280 (120 to
          // remove), 50 percent gives 180 plus 60, which is 240.
          int facesReduced = CumulativeFacesReduced +
                     PercentMultiply(percentReduced, (CurrentObjectFaceCount - CurrentObjectDesiredFaceCount));

          string msg;
          if (!PlanarOnly)
          {
            // Faces to remove across all meshes; with 1000 originally and 700 desired this is 300,
            // so 240 removed shows 80 %.
            int den = OriginalTotalFaceCount - TotalDesiredFaceCount;
            double percent = facesReduced / (double)den;

            int totalReducedPercentage = (int)Math.Round(100.0 * percent);
            msg = string.Format(Localization.LocalizeString("Reduced {0} % (Mesh {1} of {2}), Total reduction progress {3} %", 183),
              percentReduced, CurrentObjectIndex + 1, ObjectCount, totalReducedPercentage);
          }
          else
          {
            msg = string.Format(Localization.LocalizeString("Reduced {0} % (Mesh {1} of {2})", 184),
              percentReduced, CurrentObjectIndex + 1, ObjectCount);
          }

          // Lists meshes that have already failed so the user sees it while later meshes run.
          if (FailedReductionCount > 0)
            msg += string.Format(Localization.LocalizeString(", Failed reductions: {0}", 146), FailedReductionCount);

          RhinoApp.SetCommandPrompt(msg);
          RhinoApp.Wait();
        }
      }
    }
    #endregion

  }
}
