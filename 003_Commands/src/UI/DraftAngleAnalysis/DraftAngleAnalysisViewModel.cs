/*
 * Per-document view model for draft angle analysis that turns the analysed objects' draft curves
 * into document curves. Three flags choose which curves to make, and EnablePartingLineButton is
 * true when any of them is set. AddPartingLine stores the angle range and calls RunSilhouette.
 * RunSilhouette starts background tasks and waits on them through GetCancel so that Esc can
 * cancel. OnTaskCompleted gathers the finished curves, which are then added in one undo record and
 * selected.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Commands.UI.DraftAngleAnalysis
{
  public class DraftAngleAnalysisViewModel : ViewModel
  {
    /// <summary>
    /// Filled by OnTaskCompleted while RunSilhouette waits, and cleared both before and after each
    /// run.
    /// </summary>
    private readonly List<Curve> m_list_draft_curves = new List<Curve>();
    private double m_max_range;
    private double m_min_range;
    private bool m_enable_parting_line_button;

    /// <summary>
    /// Returns the single instance kept in the document's RuntimeData and creates it on first
    /// request. A null document gives null.
    /// </summary>
    public static DraftAngleAnalysisViewModel FromDoc(RhinoDoc doc)
    {
      return doc?.RuntimeData.GetValue<DraftAngleAnalysisViewModel>(typeof(DraftAngleAnalysisViewModel), rhinoDoc =>
          new DraftAngleAnalysisViewModel(rhinoDoc));
    }

    private DraftAngleAnalysisViewModel(RhinoDoc doc)
    {
      // Only the serial number is kept. Each method looks the document up from it and returns
      // early if the document no longer exists.
      DocumentSerialNumber = doc.RuntimeSerialNumber;
    }

    public uint DocumentSerialNumber { get; }

    public void AdjustMesh()
    {
      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
      if (doc == null)
        return;
      Guid mode_id = VisualAnalysisMode.RhinoDraftAngleAnalysisModeId;
      VisualAnalysisMode.AdjustAnalysisMeshes(doc, mode_id);
    }

    private bool m_add_min_draft_curve;

    public bool AddMinDraftCurve
    {
      get => m_add_min_draft_curve;
      set
      {
        SetProperty(value, ref m_add_min_draft_curve);
        // The button state is derived from this flag, so bound controls are told to read it again
        // on every set, even when SetProperty saw no change.
        RaisePropertyChanged(nameof(EnablePartingLineButton));
      }
    }

    private bool m_add_max_draft_curve;

    public bool AddMaxDraftCurve
    {
      get => m_add_max_draft_curve;
      set
      {
        SetProperty(value, ref m_add_max_draft_curve);
        RaisePropertyChanged(nameof(EnablePartingLineButton));
      }
    }

    private bool m_add_parting_curves;
    public bool AddPartingCurves
    {
      get => m_add_parting_curves;
      set
      {
        SetProperty(value, ref m_add_parting_curves);
        RaisePropertyChanged(nameof(EnablePartingLineButton));
      }
    }




    /// <summary>
    /// The getter recomputes the field from the three flags on every read, so a value stored
    /// through the setter lasts only until the next read.
    /// </summary>
    public bool EnablePartingLineButton
    {
      get
      {
        if (AddMinDraftCurve || AddMaxDraftCurve || AddPartingCurves)
        {
          m_enable_parting_line_button = true;
        }
        else
        {
          m_enable_parting_line_button = false;
        }
        return m_enable_parting_line_button;
      }
      set
      {
        SetProperty(value, ref m_enable_parting_line_button);
      }
    }

    public void AddPartingLine(Vector3d direction, double maxRange, double minRange)
    {
      m_max_range = maxRange;
      m_min_range = minRange;
      RunSilhouette(0.0, direction);
    }

    private void RunSilhouette(double draftAngle, Vector3d directionVector3D)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentSerialNumber);
      if (doc == null)
        return;

      var draft_mode = VisualAnalysisMode.Find(VisualAnalysisMode.RhinoDraftAngleAnalysisModeId);
      // Only objects currently shown in the draft angle analysis mode are processed. If there are
      // none, nothing is added and no undo record is started.
      var draft_objects =
        doc.Objects.Where(c => c.InVisualAnalysisMode(draft_mode)).ToList();

      if (!draft_objects.Any())
        return;

      var tol = doc.ModelAbsoluteTolerance;
      var angle_tol = doc.ModelAngleToleranceRadians;
      List<Task<IEnumerable<Silhouette>>> process_items = new List<Task<IEnumerable<Silhouette>>>();
      var gc = new GetCancel();
      gc.SetCommandPrompt(Localization.LocalizeString("Creating silhouettes... Press Esc to cancel", 11));
      // Each object gets up to three tasks, one for each flag that is set.
      foreach (var rhObj in draft_objects)
      {
        var obj_ref = new ObjRef(rhObj);
        if (AddPartingCurves == true)
        {
          // The parting curve uses the midpoint of the range; with a max of 10 and a min of -2
          // degrees it is traced at 4 degrees.
          var mid = (m_max_range + m_min_range) / 2;
          var task = Task.Run(() => CreateSilhouettes(obj_ref, 
            RhinoMath.ToRadians(mid), directionVector3D, tol, angle_tol, gc.Token), gc.Token);
          process_items.Add(task);
        }
        if (AddMinDraftCurve == true)
        {
          var task = Task.Run(() => CreateSilhouettes(obj_ref, 
            RhinoMath.ToRadians(m_min_range), directionVector3D, tol, angle_tol, gc.Token), gc.Token);
          process_items.Add(task);
        }
        if (AddMaxDraftCurve == true)
        {
          var task = Task.Run(() => CreateSilhouettes(obj_ref,
          RhinoMath.ToRadians(m_max_range), directionVector3D, tol, angle_tol, gc.Token), gc.Token);
          process_items.Add(task);
        }

      }
      m_list_draft_curves.Clear();
      gc.TaskCompleted += OnTaskCompleted;
      // After WaitAll returns, m_list_draft_curves holds the curves that OnTaskCompleted gathered.
      gc.WaitAll(process_items, doc);
      var rc = doc.BeginUndoRecord("SilhouetteDraft");
      List<Guid> ids = new List<Guid>();
      if (m_list_draft_curves.Any())
      {
        foreach (var draft_curve in m_list_draft_curves)
        {
          ids.Add(doc.Objects.AddCurve(draft_curve));
        }
      }
      // The undo record is closed only when BeginUndoRecord returned a nonzero serial number.
      if (rc > 0)
        doc.EndUndoRecord(rc);
      doc.Objects.Select(ids, true);
      doc.Views.Redraw();
      m_list_draft_curves.Clear();
    }
    
    /// <summary>
    /// Runs on a worker thread and returns the draft curves of one object at one angle in radians.
    /// It returns null when the object, or a block's definition, is gone.
    /// </summary>
    private static IEnumerable<Silhouette> CreateSilhouettes(ObjRef objref, 
      double draftAngle, Vector3d directionVector3D, double tolerance, double angleTolerance, CancellationToken cancelToken)
    {
      var rhino_object = objref.Object();
      if (rhino_object == null)
        return null;

      GeometryBase geometry;

      if (rhino_object is InstanceObject instance)
      {
        var definition = instance.InstanceDefinition;
        if (definition == null)
          return null;

        var list = new List<Silhouette>();

        // A block instance is exploded into its pieces along with their transforms. Each visible
        // mesh, extrusion, surface or brep piece is moved into place before its curves are
        // computed, and other geometry is skipped.
        instance.Explode(true, out var objects, out _, out var transforms);
        for (int i = 0; i < objects.Length; i++)
        {
          if (!objects[i].Visible) continue;
          geometry = objects[i].Geometry;
          if (geometry is Mesh || geometry is Extrusion || geometry is Surface || geometry is Brep)
          {
            // explode instance object component geometries
            geometry.Transform(transforms[i]);
            list.AddRange(Silhouette.ComputeDraftCurve(geometry, draftAngle, directionVector3D, tolerance,
              angleTolerance, cancelToken));
          }
        }
        return list;
      }

      geometry = objref.Geometry();
      // SubD objects are turned into an unpacked brep before their draft curves are computed.
      if (objref.Object().ObjectType == ObjectType.SubD)
      {
        if (geometry is SubD subd)
          geometry = subd.ToBrep(SubDToBrepOptions.DefaultUnpacked);
      }

      if (geometry == null)
        return null;

      return Silhouette.ComputeDraftCurve(geometry, draftAngle, directionVector3D, tolerance,
        angleTolerance, cancelToken);
    }

    private void OnTaskCompleted(object sender, TaskCompleteEventArgs e)
    {
      // Cancelled or faulted tasks and null results add nothing. Each finished task's silhouette
      // curves are appended to the shared list.
      if (!(e.Task is Task<IEnumerable<Silhouette>> task) || task.Status != TaskStatus.RanToCompletion)
        return;

      var list = task.Result;
      if (list == null)
        return;
      foreach (var silhouette in list)
      {
        m_list_draft_curves.Add(silhouette.Curve);
      }
    }
  }
}
