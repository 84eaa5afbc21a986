/*
 * Squishes a picked 3-D surface or mesh with Squisher, carrying chosen curves, points, point
 * clouds and text dots onto the result, then reports the area change and per-edge stretch
 * statistics. Split seams, preserve boundary, deformation, material, outside and decorate options
 * are offered on both selection prompts in interactive mode. They are offered again in a separate
 * prompt when the picks were preselected or the command runs scripted. They are read from and
 * written back to the command's persistent Settings. The last deformation entry opens
 * GetCustomOptionsSetter, which edits one of three coefficient sets kept in child settings Custom0
 * to Custom2 and maps the choice to deformation values 5 to 7. With Decorate on, colored dots and
 * text dots mark changed edges on both meshes, and ErrPt keeps the ten largest changes.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

#region test squish

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestSquishCSCommand : Command
  {
    #region errpt
    /// <summary>
    /// One edge's midpoints on the 2-D mesh (P2) and 3-D mesh (P3), its signed percent change d and
    /// absolute change e; ordering uses e only, so Array.Sort puts the smallest change first.
    /// </summary>
    private struct ErrPt : System.IComparable<ErrPt>, System.IComparable
    {
      public Point3d P2, P3;
      public double d, e;

      #region IComparable

      public int CompareTo(ErrPt other)
      {
        var v = e - other.e;
        if (v < 0)
          return -1;
        if (v > 0)
          return 1;
        return 0;
      }

      /// <summary>
      /// Non-generic form: null sorts before any value and a non-ErrPt compares equal.
      /// </summary>
      public int CompareTo(object obj)
      {
        if (obj == null)
          return 1;
        if (!(obj is ErrPt))
          return 0;
        return CompareTo((ErrPt) obj);
      }

      #endregion
    }
    #endregion

    #region public
    /// <summary>
    /// Static so TestSquishBackCS can name this command in its message without an instance.
    /// </summary>
    public static string EnglishCommandName => "TestSquishCS";

    public override string EnglishName
    {
      get { return EnglishCommandName; }
    }
    #endregion

    #region private run

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      Squisher squisher = new Squisher();
      SquishParameters sp = new SquishParameters();

      // Set up options
      OptionToggle splitseams = new OptionToggle(Settings.GetBool("SplitSeams", !sp.PreserveTopology), "No", "Yes");
      // Each toggle's saved value falls back to a default; for Material true shows Rigid and
      // selects PhysicalStress below, and for Outside true shows Down and flips the result.
      OptionToggle preserveboundary = new OptionToggle(Settings.GetBool("PreserveBoundary", false), "No", "Yes");
      OptionToggle floppy = new OptionToggle(Settings.GetBool("Material", sp.Algorithm == SquishFlatteningAlgorithm.PhysicalStress), "Floppy", "Rigid");
      OptionToggle up = new OptionToggle(Settings.GetBool("Outside", false), "Up", "Down");
      OptionToggle decorate = new OptionToggle(Settings.GetBool("Decorate", false), "No", "Yes");

      // deformation_index is the option index from AddOptionList on the current prompt, -1 until
      // one is added; deformation_value is the chosen position 0 to 7, saved under Deformation.
      int deformation_index = -1, deformation_value = Settings.GetInteger("Deformation", 0);
      // Positions 0 to 4 are presets, 5 to 7 pick stored custom sets A to C, and 8 opens the
      // custom editor instead of being stored.
      string[] deformation_list =
      {
        "Free",
        "StretchMostly",
        "StretchOnly",
        "CompressMostly",
        "CompressOnly",
        "CustomA",
        "CustomB",
        "CustomC",
        "CustomSetup"
      };

      // Stays true only while every pick was preselected; then, or in scripted mode, a separate
      // options prompt runs after selection.
      bool preSelectObjects = true;

      RhinoObject prompted_object = null;
      Surface srf = null;
      Mesh mesh = null;
      for (; ; )
      {
        GetObject go = new GetObject();
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Mesh;
        go.SetCommandPrompt("Select 3-D shape surface or mesh");
        if (mode == RunMode.Interactive)
        {
          go.AddOptionToggle("SplitSeams", ref splitseams);
          go.AddOptionToggle("PreserveBoundary", ref preserveboundary);
          // The index is re-read each pass because each pass builds a new GetObject with its own
          // option numbering.
          deformation_index = go.AddOptionList("Deformation", deformation_list, deformation_value);
          go.AddOptionToggle("Material", ref floppy);
          go.AddOptionToggle("Outside", ref up);
          go.AddOptionToggle("Decorate", ref decorate);
        }
        GetResult get_rc = go.Get();
        // Only Cancel ends the command here; other results, such as Nothing, simply repeat the
        // prompt.
        if (get_rc == GetResult.Cancel)
          return Result.Cancel;

        if (get_rc == GetResult.Option)
        {
          var op = go.Option();
          if (null == op)
            return Result.Failure;
          if (op.Index == deformation_index)
          {
            // GetCustomOptionsSetter changes deformation_value only when it finishes, so an
            // abandoned edit keeps the previous choice.
            switch (op.CurrentListOptionIndex)
            {
              case 0:
              case 1:
              case 2:
              case 3:
              case 4:
              case 5:
              case 6:
              case 7:
                deformation_value = op.CurrentListOptionIndex;
                break;
              case 8:
                // custom setup
                GetCustomOptionsSetter(ref deformation_value);
                break;
              default:
                deformation_value = 0;
                break;
            }
          }
          // Re-prompts with a fresh GetObject so the changed values are shown.
          continue;
        }
        if (get_rc == GetResult.Object)
        {
          if (!go.ObjectsWerePreselected)
            preSelectObjects = false;
          var objref = go.Object(0);
          prompted_object = objref.Object();
          if (null == prompted_object)
            return Result.Failure;
          // Tries a surface, then a mesh, then the face of a single-face brep; a brep with, say,
          // three faces fails the command.
          srf = objref.Surface();
          if (null == srf)
          {
            mesh = objref.Mesh();
            if (null == mesh)
            {
              var brep = objref.Brep();
              if (null != brep && 1 == brep.Faces.Count)
                srf = brep.Faces[0];
              else
                return Result.Failure;
            }
          }
          break;
        }
      }


      List<GeometryBase> curves = new List<GeometryBase>();
      List<ObjectAttributes> attrs = new List<ObjectAttributes>();

      GetObject go_curves;
      for (; ; )
      {
        go_curves = new GetObject();
        go_curves.SetCommandPrompt("Select curves or points on 3-D shape");
        if (mode == RunMode.Interactive)
        {
          go_curves.AddOptionToggle("SplitSeams", ref splitseams);
          go_curves.AddOptionToggle("PreserveBoundary", ref preserveboundary);
          deformation_index = go_curves.AddOptionList("Deformation", deformation_list, deformation_value);
          go_curves.AddOptionToggle("Material", ref floppy);
          go_curves.AddOptionToggle("Outside", ref up);
          go_curves.AddOptionToggle("Decorate", ref decorate);
        }
        // Lets the user press Enter without marks, in which case only the shape is squished.
        go_curves.AcceptNothing(true);
        go_curves.GeometryFilter = Rhino.DocObjects.ObjectType.Point | Rhino.DocObjects.ObjectType.PointSet | Rhino.DocObjects.ObjectType.Curve | Rhino.DocObjects.ObjectType.TextDot;
        go_curves.GetMultiple(1, 0);
        if (go_curves.CommandResult() != Result.Success)
          return go_curves.CommandResult();

        // Enter here means the options were seen on this prompt, so the later options prompt is
        // skipped in interactive mode.
        if (go_curves.Result() == GetResult.Nothing)
          preSelectObjects = false;

        // Objects and Nothing both leave the loop; only option changes repeat it.
        if (go_curves.Result() != GetResult.Option)
          break;

        var op = go_curves.Option();
        if (null != op)
        {
          if (op.Index == deformation_index)
          {
            switch (op.CurrentListOptionIndex)
            {
              case 0:
              case 1:
              case 2:
              case 3:
              case 4:
              case 5:
              case 6:
              case 7:
                deformation_value = op.CurrentListOptionIndex;
                break;
              case 8:
                // custom setup
                GetCustomOptionsSetter(ref deformation_value);
                break;
              default:
                deformation_value = 0;
                break;
            }
          }
        }
      }

      if (go_curves.Result() == GetResult.Object)
      {
        curves.Capacity = go_curves.ObjectCount;
        for (int i = 0; i < go_curves.ObjectCount; i++)
        {
          var objref = go_curves.Object(i);

          // The object type is checked, but the whole geometry is stored; each kept mark appends
          // one entry to curves and one to attrs.
          if (null == objref.Curve() && null == objref.Point() && null == objref.PointCloud() && null == objref.TextDot())
            continue;

          var g = objref.Geometry();
          if (null == g)
            continue;

          ObjectAttributes attr = null;
          curves.Add(g);

          // Reuses prompted_object, so after this loop it holds the last mark's object, not the
          // shape.
          prompted_object = objref.Object();
          if (null != prompted_object)
          {
            attr = prompted_object.Attributes;
            if (null != attr)
              attr.ObjectId = System.Guid.Empty;
          }

          attrs.Add(attr);
        }

        if (!go_curves.ObjectsWerePreselected)
          preSelectObjects = false;
      }

      // Offers the options until Enter; needed for preselected or scripted runs where the
      // selection prompts showed none.
      while (preSelectObjects || mode != RunMode.Interactive)
      {
        GetOption getDialog = new GetOption();
        getDialog.SetCommandPrompt("Squishing options");
        getDialog.AddOptionToggle("SplitSeams", ref splitseams);
        getDialog.AddOptionToggle("PreserveBoundary", ref preserveboundary);
        deformation_index = getDialog.AddOptionList("Deformation", deformation_list, deformation_value);
        getDialog.AddOptionToggle("Material", ref floppy);
        getDialog.AddOptionToggle("Outside", ref up);
        getDialog.AddOptionToggle("Decorate", ref decorate);
        getDialog.AcceptNothing(true);
        getDialog.Get();
        if (getDialog.CommandResult() != Result.Success)
          return getDialog.CommandResult();

        if (getDialog.Result() != GetResult.Option)
          break;

        var op = getDialog.Option();
        if (null != op && op.Index == deformation_index)
        {
          switch (op.CurrentListOptionIndex)
          {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
              deformation_value = op.CurrentListOptionIndex;
              break;
            case 8:
              // custom setup
              GetCustomOptionsSetter(ref deformation_value);
              break;
            default:
              deformation_value = 0;
              break;
          }
        }
      }

      // SplitSeams set to Yes means topology is not preserved.
      sp.PreserveTopology = !splitseams.CurrentValue;
      sp.Algorithm = floppy.CurrentValue ? SquishFlatteningAlgorithm.PhysicalStress : SquishFlatteningAlgorithm.Geometric;
      // Coefficients stay 1.0 for presets or a missing child; value 6, for example, reads child
      // Custom1, the CustomB set.
      double boundaryStretchC = 1.0, boundaryCompressC = 1.0, interiorStretchC = 1.0, interiorCompressC = 1.0;
      if (deformation_value >= 5)
      {
        PersistentSettings child;
        if (Settings.TryGetChild(string.Format("Custom{0}", deformation_value - 5), out child))
        {
          boundaryStretchC = child.GetDouble("BoundaryStretchC", 1.0);
          boundaryCompressC = child.GetDouble("BoundaryCompressC", 1.0);
          interiorStretchC = child.GetDouble("InteriorStretchC", 1.0);
          interiorCompressC = child.GetDouble("InteriorCompressC", 1.0);
        }
      }
      // Values above 5 are clamped to 5, so every custom set is passed as deformation 5 with its
      // own coefficients; for example, 7 becomes 5 with Custom2's numbers.
      sp.SetDeformation((SquishDeformation)(deformation_value > 5 ? 5 : deformation_value), preserveboundary.CurrentValue, boundaryStretchC, boundaryCompressC, interiorStretchC, interiorCompressC);
      sp.SaveMapping = true; // for getting 2D geometry later


      // curves is never null; with no marks no output list is passed, otherwise an empty list
      // sized for one entry per mark.
      var squished_curves = (curves != null && curves.Count > 0) ? new List<GeometryBase>(curves.Count) : null;

      Brep result = null;
      Mesh mesh_result = null;
      if (null != srf)
      {
        result = squisher.SquishSurface(sp, srf, curves, squished_curves);
        if (null != result)
        {
          // Outside set to Down reverses the result's orientation before it is added.
          if (up.CurrentValue)
            result.Flip();
          doc.Objects.AddBrep(result);
        }
      }
      else if (null != mesh)
      {
        mesh_result = squisher.SquishMesh(sp, mesh, curves, squished_curves);
        if (null != mesh_result)
        {
          if (up.CurrentValue)
            mesh_result.Flip(true, true, true, true);
          doc.Objects.AddMesh(mesh_result);
        }
      }

      // attrs[i] is used for the i-th output, matching it to the i-th kept mark; null outputs are
      // skipped.
      if (null != squished_curves)
      {
        for (int i = 0; i < squished_curves.Count; i++)
        {
          GeometryBase c = squished_curves[i];
          if (null == c)
            continue;
          ObjectAttributes a = attrs[i];
          if (null == a)
            a = doc.CreateDefaultAttributes();
          doc.Objects.Add(c, a);
        }
      }

      // Any of these may be null, which skips the matching report below.
      var mesh2d = squisher.Get2dMesh();
      var mesh3d = squisher.Get3dMesh();
      var mesh2d_edges = squisher.GetMesh2dEdges();
      var mesh3d_edges = squisher.GetMesh3dEdges();
      if (null != mesh2d && null != mesh3d)
      {
        double a2 = 0, a3 = 0;
        var amp2d = AreaMassProperties.Compute(mesh2d, true, false, false, false);
        var amp3d = AreaMassProperties.Compute(mesh3d, true, false, false, false);
        if (null != amp2d)
          a2 = amp2d.Area;
        if (null != amp3d)
          a3 = amp3d.Area;
	      
        if (a3 > 0 && a2 > 0)
        {
          RhinoApp.Write("Area: ");
          // Percent change relative to the 3-D area: a3 = 100, a2 = 98 gives v = 2, printed as
          // expands 2.000; values within 0.001 print unchanged.
          double v = 100.0 * (a3 - a2) / a3;
          if (v >= 0.001)
            RhinoApp.WriteLine("expands {0:F3} (3d area is larger)", v);
          else if (v <= -0.001)
            RhinoApp.WriteLine("contracts {0:F3} (3d area is smaller)", -v);
          else
            RhinoApp.WriteLine("unchanged");
        }
      }

      bool decorate_edges = decorate.CurrentValue;
      // Edges are paired by index, so the two arrays must be the same length.
      if (null != mesh2d_edges && null != mesh3d_edges && mesh2d_edges.Length == mesh3d_edges.Length)
      {
        int _comp_count = 0, _exp_count = 0;
        double _comp_val = 0, _exp_val = 0;
        double _comp_val_v = 0, _exp_val_v = 0;
        // Ten zeroed slots kept in ascending order of e, so slot 0 is always the smallest recorded
        // change and the one replaced.
        ErrPt[] _err_pts = new ErrPt[10];

        // Decoration dots
        Rhino.Geometry.PointCloud _dots_comp_2 = new Rhino.Geometry.PointCloud(), _dots_exp_2 = new Rhino.Geometry.PointCloud();
        Rhino.Geometry.PointCloud _dots_comp_3 = new Rhino.Geometry.PointCloud(), _dots_exp_3 = new Rhino.Geometry.PointCloud();

        var red_attr = doc.CreateDefaultAttributes();
        var green_attr = red_attr.Duplicate();
        red_attr.ObjectColor = System.Drawing.Color.FromArgb(255, 255, 0, 0);
        red_attr.ColorSource = ObjectColorSource.ColorFromObject;
        green_attr.ObjectColor = System.Drawing.Color.FromArgb(255, 0, 255, 0);
        green_attr.ColorSource = ObjectColorSource.ColorFromObject;

        int _count = mesh2d_edges.Length;
        for (int i = 0; i < _count; i++)
        {
          var l2 = mesh2d_edges[i];
          var l3 = mesh3d_edges[i];
          double length_2d = l2.Length;
          double length_3d = l3.Length;
          // Percent change relative to the 3-D length: a 3-D edge of 10 and 2-D edge of 10.5 gives
          // -5 (compression); 9.5 gives 5 (expansion).
          double r = 100.0 * (length_3d - length_2d) / length_3d;
          // Changes under 0.01 percent count as neither; _comp_val_v keeps the most negative r and
          // _exp_val_v the most positive.
          if (System.Math.Abs(r) >= 0.01)
          {
            if (r < 0)
            {
              _comp_count++;
              _comp_val += r;
              if (r < _comp_val_v)
                _comp_val_v = r;
            }
            else
            {
              _exp_count++;
              _exp_val += r;
              if (r > _exp_val_v)
                _exp_val_v = r;
            }
          }

          // Decoration uses a higher 0.1 percent threshold than the statistics.
          if (decorate_edges && System.Math.Abs(r) >= 0.1)
          {
            if (r < 0)
            {
              _dots_comp_2.Add(l2.PointAt(0.5));
              _dots_comp_3.Add(l3.PointAt(0.5));
            }
            else
            {
              _dots_exp_2.Add(l2.PointAt(0.5));
              _dots_exp_3.Add(l3.PointAt(0.5));
            }
            // Since r is at least 0.1 here, empty slots with e = 0 fill first; the sort then moves
            // the new entry into place.
            if (System.Math.Abs(r) >= _err_pts[0].e)
            {
              _err_pts[0].d = r;
              _err_pts[0].e = System.Math.Abs(r);
              _err_pts[0].P2 = l2.PointAt(0.5);
              _err_pts[0].P3 = l3.PointAt(0.5);
              System.Array.Sort(_err_pts);
            }
          }
        }

        double pc, pe;
        // Share of all edges: 200 edges with 30 compressed and 50 expanded give pc = 15 and pe =
        // 25.
        pc = _count > 0 ? 100.0 / _count : 0;
        pe = pc;
        pc *= _comp_count;
        pe *= _exp_count;

        // Shares reaching 100 are scaled to total 99.9, e.g. 40 and 60 become 39.96 and 59.94.
        if (pc + pe >= 100)
        {
          double scale_ = 99.9 / (pc + pe);
          pc *= scale_;
          pe *= scale_;
        }

        if (_comp_count > 0)
        {
          // Shares of at least 1 print with no decimals, smaller ones with one.
          string pattern = (pc >= 1) ? "Compression: average={0:F2}, maximum={1:F2} (in {2:F0} of pattern)" : "Compression: average={0:F2}, maximum={1:F2} (in {2:F1} of pattern)";
          // Average is the absolute mean of the negative changes; maximum is the absolute value of
          // the most negative one.
          RhinoApp.WriteLine(pattern, System.Math.Abs(_comp_val / _comp_count), System.Math.Abs(_comp_val_v), pc);
        }
        else
          RhinoApp.WriteLine("none");
        if (_exp_count > 0)
        {
          string pattern = "Expansion: " + ((pe >= 1) ? "average={0:F2}, maximum={1:F2} (in {2:F0} of pattern)" : "average={0:F2}, maximum={1:F2} (in {2:F1} of pattern)");
          RhinoApp.WriteLine(pattern, System.Math.Abs(_exp_val / _exp_count), System.Math.Abs(_exp_val_v), pe);
        }
        else
          RhinoApp.WriteLine("none");

        if (decorate_edges)
        {
          // Separate id lists so 2-D and 3-D decorations end up in two groups.
          List<System.Guid> _decor_ins_2 = new List<System.Guid>(2), _decor_ins_3 = new List<System.Guid>(2);

          // Add dot markers
          if (_dots_comp_2.Count > 0)
          {
            System.Guid _dotg = doc.Objects.AddPointCloud(_dots_comp_2, red_attr);
            _decor_ins_2.Add(_dotg);
          }
          if (_dots_exp_2.Count > 0)
          {
            System.Guid _dotg = doc.Objects.AddPointCloud(_dots_exp_2, green_attr);
            _decor_ins_2.Add(_dotg);
          }
          if (_dots_comp_3.Count > 0)
          {
            System.Guid _dotg = doc.Objects.AddPointCloud(_dots_comp_3, red_attr);
            _decor_ins_3.Add(_dotg);
          }
          if (_dots_exp_3.Count > 0)
          {
            System.Guid _dotg = doc.Objects.AddPointCloud(_dots_exp_3, green_attr);
            _decor_ins_3.Add(_dotg);
          }


          // Add text markers
          for (int i = 0; i < _err_pts.Length; i++)
          {
            // Only slots with e above 0.1 are labeled, with the signed percent to one decimal, red
            // for compression and green for expansion.
            if (_err_pts[i].e > 0.1)
            {
              var attr = _err_pts[i].d < 0 ? red_attr : green_attr;
              string txt = string.Format("{0:F1}", _err_pts[i].d);
              TextDot tdp2 = new TextDot(txt, _err_pts[i].P2);
              TextDot tdp3 = new TextDot(txt, _err_pts[i].P3);
              System.Guid _td2 = doc.Objects.AddTextDot(tdp2, attr);
              _decor_ins_2.Add(_td2);
              System.Guid _td3 = doc.Objects.AddTextDot(tdp3, attr);
              _decor_ins_3.Add(_td3);
            }
          }

          doc.Groups.Add(_decor_ins_2);
          doc.Groups.Add(_decor_ins_3);
        }
      }


      doc.Views.Redraw();

      // Saves the choices as next run's defaults; Material is stored from the chosen algorithm.
      Settings.SetBool("SplitSeams", !sp.PreserveTopology);
      Settings.SetBool("PreserveBoundary", preserveboundary.CurrentValue);
      Settings.SetBool("Material", sp.Algorithm == SquishFlatteningAlgorithm.PhysicalStress);
      Settings.SetBool("Outside", up.CurrentValue);
      Settings.SetBool("Decorate", decorate.CurrentValue);
      // Stores 0 to 7, so a custom set chosen through the editor is preselected next time.
      Settings.SetInteger("Deformation", deformation_value);
      return Result.Success;
    }

    /// <summary>
    /// Asks for set A, B or C, edits its four coefficients until Enter, saves them to child
    /// Custom0, Custom1 or Custom2 and sets deformation to 5, 6 or 7. Any cancel or unknown result
    /// returns before deformation changes; choosing B, for example, edits Custom1 and sets 6.
    /// </summary>
    private Result GetCustomOptionsSetter(ref int deformation)
    {
      GetOption gopt = new GetOption();
      gopt.SetCommandPrompt("Select the custom settings you want to modify");

      int optA = gopt.AddOption("A");
      int optB = gopt.AddOption("B");
      int optC = gopt.AddOption("C");

      gopt.Get();
      if (gopt.CommandResult() != Rhino.Commands.Result.Success)
        return Result.Failure;
      if (gopt.Result() != GetResult.Option)
        return Result.Failure;

      var op = gopt.Option();
      if (null == op)
        return Result.Failure;

      int sel_option = 0;
      if (optA == op.Index)
        sel_option = 0;
      else if (optB == op.Index)
        sel_option = 1;
      else if (optC == op.Index)
        sel_option = 2;
      else
        return Result.Failure;

      // Defaults
      var child = Settings.AddChild(string.Format("Custom{0}", sel_option));
      // Values stored in this child, or 1.0 for any missing key, seed the four options.
      double boundaryStretch = child.GetDouble("BoundaryStretchC", 1.0);
      double boundaryCompress = child.GetDouble("BoundaryCompressC", 1.0);
      double interiorStretch = child.GetDouble("InteriorStretchC", 1.0);
      double interiorCompress = child.GetDouble("InteriorCompressC", 1.0);

      OptionDouble boundaryStretchOption = new OptionDouble(boundaryStretch);
      OptionDouble boundaryCompressOption = new OptionDouble(boundaryCompress);
      OptionDouble interiorStretchOption = new OptionDouble(interiorStretch);
      OptionDouble interiorCompressOption = new OptionDouble(interiorCompress);
      // Rebuilds the prompt each pass so edited values show; Enter ends it, and a cancel returns
      // without storing anything.
      do
      {
        gopt = new GetOption();
        switch (sel_option)
        {
          case 0:
            gopt.SetCommandPrompt("CustomA Settings");
            break;
          case 1:
            gopt.SetCommandPrompt("CustomB Settings");
            break;
          case 2:
            gopt.SetCommandPrompt("CustomC Settings");
            break;
        }

        gopt.AddOptionDouble("BndStretch", ref boundaryStretchOption);
        gopt.AddOptionDouble("BndCompress", ref boundaryCompressOption);
        gopt.AddOptionDouble("InteriorStretch", ref interiorStretchOption);
        gopt.AddOptionDouble("InteriorCompress", ref interiorCompressOption);
        gopt.AcceptNothing(true);
        gopt.Get();
        if (gopt.CommandResult() != Rhino.Commands.Result.Success)
          return gopt.CommandResult();
      } while (GetResult.Nothing != gopt.Result());

      // Store new values
      child.SetDouble("BoundaryStretchC", boundaryStretchOption.CurrentValue);
      child.SetDouble("BoundaryCompressC", boundaryCompressOption.CurrentValue);
      child.SetDouble("InteriorStretchC", interiorStretchOption.CurrentValue);
      child.SetDouble("InteriorCompressC", interiorCompressOption.CurrentValue);

      // Calculate the value to restore
      deformation = sel_option + 5;

      return Rhino.Commands.Result.Success;
    }
    #endregion
  }
}
#endregion
