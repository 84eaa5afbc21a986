/*
 * Registers three Eto panels with Rhino and builds an interactive solid heart mesh. The panel
 * command calls RegisterPanel for three per-document panel types and returns success. The heart
 * command asks for three points in a fixed order: base point, then size, then thickness. During
 * each pick it draws a red wireframe preview, built at low resolution by BuildRoundedSolidHeart
 * and BrepToMesh, and these preview handlers read the locals filled in by earlier prompts. After
 * the last pick it lofts a 32-slice heart, meshes it at final quality and adds the mesh to the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.UI.Controls;

namespace RDK.Panels
{
    [System.Runtime.InteropServices.Guid("9BE8CDD1-C935-42D6-BFFD-0572B3A4F2C2")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class RdkEtoPanelCommands : Command
    {
      public RdkEtoPanelCommands()
      {
        // Rhino only creates one instance of each command class defined in a
        // plug-in, so it is safe to store a refence in a static property.
        Instance = this;
      }

      ///<summary>The only instance of this command.</summary>
      public static RdkEtoPanelCommands Instance { get; private set; }

      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName
      {
        get { return "TestRdkEtoDialogs"; }
      }

      /// <summary>
      /// Each run registers the three panel classes under this command's plug-in with
      /// PanelType.PerDoc, so Rhino keeps a separate panel instance per document; the icons are
      /// Rhino's built-in tab resources.
      /// </summary>
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        var type = typeof(RenderSettingsPanel);
        Rhino.UI.Panels.RegisterPanel(this.PlugIn, type, "Eto RenderSettings", null, Rhino.Resources.ResourceIds.Tabs_TabRenderSettingsSvg, Rhino.UI.PanelType.PerDoc);

        type = typeof(SunPanel);
        Rhino.UI.Panels.RegisterPanel(this.PlugIn, type, "Eto Sun", null, Rhino.Resources.ResourceIds.Tabs_TabSunSvg, Rhino.UI.PanelType.PerDoc);

        type = typeof(GroundPlane.GroundPlaneDlg);
        Rhino.UI.Panels.RegisterPanel(this.PlugIn, type, "Eto Ground Plane", null, Rhino.Resources.ResourceIds.Tabs_TabGroundPlaneSvg, Rhino.UI.PanelType.PerDoc);
        return Result.Success;
      }
    }
    [CommandStyle(Style.Hidden)]
    public class MakeInteractiveRoundedSolidHeartCommand : Command
    {
      public override string EnglishName => "TestHeart3D";

      // -----------------------------
      // Build heart 2D curve on XZ plane
      // -----------------------------
      private Curve BuildHeartCurve(Point3d basePoint, double scaleX, double scaleZ)
      {
        var pts = new List<Point3d>(201);

        // i runs to 200 inclusive, so the last sample at t = 2π repeats the first point.
        for (int i = 0; i <= 200; i++)
        {
          double t = 2.0 * Math.PI * i / 200.0;
          double x = 16 * Math.Pow(Math.Sin(t), 3);
          double z = 13 * Math.Cos(t) - 5 * Math.Cos(2 * t) - 2 * Math.Cos(3 * t) - Math.Cos(4 * t);

          // Scale around basePoint
          x = basePoint.X + x * 0.05 * scaleX;
          z = basePoint.Z + z * 0.05 * scaleZ;

          pts.Add(new Point3d(x, basePoint.Y, z));
        }

        // Degree-3 interpolation with chord-length knots; MakeClosed is applied only when a curve
        // came back, and a null is returned to the caller, which skips it.
        var curve = Curve.CreateInterpolatedCurve(pts, 3, CurveKnotStyle.Chord);
        curve?.MakeClosed(0.0);
        return curve;
      }

      // -----------------------------
      // Create rounded solid heart Brep
      // -----------------------------
      private Brep BuildRoundedSolidHeart(Point3d basePoint, double scaleX, double scaleZ, double depthY, int slices = 24)
      {
        // Builds slices + 1 heart sections stacked along +Y from basePoint.Y to basePoint.Y +
        // depthY, lofts them, caps the ends and joins the result. slices must be at least 1,
        // because with 0 the fraction is 0/0, which is NaN.
        var rails = new List<Curve>();

        for (int i = 0; i <= slices; i++)
        {
          // Taper closer to 0.7 for rounded top/bottom
          double fraction = (double)i / slices;
          double shrink = Math.Sin(fraction * Math.PI); // smooth rounding
          double tipTaper = 1.0 - 0.15 * Math.Abs(0.5 - fraction) * 2.0; // taper heart points

          // The section scale factor is (0.7 + 0.3·sin(πf))·(1 − 0.3·|0.5 − f|), which is 0.7·0.85
          // = 0.595 at both ends and 1.0 at f = 0.5. The preview's slices = 2 gives three sections
          // at f = 0, 0.5 and 1, with factors 0.595, 1.0 and 0.595.
          var c = BuildHeartCurve(basePoint, scaleX * (0.7 + 0.3 * shrink) * tipTaper,
                                            scaleZ * (0.7 + 0.3 * shrink) * tipTaper);

          if (c != null)
          {
            c.Translate(new Vector3d(0, fraction * depthY, 0));
            rails.Add(c);
          }
        }

        // The loft passes through the sections in list order with no start or end point and is not
        // closed. The two end sections stay open until CapPlanarHoles fills them, using the active
        // document's absolute tolerance.
        var breps = Brep.CreateFromLoft(rails, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
        if (breps == null || breps.Length == 0) return null;

        // Cap planar holes
        var brep = breps[0];
        brep = brep.CapPlanarHoles(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        if (brep == null) return null;

        // Join into final solid Brep
        var joined = Brep.JoinBreps(new[] { brep }, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        if (joined == null || joined.Length == 0) return brep; // fallback to original if join fails
        return joined[0];
      }

      // -----------------------------
      // Convert Brep to clean Mesh
      // -----------------------------
      private Mesh BrepToMesh(Brep brep, bool preview = false)
      {
        if (brep == null) return null;

        MeshingParameters mp = null;
        // Preview settings use coarse edges (1 to 2 units) and a 0.5 tolerance, so the mesh can be
        // rebuilt on every mouse move; final settings use 0.1 to 0.5 unit edges and a 0.01
        // tolerance.
        if (!preview)
        {
          // Final mesh quality (smooth, closed)
          mp = new MeshingParameters
          {
            JaggedSeams = false,
            SimplePlanes = false,
            RefineGrid = true,
            GridAmplification = 1.0,
            GridAngle = 5,
            GridAspectRatio = 6,
            MinimumEdgeLength = 0.1,
            MaximumEdgeLength = 0.5,
            Tolerance = 0.01
          };
        }
        else
        {
          // Realtime meshing (fast preview)
          mp = new MeshingParameters
          {
            JaggedSeams = true,      // faster
            RefineGrid = true,
            GridAmplification = 0.5,
            GridAngle = 15,
            GridAspectRatio = 8,
            MinimumEdgeLength = 1.0,
            MaximumEdgeLength = 2.0,
            Tolerance = 0.5
          };
        }

        var meshes = Mesh.CreateFromBrep(brep, mp);
        if (meshes == null || meshes.Length == 0) return null;

        // CreateFromBrep can return several meshes, which are appended into one. Weld with 3.0
        // radians merges vertices across almost every crease, and Compact then drops unused
        // vertices and faces.
        var finalMesh = new Mesh();
        foreach (var m in meshes) finalMesh.Append(m);
        finalMesh.UnifyNormals();
        finalMesh.Normals.ComputeNormals();
        finalMesh.Weld(3.0);
        finalMesh.Compact();

        return finalMesh;
      }

      // -----------------------------
      // Main command
      // -----------------------------
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // The base-point preview uses the default size and thickness of 10. Each later prompt
        // overwrites one of these values, and the preview lambdas, which capture these locals, see
        // the new values.
        Point3d basePoint = Point3d.Origin;
        double scaleX = 10.0;
        double scaleZ = 10.0;
        double depthY = 10.0;

        // Pick base point
        GetPoint gpBase = new GetPoint();
        gpBase.SetCommandPrompt("Pick base point for heart");
        gpBase.DynamicDraw += (s, e) =>
        {
          var previewBrep = BuildRoundedSolidHeart(e.CurrentPoint, scaleX, scaleZ, depthY, 2);
          var previewMesh = BrepToMesh(previewBrep, preview: true);
          if (previewMesh != null)
            e.Display.DrawMeshWires(previewMesh, System.Drawing.Color.Red);
        };
        // Cancelling, or any result other than a point, ends the command with that GetPoint's own
        // result, and nothing is added.
        if (gpBase.Get() != GetResult.Point) return gpBase.CommandResult();
        basePoint = gpBase.Point();

        // Pick scale
        GetPoint gpScale = new GetPoint();
        gpScale.SetCommandPrompt("Drag to set size (scale) and click");
        gpScale.DynamicDraw += (s, e) =>
        {
          double offsetX = e.CurrentPoint.X - basePoint.X;
          double offsetZ = e.CurrentPoint.Z - basePoint.Z;
          // Size is the distance from basePoint to the cursor in the XZ plane and is used for both
          // axes; a pick 3 units along X and 4 along Z gives scale 5.
          double newScaleX = Math.Sqrt(offsetX * offsetX + offsetZ * offsetZ);

          var previewBrep = BuildRoundedSolidHeart(basePoint, newScaleX, newScaleX, depthY, 2);
          var previewMesh = BrepToMesh(previewBrep, preview: true);
          if (previewMesh != null)
            e.Display.DrawMeshWires(previewMesh, System.Drawing.Color.Red);
        };
        if (gpScale.Get() != GetResult.Point) return gpScale.CommandResult();
        double dx = gpScale.Point().X - basePoint.X;
        double dz = gpScale.Point().Z - basePoint.Z;
        scaleZ = scaleX = Math.Sqrt(dx * dx + dz * dz);

        // Drag thickness
        GetPoint gpDepth = new GetPoint();
        gpDepth.SetCommandPrompt("Drag to set thickness (Y direction) and click");
        gpDepth.DynamicDraw += (s, e) =>
        {
          // Only the Y offset counts, and its absolute value is used, so dragging to either side
          // gives the same depth, with sections always stacked toward +Y.
          double newDepth = e.CurrentPoint.Y - basePoint.Y;

          var previewBrep = BuildRoundedSolidHeart(basePoint, scaleX, scaleZ, Math.Abs(newDepth), 2);
          var previewMesh = BrepToMesh(previewBrep, preview: true);
          if (previewMesh != null)
            e.Display.DrawMeshWires(previewMesh, System.Drawing.Color.Red);
        };
        if (gpDepth.Get() != GetResult.Point) return gpDepth.CommandResult();
        depthY = Math.Abs(gpDepth.Point().Y - basePoint.Y);

        // -----------------------------
        // Add final mesh
        // -----------------------------
        var brep = BuildRoundedSolidHeart(basePoint, scaleX, scaleZ, depthY,32);
        // The final heart uses 32 slices and full-quality meshing; a null mesh is not added.
        var finalMesh = BrepToMesh(brep);
        if (finalMesh != null)
          doc.Objects.AddMesh(finalMesh);

        doc.Views.Redraw();
        RhinoApp.WriteLine("Interactive rounded mesh heart created!");
        return Result.Success;
      }
    }


}
