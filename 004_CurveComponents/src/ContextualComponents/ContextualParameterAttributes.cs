/*
 * Draws and hit-tests a Grasshopper parameter as an icon plus a nickname label inside a
 * hook-shaped capsule with input and output grips. Layout sizes the bounds and stores the name and
 * icon rectangles, which Render later reuses, so Layout must run before drawing. ToHookShape
 * builds the outline that serves both for painting and for precise mouse and box picking. The fill
 * palette depends on selection, on the Hidden flag of three parameter types, and on the Locked
 * state, and the tooltip summarizes the owner's name, limits and prompt.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace ContextualComponents
{
  /// <summary>
  /// Attribute class for Contextual parameters.
  /// </summary>
  public sealed class ContextualParameterAttributes<T> : GH_Attributes<ContextualParameter<T>> where T : class, IGH_Goo
  {
    public ContextualParameterAttributes(ContextualParameter<T> owner)
      : base(owner)
    {
    }

    public override bool HasInputGrip => true;
    public override bool HasOutputGrip => true;
    public override bool AllowMessageBalloon => false;

    protected override void Layout()
    {
      // Force pivot to be sticky to integer coordinates.
      Pivot = GH_Convert.ToPoint(Pivot);

      var name = ((GH_InstanceDescription)Owner).NickName;

      // Determine the width of the name fragment.
      int namewidth = GH_FontServer.StringWidth(name, GH_FontServer.StandardAdjusted) + 10;
      // The name area is text width plus 10 with a floor of 75, so short names still give a usable
      // target.
      namewidth = Math.Max(namewidth, 75);

      // The icon sits in a 24x24 square left of the pivot and the name starts at the pivot. For
      // pivot (100,50) and a 75 wide name, the union spans x 76 to 175; inflating gives x 75,
      // width 101, height 26, and the hoop adds 12 for a width of 113.
      _iconBounds = new RectangleF(Pivot.X - 24f, Pivot.Y, 24f, 24f);
      _nameBounds = new RectangleF(Pivot.X, Pivot.Y, namewidth, 24f);
      // Final bounds are the union of the component bounds and name bounds.
      RectangleF rec0 = RectangleF.Union(_nameBounds, _iconBounds);

      // Inflate by one pixel to avoid aliasing seams.
      rec0.Inflate(1, 1);
      rec0.Width += 12; // account for hoop width

      Bounds = rec0;

      // The icon is nudged only after Bounds is set, so the offset affects where it is drawn, not
      // the outer size.
      _iconBounds.Offset(1.5f, 0.5f);
    }
    public override bool IsPickRegion(PointF point)
    {
      // Cheap rectangle test first; the shape path is built only for points that might hit.
      if (!Bounds.Contains(point))
      {
        return false;
      }

      using(var graphicsPath = ToHookShape(Bounds, 3f))
      {
        return graphicsPath.IsVisible(point);
      }
    }
    public override bool IsPickRegion(RectangleF box, GH_PickBox method)
    {
      switch (method)
      {
      case GH_PickBox.Window:
        return box.Contains(Bounds);
      case GH_PickBox.Crossing:
      {
        // A box that fully contains the bounds counts as a hit and one that misses them does not;
        // only partial overlaps need the exact path test with a one unit tolerance.
        if (box.Contains(Bounds))
        {
          return true;
        }
        if(!box.IntersectsWith(Bounds))
        {
          return false;
        }
        using(GraphicsPath graphicsPath = ToHookShape(Bounds, 3f))
        {
          return SolvePathBoxPick(graphicsPath, box, 1f, GH_PickBox.Crossing);
        }
      }
      default:
        return false;
      }
    }

    /// <summary>
    /// Left corners are rounded with the given radius, while the right end is tapered toward a tip
    /// around mid-height; the inset factors scale the radius to place the points between the arcs.
    /// The caller owns and must dispose the returned path.
    /// </summary>
    private static GraphicsPath ToHookShape(RectangleF rec, float radius)
    {
      float halfHeight = rec.Height / 2f;
      float tangentInset = radius * 0.41421f;
      float cosineInset = radius * 0.29289f;
      float sineOffset = radius * 0.70711f;
      float x = rec.X;
      float cornerEndX = x + radius;
      float roundEndStartX = rec.Right - halfHeight - tangentInset;
      float roundEndJointX = rec.Right - halfHeight + cosineInset;
      float roundEndTipX = rec.Right - sineOffset;
      float y = rec.Y;
      float topJointY = y + cosineInset;
      float topCornerStartY = y + radius;
      float tipTopY = y + halfHeight - sineOffset;
      float tipBottomY = y + halfHeight + sineOffset;
      float bottomCornerEndY = rec.Bottom - radius;
      float bottomJointY = rec.Bottom - cosineInset;
      float bottom = rec.Bottom;
      GraphicsPath graphicsPath = new GraphicsPath();

      GH_GraphicsUtil.AppendArc(new PointF(x, topCornerStartY), new PointF(cornerEndX, y), new SizeF(0f, -1f), graphicsPath);
      GH_GraphicsUtil.AppendArc(new PointF(roundEndStartX, y), new PointF(roundEndJointX, topJointY), new SizeF(1f, 0f), graphicsPath);
      GH_GraphicsUtil.AppendArc(new PointF(roundEndTipX, tipTopY), new PointF(roundEndTipX, tipBottomY), new SizeF(1f, 1f), graphicsPath);
      GH_GraphicsUtil.AppendArc(new PointF(roundEndJointX, bottomJointY), new PointF(roundEndStartX, bottom), new SizeF(-1f, 1f), graphicsPath);
      GH_GraphicsUtil.AppendArc(new PointF(cornerEndX, bottom), new PointF(x, bottomCornerEndY), new SizeF(-1f, 0f), graphicsPath);
      // Closing the figure joins the last arc back to the first so the path can be filled and
      // hit-tested.
      graphicsPath.CloseFigure();

      return graphicsPath;
    }

    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Only a left double click opens the prompt editor; other buttons keep the base behavior.
      if (e.Button == System.Windows.Forms.MouseButtons.Left)
      {
        Owner.EditPromptDialog();
        return GH_ObjectResponse.Handled;
      }
      return base.RespondToMouseDoubleClick(sender, e);
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      switch (channel)
      {
      case GH_CanvasChannel.Wires:
        base.RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
        break;
      case GH_CanvasChannel.Objects:
        {
          var bounds = Bounds;
          // Skips all drawing when the bounds, with a 5 unit margin, are off screen.
          if (canvas.Viewport.IsVisible(ref bounds, 5f))
          {

            GH_CapsuleRenderEngine.RenderInputGrip(graphics, canvas.Viewport.Zoom, InputGrip, true);
            GH_CapsuleRenderEngine.RenderOutputGrip(graphics, canvas.Viewport.Zoom, OutputGrip, true);

            // Determine style to use depending on current state of this parameter.
            var palette = Selected ?
              GH_Skin.palette_normal_selected :
              GH_Skin.palette_normal_standard;

            // Hidden styling applies only to these three parameter types and overrides the
            // selected or standard palette.
            if (Owner is GetPointParameter pointowner)
            {
              if (pointowner.Hidden && Selected)
              {
                palette = GH_Skin.palette_hidden_selected;
              }
              else if (pointowner.Hidden && !Selected)
              {
                palette = GH_Skin.palette_hidden_standard;
              }
            }
            if (Owner is GetLineParameter lineowner)
            {
              if (lineowner.Hidden && Selected)
              {
                palette = GH_Skin.palette_hidden_selected;
              }
              else if (lineowner.Hidden && !Selected)
              {
                palette = GH_Skin.palette_hidden_standard;
              }
            }
            if (Owner is GetGeometryParameter geoowner)
            {
              if (geoowner.Hidden && Selected)
              {
                palette = GH_Skin.palette_hidden_selected;
              }
              else if (geoowner.Hidden && !Selected)
              {
                palette = GH_Skin.palette_hidden_standard;
              }
            }
            // Locked is checked last, so it wins over both hidden and plain selection styling.
            if (Owner.Locked && !Selected)
            {
              palette = GH_Skin.palette_locked_standard;
            }
            else if (Owner.Locked && Selected)
            {
              palette = GH_Skin.palette_locked_selected;
            }

            // The same outline used for picking is filled and stroked, so the clickable area
            // matches what is drawn.
            using (var graphicsPath = ToHookShape(bounds, 3f))
            {
              using (var solidBrush = palette.CreateBrush(bounds, canvas.Viewport.Zoom))
              {
                using (var pen = new Pen(palette.Edge))
                {
                  graphics.FillPath(solidBrush, graphicsPath);
                  graphics.DrawPath(pen, graphicsPath);
                }
              }
            }

            // The highlight strength follows the canvas zoom fade, and at zero no highlight is
            // drawn.
            int fade = Convert.ToInt32(0.75f * GH_Canvas.ZoomFadeMedium);
            if (fade > 0)
            {
              // The highlight is drawn one unit inside the outline with a smaller radius so it
              // does not cover the edge stroke.
              bounds.Inflate(-1f, -1f);
              bounds.Width -= 0.5f;
              var color = Color.FromArgb(fade, Color.White);
              var transparent = Color.FromArgb(0, Color.White);
              using (var graphicsPath = ToHookShape(bounds, 2f))
              {
                using (var linearGradientBrush = new LinearGradientBrush(bounds, color, transparent, LinearGradientMode.Vertical))
                {
                  linearGradientBrush.WrapMode = WrapMode.TileFlipXY;
                  using (var highlightPen = new Pen(linearGradientBrush))
                  {
                    graphics.DrawPath(highlightPen, graphicsPath);
                  }
                }
              }
            }

            fade = GH_Canvas.ZoomFadeLow;
            // Text and icon appear only at sufficient zoom and when the nickname has visible
            // characters.
            if (fade > 0 && !string.IsNullOrWhiteSpace(Owner.NickName))
            {
              var pointF = new PointF(_nameBounds.X + _nameBounds.Width * 0.5f, _nameBounds.Y + _nameBounds.Height * 0.5f);
              GH_GraphicsUtil.RenderCenteredText(graphics, Owner.NickName, GH_FontServer.StandardAdjusted, palette.Text, pointF);
              GH_GraphicsUtil.RenderIcon(graphics, _iconBounds, Owner.Icon_24x24);
            }
          }
        }
        break;
      default:
        base.Render(canvas, graphics, channel);
        break;
      }
    }

    public override void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
    {
      // The nickname is shown in parentheses only when it differs from the name.
      if (Owner.Name.Equals(Owner.NickName, StringComparison.Ordinal))
      {
        e.Title = Owner.Name;
      }
      else
      {
        e.Title = string.Concat(Owner.Name, " (", Owner.NickName, ")");
      }

      e.Icon = Owner.Icon_24x24;
      e.Text = Owner.Description;

      var text = "unlimited";
      // int.MaxValue is treated as no upper limit and displayed as "unlimited".
      if (Owner.AtMost < int.MaxValue)
      {
        text = string.Format("{0}", Owner.AtMost);
      }

      e.Description = string.Format("At least: {0}{1}", Owner.AtLeast, Environment.NewLine) +
        "At most: " + text + Environment.NewLine +
        "Prompt: " + Owner.ImpliedPrompt;
    }

    /// <summary>
    /// Set by Layout and read by Render to place the nickname text and icon.
    /// </summary>
    RectangleF _nameBounds, _iconBounds;
  }
}
