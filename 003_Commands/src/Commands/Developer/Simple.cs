/*
 * Hidden developer commands and render content for testing. TestMArcBlend takes two picked curves
 * and runs a loop where the user drags three handles: the two blend ends and a ratio point between
 * them. On Enter it builds the two arcs into one polycurve, and if Trim and Join are both on, it
 * joins the trimmed inputs as well. TestSylelixMemoryTexture fills a 10x10 bitmap with random
 * colours, wraps it in MemoryBitmapTexture and assigns it through a basic material to a picked
 * Brep. That texture's evaluator samples the bitmap by the fractional part of the texture
 * coordinate. The abstract toggle command reads Disable, Enable or Toggle and hands it to a
 * subclass, which sets the paused or the locked flag of the active view's realtime display mode.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Render;
using Rhino.UI;
using static Rhino.UI.Localization;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Builds a biarc blend between two curve ends. The helper objects blend and gp are reused across
  /// loop passes, so the ratio, the automatic mode and the handle points carry from one pick to the
  /// next until Enter, Cancel or another result ends the loop.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class TestMArcBlend : Rhino.Commands.Command
  {
    /// <summary>
    /// As a field, this value outlives a single run and is created lazily at 0.0 on first use, so
    /// the last radius difference entered becomes the next default.
    /// </summary>
    Rhino.Input.Custom.OptionDouble m_RadiusDifference;
    public override string EnglishName => "TestMArcBlend";

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      Result rc = Rhino.Commands.Result.Failure;

      #region Get initial setting for Join and Trim options
      // Both toggles start from stored command settings that default to false, and they are
      // written back at the end however the command ends.
      bool bSetting_Join = Settings.GetBool("Join", false);
      bool bSetting_Trim = Settings.GetBool("Trim", false);
      OptionToggle join = new OptionToggle(bSetting_Join, LocalizeCommandOptionValue("No", 563), LocalizeCommandOptionValue("Yes", 564));
      OptionToggle trim = new OptionToggle(bSetting_Trim, LocalizeCommandOptionValue("No", 565), LocalizeCommandOptionValue("Yes", 566));
      #endregion

      if (null == this.m_RadiusDifference)
        this.m_RadiusDifference = new OptionDouble(0.0);

      #region Acquire input curves
      GetObject go = new GetObject();
      go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
      go.OneByOnePostSelect = true;
      go.SetCommandPrompt(LocalizeString("Select first curve near end", 547));
      go.Get();
      if (go.Result() != GetResult.Object)
        return go.CommandResult();
      ObjRef objref0 = go.Object(0);
      if(objref0.Object()==null)
        return Result.Failure;
      // Clears the selection flag without syncing the highlight, so the first curve still shows
      // while the second is picked; the later Select(false, true) calls clear it fully.
      objref0.Object().Select(false, false);

      GetObject go1 = new GetObject();
      go1.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
      go1.OneByOnePostSelect = true;
      go1.SetCommandPrompt(LocalizeString("Select second curve near end", 549));
      go1.Get();
      if (go1.Result() != GetResult.Object)
      {
        objref0.Object().Select(false, true);
        doc.Views.Redraw();
        return go1.CommandResult();
      }
      ObjRef objref1 = go1.Object(0);
      if(objref1.Object()==null)
        return Result.Failure;

      // CurveParameter yields the picked parameter; when it returns null the whole curve is used
      // instead, with the domain start as the parameter.
      double param0, param1;
      Curve curve0 = objref0.CurveParameter(out param0);
      if (curve0 == null)
      {
        curve0 = objref0.Curve();
        if (curve0 != null)
          param0 = curve0.Domain.Min;
      }
      Curve curve1 = objref1.CurveParameter(out param1);
      if (curve1 == null)
      {
        curve1 = objref1.Curve();
        if (curve1 != null)
          param1 = curve1.Domain.Min;
      }

      if (curve0 == null || curve1 == null)
      {
        objref0.Object().Select(false, true);
        doc.Views.Redraw();
        return Result.Failure;
      }
      #endregion

      #region Biarc blend of two curves
      double ratio = 1.0;
      bool bAuto = false;
      GetArcBlendRatio blend = new GetArcBlendRatio(objref0, objref1);
      Point3dList ptList = new Point3dList();
      ptList.Add(blend.Point0);
      ptList.Add(blend.Point1);
      // The third handle divides the segment P0→P1 at t = ratio/(1+ratio), so its distances to P0
      // and P1 stand in the proportion ratio:1. With ratio 1 it is the midpoint; with ratio 3, t =
      // 0.75.
      ptList.Add(ptList[0] + (ptList[1] - ptList[0]) * (ratio / (1.0 + ratio)));

      // Handle indices in ptList matter: 0 and 1 move the blend ends and 2 sets the ratio,
      // matching the id branches below.
      GetArcBlendPoint gp = new GetArcBlendPoint(ptList);
      gp.SetCommandPrompt(LocalizeString("Select arc blend point to adjust. Press Enter when done", 550));
      gp.AcceptNothing(true);
      gp.SetCursor(CursorStyle.System);
      gp.ConstrainToTargetPlane();
      gp.PermitObjectSnap(false);

      // Options are rebuilt on every pass because which ones exist depends on the current state.
      // AlternateSolution appears only when two solutions exist, RadiusDifference changes kind
      // with bAuto, and Join appears only while Trim is on.
      while (true)
      {
        gp.ClearCommandOptions();
        #region Options loop

        // Starting at -1 means OptionIndex can never match when the option was not added.
        int alt = -1;
        if (blend.HasTwoSolutions(ratio))
          alt = gp.AddOption(LocalizeCommandOptionName("AlternateSolution", 557));

        int raddiff = 0;
        // In manual mode RadiusDifference is a plain option that prompts for a number and switches
        // to automatic. Once automatic, it becomes a number option that edits the field directly.
        if (!bAuto)
          raddiff = gp.AddOption(LocalizeCommandOptionName("RadiusDifference", 558));
        else
          raddiff = gp.AddOptionDouble(LocalizeCommandOptionName("RadiusDifference", 559), ref this.m_RadiusDifference);

        gp.AddOptionToggle(LocalizeCommandOptionName("Trim", 560), ref trim);

        int index_join = -1;
        if (trim.CurrentValue)
          index_join = gp.AddOptionToggle(LocalizeCommandOptionName("Join", 561), ref join);

        Arc arc0;
        Arc arc1;
        // The arcs are recomputed from the current ratio and Alternate flag before each Get. In
        // automatic mode, the check that follows reports when the arc radii differ from the target
        // by more than SqrtEpsilon.
        blend.CreateBiArc(ratio, out arc0, out arc1);
        gp.Arc0 = arc0;
        gp.Arc1 = arc1;
        if (bAuto && Math.Abs(gp.Arc0.Radius - gp.Arc1.Radius - m_RadiusDifference.CurrentValue) > RhinoMath.SqrtEpsilon)
          RhinoApp.WriteLine(LocalizeString("Unable to achieve requested radius difference.\n", 551));
        // Re-placed from ratio because ratio may have changed through Automatic, number entry or a
        // picked point on the previous pass.
        ptList[2] = ptList[0] + (ptList[1] - ptList[0]) * (ratio / (1 + ratio));

        #endregion

        gp.Get();

        // Cancel, Option and Point are handled. Any other result, including Nothing from Enter,
        // leaves the loop, and only Nothing leads on to curve creation.
        if (gp.Result() == GetResult.Cancel)
        {
          rc = Rhino.Commands.Result.Cancel;
          break;
        }
        if (gp.Result() == GetResult.Option)
        {
          if (alt == gp.OptionIndex())
          {
            // Flipping Alternate changes which of the two solutions CreateBiArc returns on the
            // next pass.
            blend.Alternate = !blend.Alternate;
          }
          else if (raddiff == gp.OptionIndex())
          {
            if (!bAuto)
            {
              // If no number is entered, the previous target is kept, but automatic mode is still
              // switched on with it.
              GetNumber getNumber = new GetNumber();
              getNumber.SetCommandPrompt(LocalizeString("Enter target radius difference", 552));
              getNumber.SetDefaultNumber(m_RadiusDifference.CurrentValue);
              getNumber.Get();
              if (GetResult.Number == getNumber.Result())
                m_RadiusDifference.CurrentValue=getNumber.Number();
            }
            blend.Automatic(ref ratio, m_RadiusDifference.CurrentValue);
            bAuto = true;
          }
        }
        else if (gp.Result() == GetResult.Point)
        {
          // The handle nearest the picked point in the active viewport decides which sub-edit
          // runs.
          int id = gp.FindClosestPoint(gp.View().ActiveViewport, gp.Point());
          // The construction points are reset to the two blend ends before each sub-edit.
          blend.ClearConstructionPoints();
          blend.AddConstructionPoint(ptList[0]);
          blend.AddConstructionPoint(ptList[1]);
          if (id == 2)
          {
            #region Set ratio loop

            // blend is reused as its own point getter, so options and mode left from an earlier
            // sub-edit are cleared first.
            blend.ClearCommandOptions();
            blend.Mode = GetArcBlendRatio.Modes.Ratio;
            Line line = new Line(ptList[0], ptList[1]);
            blend.Constrain(line);
            blend.AcceptNumber(true, false);
            blend.SetCommandPrompt(LocalizeString("Set arc control polygon length ratio. Enter zero or snap to ends to aim for radius difference", 553));
            blend.AddOptionDouble(LocalizeCommandOptionName("RadiusDifference", 562), ref m_RadiusDifference);
            // Picking an option just repeats the Get, after pushing the possibly edited radius
            // difference and the current bAuto into blend.
            while (true)
            {
              blend.AutoRatio = bAuto;
              blend.RadiusDifference = m_RadiusDifference.CurrentValue;
              blend.Get();
              if (blend.Result() != GetResult.Option)
                break;
            }
            if (blend.Result() == GetResult.Number)
            {
              // Negative input is taken by magnitude, so -2 gives ratio 2. Entering 0, or anything
              // below ZeroTolerance, switches to automatic mode and solves the ratio from the
              // radius difference.
              ratio = Math.Abs(blend.Number());
              if (ratio < Rhino.RhinoMath.ZeroTolerance)
              {
                blend.Automatic(ref ratio, m_RadiusDifference.CurrentValue);
                bAuto = true;
              }
              else
              {
                bAuto = false;
              }
            }
            #endregion
            else if (blend.Result() == GetResult.Point)
            {
              ratio = blend.CalcRatio(blend.Point());
              // A picked point lying on either end, within IsTiny, switches to automatic mode; any
              // other point makes the ratio manual.
              bAuto = (blend.Point() - ptList[0]).IsTiny() || (blend.Point() - ptList[1]).IsTiny();
            }
          }
          else if (id == 0)
          {
            #region Moving start point loop

            blend.ClearCommandOptions();
            blend.Mode = GetArcBlendRatio.Modes.Move0;
            blend.SetCommandPrompt(LocalizeString("Select start point location", 554));
            // The pick is constrained to the first curve. PointOnCurve returns null when no curve
            // parameter is available, and the start is then left unchanged.
            blend.Constrain(curve0, false);
            blend.Get();
            if (blend.Result() == GetResult.Point)
            {
              double t;
              if (blend.PointOnCurve(out t) != null)
              {
                // After the start moves, automatic mode re-solves the ratio so the target radius
                // difference still holds.
                blend.UpdateStart(t);
                if (bAuto)
                  blend.Automatic(ref ratio, m_RadiusDifference.CurrentValue);
                param0 = curve0.Domain.NormalizedParameterAt(t);
                ptList[0] = blend.Point0;
              }
            }

            #endregion
          }
          else if (id == 1)
          {
            #region Moving end point loop

            blend.ClearCommandOptions();
            blend.Mode = GetArcBlendRatio.Modes.Move1;
            blend.SetCommandPrompt(LocalizeString("Select end point location", 556));
            // Same as the start-point edit, but for the second curve and Point1.
            blend.Constrain(curve1, false);
            blend.Get();
            if (blend.Result() == GetResult.Point)
            {
              double t;
              if (blend.PointOnCurve(out t) != null)
              {
                blend.UpdateEnd(t);
                if (bAuto)
                  blend.Automatic(ref ratio, m_RadiusDifference.CurrentValue);
                param1 = curve1.Domain.NormalizedParameterAt(t);
                ptList[1] = blend.Point1;
              }
            }
            #endregion
          }
        }
        else
          break;
      }
      #endregion

      #region Create curve
      Arc a0, a1;
      // The result is built only when the user pressed Enter and the final biarc could be created.
      if (gp.Result() == GetResult.Nothing 
        && blend.CreateBiArc(ratio, out a0, out a1))
      {
        ArcCurve ac0 = new ArcCurve(a0);
        ArcCurve ac1 = new ArcCurve(a1);

        bool bJoin0 = false, bJoin1 = false;

        PolyCurve pc = new PolyCurve();
        double plength0 = 0.0;
        double plength1 = 0.0;
        // With Trim and Join both on, the trimmed copy of the first curve is prepended and
        // reversed if Rev0 says so, so that it runs into the blend. The curvature magnitude at its
        // joining end is kept for the simplify test.
        if (trim.CurrentValue && join.CurrentValue && blend.Curve0Copy != null)
        {
          if (blend.Rev0)
            blend.Curve0Copy.Reverse();
          plength0 = blend.Curve0Copy.CurvatureAt(blend.Curve0Copy.Domain.Max).Length;
          pc.Append(blend.Curve0Copy);
          // A reference object is never marked for deletion.
          bJoin0 = objref0.Object().IsReference == false;
        }

        pc.Append(ac0);
        pc.Append(ac1);

        // Mirror of the first-curve case, but appended after the arcs, with curvature read at the
        // copy's start.
        if (trim.CurrentValue && join.CurrentValue && blend.Curve1Copy != null)
        {
          if (blend.Rev1)
            blend.Curve1Copy.Reverse();
          plength1 = blend.Curve1Copy.CurvatureAt(blend.Curve1Copy.Domain.Min).Length;
          pc.Append(blend.Curve1Copy);
          // Deletion is also skipped when both picks are the same object.
          bJoin1 = objref1.Object().IsReference == false && objref0.Object() != objref1.Object();
        }
        Curve crv = pc;
        // Simplify runs when an arc's radius equals 1/curvature of the curve it joins, within
        // SqrtEpsilon. For example, curvature 0.5 matches a radius of 2. If Simplify returns null,
        // the unsimplified polycurve is kept.
        if ((plength0 > 0 && Math.Abs(a0.Radius - 1.0 / plength0) < RhinoMath.SqrtEpsilon) ||
          (plength1 > 0.0 && Math.Abs(a1.Radius - 1.0 / plength1) < RhinoMath.SqrtEpsilon))
          crv = pc.Simplify(CurveSimplifyOptions.All, RhinoMath.SqrtEpsilon, RhinoMath.SqrtEpsilon) ?? pc;
        if (trim.CurrentValue && join.CurrentValue)
        {
          // A non-reference original is replaced by its trimmed copy only when the copy's domain
          // differs from the original's.
          if (!objref0.Object().IsReference && blend.Curve0Copy != null && blend.Curve0Copy.Domain != curve0.Domain)
          {
            doc.Objects.Replace(objref0, blend.Curve0Copy);
            param0 = blend.Rev0 ? 0.0 : 1.0;
          }
          if (!objref1.Object().IsReference && blend.Curve1Copy != null && blend.Curve1Copy.Domain != curve1.Domain)
          {
            doc.Objects.Replace(objref1, blend.Curve1Copy);
            param1 = blend.Rev1 ? 1.0 : 0.0;
          }
        }
        // The new curve is added before the marked originals are deleted quietly.
        doc.Objects.Add(crv);
        rc = Result.Success;
        if (bJoin0)
          doc.Objects.Delete(objref0, true);
        if (bJoin1)
          doc.Objects.Delete(objref1, true);
      }
      #endregion

      objref0.Object().Select(false, true);
      doc.Views.Redraw();

      Settings.SetBool("Trim", trim.CurrentValue);
      Settings.SetBool("Join", join.CurrentValue);

      return rc;
    }
  }
}

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Helpers for the memory texture test: a random bitmap factory and double extensions used by the
  /// evaluator.
  /// </summary>
  public static class SylelixData
  {
    /// <summary>
    /// Every pixel of the 10x10 bitmap gets random red, green and blue values from 0 to 254.
    /// Next(255) excludes 255, and alpha stays fully opaque. A new Random is made on each call.
    /// </summary>
    public static Bitmap CreateMemoryBitmap()
    {
      var len = 10;
      var length = len;
      var rnd = new Random();
      var mbmp = new Bitmap(len, length);
      for (int i = 0; i < len; i++)
        for (int j = 0; j < length; j++)
          mbmp.SetPixel(i, j, System.Drawing.Color.FromArgb(rnd.Next(255), rnd.Next(255), rnd.Next(255)));
      return mbmp;
    }

    /// <summary>
    /// Keeps the sign of the input: 2.75 gives 0.75 and -2.75 gives -0.75, because negatives are
    /// measured from their ceiling.
    /// </summary>
    public static double Fraction(this double nr)
    {
      return nr >= 0 ? nr - Math.Floor(nr) : nr - Math.Ceiling(nr);
    }

    public static double Floor(this double nr)
    {
      return Math.Floor(nr);
    }
  }

  /// <summary>
  /// Assigns a fresh MemoryBitmapTexture to a picked Brep through a new basic render material.
  /// </summary>
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestSylelixMemoryTexture : Rhino.Commands.Command
  {
    public override string EnglishName => "TestSylelixMemoryTexture";

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      if (Result.Success == RhinoGet.GetOneObject("Select object", false, ObjectType.Brep, out ObjRef obj))
      {
        // The bitmap is created here, one per run, and held by reference in the texture.
        var texture = new MemoryBitmapTexture()
        {
          BitmapTexture = SylelixData.CreateMemoryBitmap()
        };

        var materialForTest = new Rhino.DocObjects.Material() { Name = "Testing MemoryBitmapTexture" };

        // The texture goes into the "bitmap-texture" child slot, which is switched on at full
        // amount 100 before the material is added to the document.
        var material = Rhino.Render.RenderMaterial.CreateBasicMaterial(materialForTest, doc);
        material.SetChild(texture, "bitmap-texture");
        material.SetChildSlotOn("bitmap-texture", true, Rhino.Render.RenderContent.ChangeContexts.Ignore);
        material.SetChildSlotAmount("bitmap-texture", 100, Rhino.Render.RenderContent.ChangeContexts.Ignore);
        RenderTexture t = material.GetTextureFromUsage(Rhino.Render.RenderMaterial.StandardChildSlots.Diffuse);
        material.DocumentAssoc = doc;
        var hash = material.RenderHash;
        doc.RenderMaterials.Add(material);

        // The projection and repeat changes are bracketed by BeginChange and EndChange, so they
        // are applied as one change. The repeat of 1, 1, 0 here overrides the constructor's 1, 1,
        // 1.
        texture.BeginChange(Rhino.Render.RenderContent.ChangeContexts.Ignore);
        texture.SetProjectionMode(Rhino.Render.TextureProjectionMode.WcsBox, Rhino.Render.RenderContent.ChangeContexts.Ignore);
        texture.SetRepeat(new Rhino.Geometry.Vector3d(1.0, 1.0, 0.0), Rhino.Render.RenderContent.ChangeContexts.Ignore);
        texture.EndChange();

        hash = material.RenderHash;

        var rhinoObject = obj.Object();
        // The material takes effect on the object only after CommitChanges.
        rhinoObject.RenderMaterial = material;
        rhinoObject.CommitChanges();
        return Result.Success;
      }
      return Result.Failure;
    }
  }

  /// <summary>
  /// Samples a shared Bitmap by texture coordinate. The uvw derivatives are ignored, so no
  /// filtering happens.
  /// </summary>
  class MemoryBitmapEvaluator : Rhino.Render.TextureEvaluator
  {
    public System.Drawing.Bitmap BitmapTexture { get; set; } = null;

    public MemoryBitmapEvaluator(RenderTexture.TextureEvaluatorFlags evaluatorFlags) : base(evaluatorFlags) { }

    /// <summary>
    /// Static, so every evaluator instance shares one lock and bitmap reads are serialized, since
    /// System.Drawing.Bitmap is not safe for concurrent access.
    /// </summary>
    static readonly Object locker = new Object();

    public override Rhino.Display.Color4f GetColor(Rhino.Geometry.Point3d uvw, Rhino.Geometry.Vector3d duvwdx, Rhino.Geometry.Vector3d duvwdy)
    {
      Color color = Color.AliceBlue;
      lock (locker)
      {
        // Uses the fractional part of u and v to wrap coordinates. For example, u = 1.35 on a
        // width of 10 gives 0.35 × 10 → x = 3. Negative coordinates give negative products, which
        // Math.Max raises to 0.
        int x = Math.Max(0, Math.Min((int)(uvw.X.Fraction() * BitmapTexture.Width), BitmapTexture.Width));
        int y = Math.Max(0, Math.Min((int)(uvw.Y.Fraction() * BitmapTexture.Height), BitmapTexture.Height));
        color = BitmapTexture.GetPixel(x, y);
      }
      var returnvalue = new Rhino.Display.Color4f(color);

      return returnvalue;
    }
  }

  /// <summary>
  /// A private image-based render texture whose pixels come from an in-memory Bitmap instead of a
  /// file. The constructor sets WCS box projection, repeat 1 and no rotation.
  /// </summary>
  [System.Runtime.InteropServices.Guid("34D9AC50-B958-476B-82D4-50F4DA1A5511")]
  [Rhino.Render.CustomRenderContent("", false, Category = "image-based", IsElevated = false, IsBuiltIn = true, ImageBased = true, IsPrivate = true)]
  public class MemoryBitmapTexture : Rhino.Render.RenderTexture
  {
    public System.Drawing.Bitmap BitmapTexture { get; set; } = null;

    public MemoryBitmapTexture()
    {
      this.ModifyRenderContentStyles(RenderContentStyles.PreviewableTextureMask, RenderContentStyles.SupportsRoutineMask);
      this.SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      this.SetRepeat(new Vector3d(1, 1, 1), ChangeContexts.Ignore);
      this.SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
    }

    /// <summary>
    /// Returns null when no bitmap is set. Otherwise the evaluator receives the same Bitmap
    /// reference, not a copy.
    /// </summary>
    public override Rhino.Render.TextureEvaluator CreateEvaluator(TextureEvaluatorFlags evaluatorFlags)
    {
      var my_data = this.BitmapTexture;
      if (my_data == null)
      {
        return null;
      }
      var te = new MemoryBitmapEvaluator(evaluatorFlags)
      {
        BitmapTexture = my_data
      };
      return te;
    }

    public override string TypeName => LocalizeString("MemoryBitmap texture", 1402);

    public override string TypeDescription => LocalizeString("MemoryBitmap texture that is able to read from in-memory Bitmap objects", 1403);
  }
}

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Same evaluator setup as MemoryBitmapTexture, but registered with the IsLinear, IsHdrCapable
  /// and IsNormalMap attributes so they can be exercised in debugging.
  /// </summary>
  [System.Runtime.InteropServices.Guid("c5e53da4-8842-4f3c-b33d-6986ad16aab0")]
  [Rhino.Render.CustomRenderContent("", false, Category = "image-based", IsElevated = false, IsBuiltIn = true, ImageBased = true, IsPrivate = true, IsLinear = true, IsHdrCapable = true, IsNormalMap = true)]
  public class AttributesTexture : Rhino.Render.RenderTexture
  {
    public System.Drawing.Bitmap BitmapTexture { get; set; } = null;

    public AttributesTexture()
    {
      this.ModifyRenderContentStyles(RenderContentStyles.PreviewableTextureMask, RenderContentStyles.SupportsRoutineMask);
      this.SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      this.SetRepeat(new Vector3d(1, 1, 1), ChangeContexts.Ignore);
      this.SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
    }

    public override Rhino.Render.TextureEvaluator CreateEvaluator(TextureEvaluatorFlags evaluatorFlags)
    {
      var my_data = this.BitmapTexture;
      if (my_data == null)
      {
        return null;
      }
      var te = new MemoryBitmapEvaluator(evaluatorFlags)
      {
        BitmapTexture = my_data
      };
      return te;
    }

    public override string TypeName => LocalizeString("Attributes Tester texture", 1878);

    public override string TypeDescription => LocalizeString("Quick texture for debugging access to IsNormal, IsLinear and IsHdrCapable", 1890);
  }
}


namespace Commands.Commands.Developer
{
  /// <summary>
  /// Shared command flow for switching one state of the active view's realtime display mode.
  /// Subclasses supply the option labels and the function that applies Toggle, Enable or Disable.
  /// </summary>
  public abstract class BaseToggleActiveViewportStateCommand : Command
  {
    public enum Action
    {
      Toggle,
      Enable,
      Disable
    }

    public LocalizeStringPair ToggleString { get; } = new LocalizeStringPair("Toggle", LocalizeString("Toggle", 658));

    public abstract bool ToggleStateFunction(Rhino.Render.RealtimeDisplayMode dm, Action action);
    public abstract LocalizeStringPair EnableString { get; }
    public abstract LocalizeStringPair DisableString { get; }

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      // A view without a realtime display mode only gets a message, and the command returns
      // Nothing.
      var dm = doc.Views.ActiveView.RealtimeDisplayMode;
      if (dm != null)
      {
        using (Rhino.Input.Custom.GetOption getter = new Rhino.Input.Custom.GetOption())
        {
          int add_disable_index = getter.AddOption(DisableString);
          int add_enable_index = getter.AddOption(EnableString);
          int add_toggle_index = getter.AddOption(ToggleString);
          // Enter is accepted. It gives no chosen option, so the null-coalescing fallback below
          // treats it as Toggle.
          getter.AcceptNothing(true);
          getter.EnableTransparentCommands(false);
          getter.SetCommandPrompt(LocalizeString("Action", 1183));
          getter.Get();
          var result = getter.CommandResult();
          var getterResult = getter.Result();
          // Success is returned only when the subclass reports that it applied the action; every
          // other path returns Nothing.
          if ((result == Result.Success || result == Result.Nothing) && (getterResult == GetResult.Option || getterResult == GetResult.Nothing))
          {                      
            int option_selected_index = getter.Option()?.Index ?? add_toggle_index;

            Action action = Action.Toggle;
            if (option_selected_index == add_enable_index)
              action = Action.Enable;
            else if (option_selected_index == add_disable_index)
              action = Action.Disable;

            if (ToggleStateFunction(dm, action))
              return Result.Success;
          }
        }
      }
      else
      {
        RhinoApp.WriteLine(LocalizeString("Active view isn't in a realtime display mode", 1726));
      }
      return Result.Nothing;
    }
  }

  public class PauseActiveRealtimeViewport : BaseToggleActiveViewportStateCommand
  {
    public override string LocalName => LOC.COMMANDNAME("TogglePausedActiveRealtimeViewport");
    public override string EnglishName => "TogglePausedActiveRealtimeViewport";

    /// <summary>
    /// Disable (Suspend) pauses the display mode and Enable (Resume) unpauses it. The return is
    /// false only for a null mode.
    /// </summary>
    public override bool ToggleStateFunction(Rhino.Render.RealtimeDisplayMode dm, Action action)
    {
      if (dm != null)
      {
        switch (action)
        {
          case Action.Toggle: dm.Paused = !dm.Paused; break;
          case Action.Disable: dm.Paused = true; break;
          case Action.Enable: dm.Paused = false; break;
        }
        return true;
      }
      return false;
    }

    public override LocalizeStringPair DisableString { get; } = new LocalizeStringPair("Suspend", LocalizeString("Suspend", 1805));
    public override LocalizeStringPair EnableString { get; } = new LocalizeStringPair("Resume", LocalizeString("Resume", 1806));
  }

  public class LockActiveRealtimeViewport : BaseToggleActiveViewportStateCommand
  {
    public override string LocalName => LOC.COMMANDNAME("ToggleLockedActiveRealtimeViewport");
    public override string EnglishName => "ToggleLockedActiveRealtimeViewport";

    /// <summary>
    /// Here Disable is labelled Lock and sets Locked to true, while Enable (Unlock) clears it.
    /// </summary>
    public override bool ToggleStateFunction(Rhino.Render.RealtimeDisplayMode dm, Action action)
    {
      if (dm != null)
      {
        switch (action)
        {
          case Action.Toggle: dm.Locked = !dm.Locked; break;
          case Action.Disable: dm.Locked = true; break;
          case Action.Enable: dm.Locked = false; break;
        }
        return true;
      }
      return false;
    }

    public override LocalizeStringPair DisableString { get; } = new LocalizeStringPair("Lock", LocalizeString("Lock", 1807));
    public override LocalizeStringPair EnableString { get; } = new LocalizeStringPair("Unlock", LocalizeString("Unlock", 1808));
  }
}
