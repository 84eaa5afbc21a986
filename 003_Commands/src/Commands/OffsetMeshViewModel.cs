/*
 * Drives an interactive mesh offset in which input meshes, keyed by object id, are offset along
 * either their averaged vertex normals or a user-picked vector, and the results are collected into
 * positive and negative lists that are handed to m_hilights. The settings are bindable properties
 * shared by an Eto dialog (through DataContext) and the command-line loop in CommandLine. Every
 * PropertyChanged this view model raises runs UpdateView, which rebuilds the offset lists.
 * Gp_MouseMove and typed numbers change working copies of distance and direction (the m_internal_
 * fields), and only a successful CommandLine commits them back to OffsetDistance and Direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  class OffsetMeshViewModel : Rhino.UI.ViewModel
  {
    /// <summary>
    /// Built in the constructor and bound to this instance; Dialog shows it inside a CommandDialog.
    /// </summary>
    private readonly OffsetMeshDlg m_dlg;

    private readonly RhinoDoc m_doc;
    /// <summary>
    /// Each entry carries the mesh, its flip flag and a cached averaged normal. Access by position
    /// through ElementAt ties mesh i to the cache that GetAveragedNormal(i) fills.
    /// </summary>
    private readonly Dictionary<Guid, meshset> m_input_meshes;

    /// <summary>
    /// Both lists are cleared and refilled by MakeOffsetMeshList. The negative list is filled only
    /// when both sides are offset with Solid and AllowDisjoint off.
    /// </summary>
    private readonly List<Mesh> m_positive_offset_meshes;
    private readonly List<Mesh> m_negative_offset_meshes;
    /// <summary>
    /// m_offset_distance is the committed value; m_internal_offset_distance is the working value
    /// that mouse moves and typed numbers change and that MakeOffsetMeshList reads.
    /// </summary>
    private double m_offset_distance;
    private double m_internal_offset_distance;
    private bool m_b_both_sides;
    private bool m_b_solid;
    private bool m_b_delete_input;

    // direction specific settings
    private int m_direction_method;

    /// <summary>
    /// Unset means not yet chosen; the BasePoint getter then fills it with the bounding-box center
    /// of the inputs.
    /// </summary>
    private Point3d m_base_point = Point3d.Unset;
    private bool m_base_point_is_mesh_vertex = false;
    private bool m_b_use_vector_length;
    private bool m_b_average_normals;
    private bool m_b_allow_disjoint;
    private bool m_b_realtime_preview;
    /// <summary>
    /// m_direction is committed; m_internal_direction is the working vector, which Gp_MouseMove
    /// sets to cursor minus base point and which MakeOffsetMeshList uses when DirectionMethod is 1.
    /// </summary>
    private Vector3d m_direction;
    private Vector3d m_internal_direction;
    /// <summary>
    /// Built by CommandLine along the current direction for DirectionMethod 0, and read by
    /// Gp_MouseMove to give the distance its sign.
    /// </summary>
    private Line m_constraint_line;

    private readonly HilightMesh m_hilights = new HilightMesh();
    public double OffsetDistance
    {
        get => m_offset_distance;
        set
        {
          // Must come before SetProperty: the change SetProperty raises runs UpdateView, which
          // rebuilds from m_internal_offset_distance, so a stale mouse-tracked value would be
          // previewed otherwise.
          m_internal_offset_distance = value;
          SetProperty(value, ref m_offset_distance);
        }
    }

    public Point3d BasePoint
    {
      get
      {
        // Lazy default: the center of the union of all input bounding boxes is computed once and
        // cached. With no inputs it stays Unset and is tried again on the next read.
        if (Point3d.Unset == m_base_point)
        {
          int count = m_input_meshes.Count;
          if (0 == count)
            return Point3d.Unset;

          // Only the first box uses the accurate bounds (true); the others use the faster,
          // possibly looser ones.
          BoundingBox bbox = m_input_meshes.ElementAt(0).Value.m_mesh.GetBoundingBox(true);
          for (int i = 1; i < count; i++)
          {
            bbox.Union(m_input_meshes.ElementAt(i).Value.m_mesh.GetBoundingBox(false));
          }

          m_base_point = bbox.Center;
        }
        return m_base_point;
      }

      set
      {
        // Assigning Point3d.Unset makes the next read fall back to the bounding-box center.
        SetProperty<Point3d>(value, ref m_base_point);
      }
    }

    public bool BothSides
    {
      get => m_b_both_sides;
      set => SetProperty(value, ref m_b_both_sides);
    }

    public bool Solid
    {
      get => m_b_solid;
      set => SetProperty(value, ref m_b_solid);
    }

    public bool UseVectorLength
    {
      get => m_b_use_vector_length;
      set => SetProperty(value, ref m_b_use_vector_length);
    }

    public bool AverageNormals
    {
      get => m_b_average_normals;
      set => SetProperty(value, ref m_b_average_normals);
    }

    public bool AllowDisjoint
    {
      get => m_b_allow_disjoint;
      set => SetProperty(value, ref m_b_allow_disjoint);
    }

    public bool RealtimePreview
    {
      get => m_b_realtime_preview;
      set => SetProperty(value, ref m_b_realtime_preview);
    }

    public bool DeleteInput
    {
      get => m_b_delete_input;
      set => SetProperty(value, ref m_b_delete_input);
    }

    /// <summary>
    /// Toggles m_flip on the picked meshes, then raises a change for all properties so UpdateView
    /// rebuilds. Highlights are off while picking. A null object list or entry returns Failure at
    /// once, leaving highlights disabled; otherwise the picker's own result is returned.
    /// </summary>
    public Rhino.Commands.Result Flip()
    {
      m_hilights.Enabled = false;
      GetObject go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select meshes", 1920));
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
      GetResult rc = go.GetMultiple(1, 0);

      if (rc == Rhino.Input.GetResult.Object)
      {
        var objrefs = go.Objects();
        if (null == objrefs)
          return Rhino.Commands.Result.Failure;

        for (int i = 0; i < objrefs.Length; i++)
        {
          if (null == objrefs[i])
            return Rhino.Commands.Result.Failure;

          meshset meshref = null;
          // Picked meshes that are not among the inputs are ignored.
          if (!m_input_meshes.TryGetValue(objrefs[i].ObjectId, out meshref))
            continue;

          if (null != meshref)
          {
            meshref.m_flip = !meshref.m_flip;
          }
        }

      }

      // A null property name marks every property changed; the constructor's handler turns this
      // into one UpdateView call.
      RaisePropertyChanged(null);
      m_hilights.Enabled = true;

      return go.CommandResult();
    }

    public void FlipAll()
    {
      m_hilights.Enabled = false;
      int count = m_input_meshes.Count;
      for (int i = 0; i < count; i++)
      {
        // Every input flips, so two calls restore the earlier orientations.
        m_input_meshes.ElementAt(i).Value.m_flip = !m_input_meshes.ElementAt(i).Value.m_flip;
      }

      RaisePropertyChanged(null);
      m_hilights.Enabled = true;
    }

    public int DirectionMethod
    {
      get => m_direction_method;
      set => SetProperty(value, ref m_direction_method);
    }

    public bool BasePointIsMeshVertex
    {
      get => m_base_point_is_mesh_vertex;
      set => SetProperty(value, ref m_base_point_is_mesh_vertex);
    }

    public Vector3d Direction
    {
      get
      {
        // The stored vector wins for method 1, or when the base point is a mesh vertex and normals
        // are not averaged; otherwise the average over all inputs is computed, which is Unset with
        // no inputs.
        if (1 == DirectionMethod || (!AverageNormals && BasePointIsMeshVertex))
        {
          return m_direction; // Custom Direction or Selected Mesh Vertex Normal
        }
        else return GetAveragedNormal();
      }
      set
      {
        // Resets the working copy before SetProperty raises the change, so the rebuild in
        // UpdateView uses the new vector.
        m_internal_direction = value;
        SetProperty<Vector3d>(value, ref m_direction);
      }
    }

    public List<Mesh> GetPositiveMeshes()
    {
      // Returns the live list, not a copy; the next MakeOffsetMeshList clears and refills it.
      return m_positive_offset_meshes;
    }

    public List<Mesh> GetNegativeMeshes()
    {
      return m_negative_offset_meshes;
    }

    /// <summary>
    /// Fields are set directly rather than through the properties, so no change is raised during
    /// construction. The dialog gets a step increment derived from the starting distance, and the
    /// PropertyChanged handler is added last.
    /// </summary>
    public OffsetMeshViewModel(RhinoDoc doc, Dictionary<Guid, meshset> inputMeshes, double offsetDistance,
      bool bBothSides, bool bSolid, bool bDeleteInput,
      int directionMethod, Vector3d direction, bool bUseVectorLength, bool bAverageNormals,
      bool bAllowDisjoint, bool bRealtimePreview)
    {

      m_internal_offset_distance = m_offset_distance = offsetDistance;
      m_b_both_sides = bBothSides;
      m_b_solid = bSolid;
      m_b_delete_input = bDeleteInput;
      m_direction_method = directionMethod;
      m_b_use_vector_length = bUseVectorLength;
      m_internal_direction = m_direction = direction;
      m_b_average_normals = bAverageNormals;
      m_b_allow_disjoint = bAllowDisjoint;
      m_b_realtime_preview = bRealtimePreview;

      m_doc = doc;
      m_input_meshes = inputMeshes;
      int count = m_input_meshes.Count;

      m_positive_offset_meshes = new List<Mesh>(count);
      m_negative_offset_meshes = new List<Mesh>(count);

      m_dlg = new OffsetMeshDlg(ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(m_offset_distance), m_direction_method)
      {
        DataContext = this
      };

      m_dlg.DirectionMethodChanged();

      PropertyChanged += (sender, e) =>
      {
        // From here on each change raised through SetProperty or RaisePropertyChanged rebuilds the
        // offsets and refreshes the highlights.
        UpdateView();
      };
    }

    public Rhino.Commands.Result SetDirection()
    {
      // With bGetDistance false, numbers are not accepted and no line constraint applies, so
      // Success comes only from two picked points, giving the vector from the first to the second.
      Rhino.Commands.Result rc = GetOffsetValues(out double distance, out Vector3d vector, false);

      if (Rhino.Commands.Result.Success == rc)
      {
        Direction = vector;
      }
      return rc;
    }

    /// <summary>
    /// Sums one mesh's vertex normals and caches the unit result on its meshset, so later calls,
    /// including after a flip, reuse it. Example: a flat patch whose n normals are all (0,0,1) sums
    /// to (0,0,n) and unitizes to (0,0,1).
    /// </summary>
    private Vector3d GetAveragedNormal(int index)
    {
      if (Vector3d.Unset != m_input_meshes.ElementAt(index).Value.m_normal_average)
      {
        return m_input_meshes.ElementAt(index).Value.m_normal_average;
      }

      Mesh mesh = m_input_meshes.ElementAt(index).Value.m_mesh;
      Vector3d normal = new Vector3d(0.0, 0.0, 0.0);
      for (int i = 0, j = mesh.Normals.Count; j > i; i++)
      {
        normal += mesh.Normals[i];
      }

      // The fallback to the active construction plane's normal applies only when no active view is
      // missing; without one, the near-zero sum is kept.
      if (Math.Abs(normal.X) < Rhino.RhinoMath.ZeroTolerance && Math.Abs(normal.Y) < Rhino.RhinoMath.ZeroTolerance && Math.Abs(normal.Z) < Rhino.RhinoMath.ZeroTolerance)
      {
        // probably a closed solid mesh whose normals add to (0.0, 0.0, 0.0)
        var view = m_doc.Views.ActiveView;
        if (null != view)
        {
          normal = view.ActiveViewport.ConstructionPlane().Normal;
        }
      }

      normal.Unitize();

      // store normal with mesh
      m_input_meshes.ElementAt(index).Value.m_normal_average = normal;

      return normal;
    }

    /// <summary>
    /// Each mesh contributes its unit averaged normal, so all meshes weigh the same whatever their
    /// vertex count. Example: (0,0,1) and (1,0,0) sum to (1,0,1), which unitizes to about (0.707,
    /// 0, 0.707).
    /// </summary>
    private Vector3d GetAveragedNormal()
    {
      int count = m_input_meshes.Count;
      if (0 == count)
        return Vector3d.Unset;

      Vector3d normal = GetAveragedNormal(0);


      for (int i = 1; i < count; i++)
      {
        normal += GetAveragedNormal(i);
      }

      normal.Unitize();

      return normal;

    }

    /// <summary>
    /// Rebuilds both result lists from the working distance and direction. A flipped mesh uses the
    /// negated distance. The overload that takes a direction is used only for method 1 or
    /// AverageNormals; otherwise the plain Offset moves along vertex normals.
    /// </summary>
    private void MakeOffsetMeshList()
    {
      m_positive_offset_meshes.Clear();
      m_negative_offset_meshes.Clear();

      // A distance within ZeroTolerance of zero leaves both lists empty.
      if (Math.Abs(m_internal_offset_distance) < Rhino.RhinoMath.ZeroTolerance) { return; }

      int count = m_input_meshes.Count;
      bool bBothSides = BothSides;
      bool bSolid = Solid;
      bool bAllowDisjoint = AllowDisjoint;

      for (int i = 0; i < count; i++)
      {
        Mesh mesh = m_input_meshes.ElementAt(i).Value.m_mesh;
        bool bFlip = m_input_meshes.ElementAt(i).Value.m_flip;

        if (null != mesh)
        {
          double distance = bFlip ? -m_internal_offset_distance : m_internal_offset_distance;
          Vector3d direction = 1 == DirectionMethod ? m_internal_direction : GetAveragedNormal(i);
          direction.Unitize();

          Mesh positive_offset_mesh = null;
          // With Solid or AllowDisjoint on, each input yields one combined mesh in the positive
          // list; otherwise a both-sides offset is split across the positive and negative lists.
          if (bSolid || bAllowDisjoint)
          {
            if (!bBothSides)
            {
              if (bSolid)
              {
                // Solidify true closes the offset against the input into one mesh.
                positive_offset_mesh = (DirectionMethod == 1 || AverageNormals) ? mesh.Offset(distance, true, direction) : mesh.Offset(distance, true);
              }
              else
              {
                positive_offset_mesh = (DirectionMethod == 1 || AverageNormals) ? mesh.Offset(distance, false, direction) : mesh.Offset(distance, false);
                // Without Solid, the input's faces are appended to the offset, giving one mesh
                // made of two unconnected parts.
                positive_offset_mesh?.Append(m_input_meshes.ElementAt(i).Value.m_mesh);
              }
            }
            else //bBothSides
            {
              // Both sides: the first offset goes to +distance, then that result is offset by
              // −2×distance to reach the far side. Example: a distance of 2 puts the first at +2
              // and the second at 2 − 4 = −2 from the input.
              positive_offset_mesh = (DirectionMethod == 1 || AverageNormals) ? mesh.Offset(distance, false, direction) : mesh.Offset(distance, false);

              if (bSolid)
              {
                // Solidifying the second offset yields one closed shell spanning both sides, and
                // it replaces the first result.
                Mesh negativeMesh = (DirectionMethod == 1 || AverageNormals) ? positive_offset_mesh?.Offset(-2.0 * distance, true, direction) : positive_offset_mesh?.Offset(-2.0 * distance, true);
                positive_offset_mesh = negativeMesh;
              }
              else
              {
                Mesh negativeMesh = (DirectionMethod == 1 || AverageNormals) ? positive_offset_mesh?.Offset(-2.0 * distance, false, direction) : positive_offset_mesh?.Offset(-2.0 * distance, false);
                // A failed first offset also makes negativeMesh null through the ?. chain, so
                // Append is never called on null.
                if (null != negativeMesh)
                  positive_offset_mesh.Append(negativeMesh);
              }
            }
          }
          else
          {
            if (!bBothSides)
            {
              positive_offset_mesh = (1 == DirectionMethod || AverageNormals) ? mesh.Offset(distance, false, direction) : mesh.Offset(distance, false);
            }
            else
            {
              positive_offset_mesh = (1 == DirectionMethod || AverageNormals) ? mesh.Offset(distance, false, direction) : mesh.Offset(distance, false);
              Mesh negativeMesh = (1 == DirectionMethod || AverageNormals) ? positive_offset_mesh?.Offset(-2.0 * distance, false, direction) : positive_offset_mesh?.Offset(-2.0 * distance, false);

              if (null != negativeMesh)
              {
                // Flipped inputs get the far-side result reversed too, matching the flip applied
                // to the positive result below.
                if (bFlip) negativeMesh.Flip(true, true, true);
                m_negative_offset_meshes.Add(negativeMesh);
              }
            }
          }

          if (null != positive_offset_mesh)
          {
            // Solid results keep the orientation Offset gave them.
            if (bFlip && !bSolid)
              positive_offset_mesh.Flip(true, true, true);

            m_positive_offset_meshes.Add(positive_offset_mesh);
          }
        }
      }

      RhinoApp.WriteLine("\n");
    }

    /// <summary>
    /// Runs on every property change. With realtime preview off and method 1 active, it returns
    /// with highlights disabled and nothing rebuilt. Otherwise the positive and negative lists go
    /// to m_hilights with different flags, and then the views redraw.
    /// </summary>
    public void UpdateView()
    {
      m_doc.Objects.UnselectAll();
      m_hilights.Enabled = false;

      if (!m_b_realtime_preview && DirectionMethod == 1) // DirectionMethod 1 = user selected, so don't recalculate realtime
      {
        return;
      }

      MakeOffsetMeshList();
      m_hilights.SetHiLightMeshes(m_positive_offset_meshes, true);
      m_hilights.SetHiLightMeshes(m_negative_offset_meshes, false);
      m_hilights.Enabled = true;

      m_doc.Views.Redraw();
    }

    public Rhino.Commands.Result Dialog()
    {
      var dlg = new CommandDialog
      {
        Title = Localization.LocalizeString("Offset Mesh", 362),
        Content = m_dlg,
        DefaultButton = { Text = Rhino.Runtime.HostUtils.RunningOnOSX ? Localization.LocalizeString("Offset", 383) : Localization.LocalizeString("OK", 1921) }
      };

      // Shows the dialog semi-modally over the main window. After it closes, highlights are
      // switched off and the views redraw whatever the result.
      var res = dlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
      m_hilights.Enabled = false;
      m_doc.Views.Redraw();
      return res;
    }

    /// <summary>
    /// Attached only while a base point exists. With realtime preview or method 1, the working
    /// distance becomes the cursor's distance from BasePoint, and the direction change is raised so
    /// UpdateView runs. Otherwise only the working direction is updated, without any notification.
    /// </summary>
    private void Gp_MouseMove(object sender, GetPointMouseEventArgs e)
    {
      if (m_b_realtime_preview || 1 == DirectionMethod)
      {
        m_internal_offset_distance = e.Point.DistanceTo(BasePoint);
        if(DirectionMethod == 0)
        {
          // The line parameter is negative behind the base point and positive ahead of it.
          // Example: base (0,0,0), direction (0,0,1) and cursor (0,0,−3) give −3, so with averaged
          // normals the distance becomes −3. Without averaging the rule is reversed, and a cursor
          // at +3 gives −3.
          double distanceFromBase = m_constraint_line.ClosestParameter(e.Point);
          if (AverageNormals)
          {
            if(distanceFromBase < 0.0)
            {
              m_internal_offset_distance = -m_internal_offset_distance;
            }
          }
          else if (distanceFromBase > 0.0)
          {
            m_internal_offset_distance = -m_internal_offset_distance;
          }

        }

        // The explicit name only labels the notification; the constructor's handler ignores it, so
        // the preview still rebuilds.
        SetProperty<Vector3d>(e.Point - BasePoint, ref m_internal_direction, "Gp_MouseMove");
      }
      else
      {
        m_internal_direction = e.Point - BasePoint;
      }
    }

    /// <summary>
    /// Asks for a base point and a second point. With bGetDistance it returns their distance along
    /// the current direction; otherwise it returns the vector from the base point to the second
    /// point. A typed number returns at once as the distance.
    /// </summary>
    private Rhino.Commands.Result GetOffsetValues(out double distance, out Vector3d direction, bool bGetDistance = true)
    {
      // The outputs start at the current values and are returned unchanged on Cancel.
      distance = OffsetDistance;
      direction = Direction;

      Point3d basePoint = BasePoint;
      Point3d secondPoint = Point3d.Unset;
      var gp = new GetPoint();

      if (bGetDistance)
      {
        gp.SetDefaultNumber(OffsetDistance);
        gp.AcceptNumber(true, true);
        // In distance mode the pick slides along the current direction from the base point.
        gp.Constrain(new Line(basePoint, direction));
      }
      gp.AddOption(Localization.LocalizeCommandOptionName("SetBasePoint", 1936));
      gp.AcceptNothing(true);
      int i = 0;
      var rc = GetResult.Option;
      // Loops until a second point is picked. The option restarts from the base point, and any
      // other result, such as Enter or Escape, ends the loop with Cancel.
      while ((rc == GetResult.Option || rc == GetResult.Point) && secondPoint == Point3d.Unset)
      {
        if (Point3d.Unset == basePoint)
        {
          gp.SetCommandPrompt(Localization.LocalizeString("Set base point", 1922)); // no drawline
        }
        else
        {
          if (bGetDistance)
          {
            gp.SetCommandPrompt(Localization.LocalizeString("Second distance point", 364));
          }
          else
          {
            gp.SetCommandPrompt(Localization.LocalizeString("Second direction point", 1923));
          }

          gp.DrawLineFromPoint(basePoint, true);
        }

        if (Point3d.Unset != basePoint)
        {
          // The handler is attached only for the second pick and removed after each Get, so it
          // never outlives a prompt.
          gp.MouseMove += Gp_MouseMove;
        }

        rc = gp.Get();
        gp.MouseMove -= Gp_MouseMove;

        if (rc == GetResult.Number)
        {
          distance = gp.Number();
          return Rhino.Commands.Result.Success;
        }

        if (rc == GetResult.Option)
        {
          basePoint = Point3d.Unset;
          m_doc.Views.Redraw();
          continue;
        }

        if (rc != GetResult.Point)
          break;

        if (Point3d.Unset == basePoint)
        {
          // Assigning through the BasePoint property raises a change, which rebuilds the preview;
          // the line constraint is then renewed at the new base.
          BasePoint = basePoint = gp.Point();
          if (bGetDistance)
          {
            gp.Constrain(new Line(basePoint, direction));
          }
        }
        else
        {
          secondPoint = gp.Point();
        }

        i++;
      }

      if (Point3d.Unset != basePoint && Point3d.Unset != secondPoint)
      {
        if (bGetDistance)
        {
          // This plain point distance is never negative, whichever side the second point lies on.
          distance = basePoint.DistanceTo(secondPoint);
        }
        else
        {
          // This vector points from the base point to the second point, as the vector
          // Gp_MouseMove tracks.
          direction = secondPoint - basePoint;
        }
        return Rhino.Commands.Result.Success;
      }

      return Rhino.Commands.Result.Cancel;
    }

    /// <summary>
    /// Each pass builds a new GetPoint whose prompt, constraints and options match the current
    /// state, then handles one result. Options update properties, a number sets the working
    /// distance, and points set the base and second point. The loop ends on a repeated number, a
    /// second point, Enter or Escape. On Success the working values are committed and the lists
    /// rebuilt; highlights are then switched off.
    /// </summary>
    public Rhino.Commands.Result CommandLine(bool bShowOptions = true)
    {
      var list = new List<LocalizeStringPair>()
          {
              Localization.LocalizeCommandOptionValue("UseVertexNormals", 1941),
              Localization.LocalizeCommandOptionValue("UserSelectedDirection", 1942)
          };
      bool bVecLengthDisabled = false;
      double distance, prevDistance;
      distance = prevDistance = OffsetDistance;
      Vector3d direction = Direction;
      Point3d basePoint = BasePoint;
      Point3d secondPoint = Point3d.Unset;
      var rc = Rhino.Commands.Result.Success;
      var res = GetResult.Option;
      var yes = Localization.LocalizeCommandOptionName("Yes", 294);
      var no = Localization.LocalizeCommandOptionValue("No", 424);
      while (res == GetResult.Option || res == GetResult.Point || res == GetResult.Number)
      {
        // The toggles and indices are recreated on each pass. The indices start at −1, so an
        // option not added in this pass can never match gp.Option().Index.
        OptionToggle offsetBothSidesOption = null,
                     offsetSolidOption = null,
                     offsetDeleteInputOption = null,
                     offsetAllowDisjointOption = null,
                     cancelOrAverageNormals = null,
                     realtimeViewOption = null, // realtime view option
                     offsetVecLengthOption = null; // offset using only vector length

        int deleteInputIndex = -1,
            solidOptionIndex = -1,
            bothSidesOptionIndex = -1,
            allowDisjointOptionIndex = -1,
            flipIndex = -1,
            flipAllIndex = -1,
            offsetDirectionMethodIndex = -1,
            offsetCancelOrAverageNormalsIndex = -1,
            offsetRealtimeViewOptionIndex = -1,
            offsetVecLengthOptionIndex = -1,
            offsetSetBasePointOptionIndex = -1;

        var gp = new GetPoint();
        gp.AcceptNumber(true, false);
        // Without a base point only that point is asked for, with no options and the highlights
        // off.
        if (Point3d.Unset == basePoint)
        {
          gp.EnableDrawLineFromPoint(false);
          m_hilights.Enabled = false;
          m_doc.Views.Redraw();
          gp.SetCommandPrompt(Localization.LocalizeString("Set base point", 1924));
        }
        else
        {
          gp.EnableDrawLineFromPoint(true);
          gp.DrawLineFromPoint(basePoint, true);

          gp.SetDefaultNumber(distance);

          // Keep distance locked if the user enters a preferred vector length.
          if (bVecLengthDisabled || (!UseVectorLength && 1 == DirectionMethod))
          {
            // Method 1 without UseVectorLength also locks the distance, so the cursor then sets
            // only the direction.
            gp.ConstrainDistanceFromBasePoint(distance);
          }

          offsetSetBasePointOptionIndex = gp.AddOption(Localization.LocalizeCommandOptionName("SetBasePoint", 1937));
          gp.AcceptNothing(true);

          if (DirectionMethod == 0)
          {
            gp.AcceptNumber(true, true);
            // Kept in the field so Gp_MouseMove can sign the distance against the same line.
            m_constraint_line = new Line(basePoint, direction);
            gp.Constrain(m_constraint_line);
            gp.SetCommandPrompt(Localization.LocalizeString("Offset distance", 365));
          }
          else if (1 == DirectionMethod)
          {
            if (UseVectorLength && !bVecLengthDisabled)
            {
              gp.SetCommandPrompt(Localization.LocalizeString("Offset direction and distance", 1925));
            }
            else
            {
              gp.SetCommandPrompt(Localization.LocalizeString("Offset direction", 1926));
            }
          }

          if (bShowOptions)
          {
            // The list index equals the direction method: 0 for vertex normals, 1 for a
            // user-selected direction.
            offsetDirectionMethodIndex = gp.AddOptionList(Localization.LocalizeCommandOptionName("DirectionMethod", 1938), list, DirectionMethod);

            cancelOrAverageNormals = new OptionToggle(AverageNormals, no, yes);
            offsetVecLengthOption = new OptionToggle(UseVectorLength, no, yes);

            // Only the options that apply to the method are offered: AverageNormals, Flip and
            // FlipAll for normals, and UseVectorLength for a picked direction.
            if (DirectionMethod == 0)
            {
              offsetCancelOrAverageNormalsIndex = gp.AddOptionToggle(Localization.LocalizeString("AverageNormals", 1927), ref cancelOrAverageNormals);
            }
            else if (1 == DirectionMethod)
            {
              offsetVecLengthOptionIndex = gp.AddOptionToggle(Localization.LocalizeString("UseVectorLength", 1928), ref offsetVecLengthOption);
            }

            if (DirectionMethod == 0)
            {
              flipIndex = gp.AddOption(Localization.LocalizeCommandOptionName("Flip", 247));
              flipAllIndex = gp.AddOption(Localization.LocalizeString("FlipAll", 1929));
            }

            offsetDeleteInputOption = new OptionToggle(DeleteInput, no, yes);
            deleteInputIndex = gp.AddOptionToggle(Localization.LocalizeCommandOptionName("DeleteInput", 298), ref offsetDeleteInputOption);

            offsetSolidOption = new OptionToggle(Solid, no, yes);
            solidOptionIndex = gp.AddOptionToggle(Localization.LocalizeCommandOptionName("Solid", 299), ref offsetSolidOption);

            offsetBothSidesOption = new OptionToggle(BothSides, no, yes);
            bothSidesOptionIndex = gp.AddOptionToggle(Localization.LocalizeCommandOptionName("BothSides", 300), ref offsetBothSidesOption);

            offsetAllowDisjointOption = new OptionToggle(AllowDisjoint, no, yes);
            allowDisjointOptionIndex = gp.AddOptionToggle(Localization.LocalizeCommandOptionName("AllowDisjoint", 1939), ref offsetAllowDisjointOption);

            realtimeViewOption = new OptionToggle(RealtimePreview, no, yes);
            offsetRealtimeViewOptionIndex = gp.AddOptionToggle(Localization.LocalizeCommandOptionName("DynamicPreview", 1940), ref realtimeViewOption);
          }
        }

        if (Point3d.Unset != basePoint)
        {
          gp.MouseMove += Gp_MouseMove;
        }

        res = gp.Get();
        rc = gp.CommandResult();
        gp.MouseMove -= Gp_MouseMove;

        if (res == GetResult.Option && null != gp.Option())
        {
          // Each branch sets a property through its setter, so the change rebuilds the preview
          // before the next pass.
          if (offsetSetBasePointOptionIndex == gp.Option().Index)
          {
            basePoint = Point3d.Unset;
          }
          else if (offsetDirectionMethodIndex == gp.Option().Index)
          {
            DirectionMethod = gp.Option().CurrentListOptionIndex;
            if (DirectionMethod == 0)
            {
              // The local direction only feeds the next pass's constraint line; the vector
              // committed at the end is m_internal_direction.
              direction = Direction; // get up to date direction from normals
            }
          }
          else if (flipIndex == gp.Option().Index)
          {
            Flip();
          }
          else if (flipAllIndex == gp.Option().Index)
          {
            FlipAll();
          }
          else if (deleteInputIndex == gp.Option().Index &&
                   null != offsetDeleteInputOption)
          {
            DeleteInput = offsetDeleteInputOption.CurrentValue;
          }
          else if (solidOptionIndex == gp.Option().Index &&
              null != offsetSolidOption)
          {
            Solid = offsetSolidOption.CurrentValue;
          }
          else if (bothSidesOptionIndex == gp.Option().Index &&
                   null != offsetBothSidesOption)
          {
            BothSides = offsetBothSidesOption.CurrentValue;
          }
          else if (offsetRealtimeViewOptionIndex == gp.Option().Index &&
                   null != realtimeViewOption)
          {
            RealtimePreview = realtimeViewOption.CurrentValue;
          }
          else if (offsetCancelOrAverageNormalsIndex == gp.Option().Index &&
                   null != cancelOrAverageNormals)
          {
            AverageNormals = cancelOrAverageNormals.CurrentValue;

            if (AverageNormals)
            {
              direction = Direction;
            }
          }
          else if (allowDisjointOptionIndex == gp.Option().Index &&
                   null != offsetAllowDisjointOption)
          {
            AllowDisjoint = offsetAllowDisjointOption.CurrentValue;
          }
          else if (offsetVecLengthOptionIndex == gp.Option().Index &&
                   null != offsetVecLengthOption)
          {
            UseVectorLength = offsetVecLengthOption.CurrentValue;

            // Turning it off restores the last typed distance; turning it on releases the lock
            // that a typed number set.
            if (!UseVectorLength)
            {
              m_internal_offset_distance = distance = prevDistance;
            }
            else bVecLengthDisabled = false;
          }
        }
        else if (res == GetResult.Number)
        {
          distance = gp.Number();
          // Typing the value in effect again confirms it. Example: with 2.0 in effect, entering
          // 2.5 locks 2.5 and prompts again, and entering 2.5 a second time ends the loop. Typing
          // the starting distance ends the loop at once.
          if (RhinoMath.ZeroTolerance > Math.Abs(prevDistance - distance))
          {
            SetProperty(distance, ref m_internal_offset_distance);
            break;
          }

          prevDistance = distance;
          SetProperty(distance, ref m_internal_offset_distance);
          // A typed distance overrides the vector length, and bVecLengthDisabled keeps the
          // distance locked from the next pass on.
          UseVectorLength = false;
          bVecLengthDisabled = true;
        }
        else if (res == GetResult.Point)
        {
          if (Point3d.Unset == basePoint)
          {
            BasePoint = basePoint = gp.Point();
            Vector3d topVertexAveragedNormals;
            // For vertex normals without averaging, a base point snapped to a mesh vertex takes
            // that vertex's combined normal as the constraint direction. A failed lookup or a zero
            // vector keeps the previous direction.
            if (DirectionMethod == 0 && !AverageNormals && GetTopVertexAveragedNormal(gp.PointOnObject(), out topVertexAveragedNormals) && Vector3d.Zero != topVertexAveragedNormals)
            {
              direction = topVertexAveragedNormals;
            }
          }
          else if (Point3d.Unset == secondPoint)
          {
            secondPoint = gp.Point();
          }

          if (!(Point3d.Unset != basePoint && Point3d.Unset != secondPoint))
            continue; // prompt second point (direction vector or distance)

          // success, both our inputs have been gathered (base and 2nd pt)
          break;
        }
        else if (res == GetResult.Nothing || res == GetResult.Cancel)
          break;
      }


      if (rc == Rhino.Commands.Result.Success)
      {
        // rc is the command result of the last Get. Each assignment raises a change that rebuilds
        // the preview, and the list is built once more after them.
        OffsetDistance = m_internal_offset_distance;
        Direction = m_internal_direction;
        MakeOffsetMeshList();
      }

      m_hilights.Enabled = false;
      m_doc.Views.Redraw();

      return rc;
    }

    /// <summary>
    /// Sums the normals of all mesh vertices that share the picked topology vertex, where faces
    /// meet with split normals, then unitizes the sum. Returns false for no object, a pick that is
    /// not a vertex, normals that are not per vertex, or a zero sum. Example: box-corner normals
    /// (1,0,0), (0,1,0) and (0,0,1) give about (0.577, 0.577, 0.577).
    /// </summary>
    private bool GetTopVertexAveragedNormal(ObjRef objref, out Vector3d vector)
    {
      vector = Vector3d.Zero;
      if (null == objref)
        return false;

      var compind = objref.GeometryComponentIndex;
      var mesh = objref.Mesh();
      int topVertexIndex = -1;
      if (null == mesh || (ComponentIndexType.MeshTopologyVertex != compind.ComponentIndexType && ComponentIndexType.MeshVertex != compind.ComponentIndexType))
        return false;

      if (ComponentIndexType.MeshTopologyVertex == compind.ComponentIndexType)
        topVertexIndex = compind.Index;
      else
      {
        // A mesh-vertex pick is mapped to its topology vertex so that all coincident vertices are
        // included.
        topVertexIndex = mesh.TopologyVertices.TopologyVertexIndex(compind.Index);
      }

      // Normals are indexed by mesh vertex, so a differing count would misalign the lookup below.
      if (-1 == topVertexIndex || mesh.Vertices.Count != mesh.Normals.Count)
        return false;

      Vector3d topNormal = Vector3d.Zero;
      var vertexIndexList = mesh.TopologyVertices.MeshVertexIndices(topVertexIndex);
      for (int i = 0; i < vertexIndexList.Length; i++)
      {
        topNormal += mesh.Normals[vertexIndexList[i]];
      }

      if (!topNormal.Unitize())
        return false;

      vector = topNormal;
      return true;
    }
  }
}
