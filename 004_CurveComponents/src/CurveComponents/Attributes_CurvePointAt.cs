/*
 * Draws Component_CurvePointAt on the canvas as a horizontal rail with a draggable grip that shows
 * and edits Owner.Parameter. A left press on the grip captures the mouse. The first move records
 * an undo event and an autosave. Each later move maps the horizontal distance from the press point
 * to a new parameter in [0, 1] and re-solves the owner. Layout places the rail and grip from the
 * current bounds and parameter. PrepareForRender builds the capsule lazily, and ExpireLayout
 * discards it so the next render rebuilds it for the new bounds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;


namespace CurveComponents
{
  public class Attributes_CurvePointAt : GH_ResizableAttributes<Component_CurvePointAt>
  {
    /// <summary>
    /// Drag state: 0 when idle, 1 after a press on the grip with no movement yet, and 2 while
    /// dragging.
    /// </summary>
    private int _drag;
    private PointF _preDragPoint;
    private double _preDragParameter;
    private GH_Capsule _capsule;
    private Rectangle _rail;
    private Rectangle _grip;

    public Attributes_CurvePointAt(Component_CurvePointAt owner)
      : base(owner)
    {
      base.Pivot = new PointF(0f, 0f);
      base.Bounds = new RectangleF(0f, 0f, 120f, 20f);
    }


    /// <summary>
    /// Layout always uses this height, so resizing only ever changes the width.
    /// </summary>
    protected override Size MinimumSize => new Size(80, 20);

    /// <summary>
    /// Only the 8-pixel left and right edges act as resize handles.
    /// </summary>
    protected override Padding SizingBorders => new Padding(8, 0, 8, 0);


    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if ((e.Button == MouseButtons.Left) && this._grip.Contains(GH_Convert.ToPoint(e.CanvasLocation)))
      {
        this._drag = 1;
        this._preDragPoint = e.CanvasLocation;
        // The starting parameter is kept so each move is measured from the press point rather than
        // added step by step, which stops rounding errors from building up.
        this._preDragParameter = this.Owner.Parameter;

        return GH_ObjectResponse.Capture;
      }

      return base.RespondToMouseDown(sender, e);
    }
    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      if ((this._drag == 1) && (e.Button == MouseButtons.Left))
      {
        // Undo and autosave happen once per drag, before the first change, so one undo restores
        // the value from before the drag.
        this._drag = 2;

        this.Owner.TriggerAutoSave(this.Owner.InstanceGuid);
        this.Owner.RecordUndoEvent("Curve Point Drag");
      }

      if ((this._drag > 1) && (e.Button == MouseButtons.Left))
      {
        // Example: a 100-wide rail and a 30-wide grip leave 70 pixels of travel, so dragging 35
        // pixels right from 0.2 gives 0.2 + 0.5 = 0.7, which is then clamped to [0, 1] and rounded
        // to 3 decimals.
        double dragdelta = e.CanvasX - this._preDragPoint.X;
        double railwidth = this._rail.Width - this._grip.Width;

        double newparameter = dragdelta / railwidth;
        newparameter = this._preDragParameter + newparameter;
        newparameter = Math.Max(newparameter, 0.0);
        newparameter = Math.Min(newparameter, 1.0);
        newparameter = Math.Round(newparameter, 3);

        this.Owner.Parameter = newparameter;
        // Re-solving causes a redraw, and Layout then moves the grip to match the new parameter.
        this.Owner.ExpireSolution(true);

        return GH_ObjectResponse.Handled;
      }

      return base.RespondToMouseMove(sender, e);
    }
    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // This also releases a press that never moved (state 1), so the next press starts again from
      // idle.
      if ((this._drag > 0))
      {
        this._drag = 0;
        return GH_ObjectResponse.Release;
      }

      return base.RespondToMouseUp(sender, e);
    }


    public override void ExpireLayout()
    {
      base.ExpireLayout();

      // The capsule is sized to the old bounds, and clearing it makes PrepareForRender build a new
      // one.
      this._capsule = null;
    }


    protected override void Layout()
    {
      float width = Math.Max(base.Bounds.Width, this.MinimumSize.Width);
      float height = MinimumSize.Height;

      base.Bounds = new RectangleF(base.Pivot, new SizeF(width, height));

      this._rail = GH_Convert.ToRectangle(base.Bounds);
      // The rail is inset 10 pixels horizontally and 2 vertically, so the default 120x20 bounds
      // give a 100x16 rail.
      this._rail.Inflate(-10, -2);

      this._grip = this._rail;
      this._grip.Width = 30;

      // This is the inverse of the drag mapping: with 70 pixels of travel and a parameter of 0.5,
      // the grip sits 35 pixels right of the rail's left edge.
      double travel = this._rail.Width - this._grip.Width;

      double odelta = travel * this.Owner.Parameter;
      this._grip.X = (int)(this._rail.X + odelta);
    }

    protected override void PrepareForRender(GH_Canvas canvas)
    {
      if (this._capsule == null)
      {
        var objectPalette = GH_CapsuleRenderEngine.GetImpliedPalette(this.Owner);
        this._capsule = GH_Capsule.CreateCapsule(this.Bounds, objectPalette);

        this._capsule.AddInputGrip(InputGrip.Y);
        // The input and output grips are placed at the capsule's vertical centre.
        this._capsule.AddOutputGrip(OutputGrip.Y);
      }
    }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
      if (channel == GH_CanvasChannel.Wires)
      {
        base.RenderIncomingWires(canvas.Painter, this.Owner.Sources, this.Owner.WireDisplay);
      }

      if (channel == GH_CanvasChannel.Objects)
      {
        RectangleF bounds = this.Bounds;
        // Drawing is skipped when the bounds, widened by a 10-pixel margin, are outside the
        // visible viewport.
        if (!canvas.Viewport.IsVisible(ref bounds, 10f))
        {
          return;
        }

        // This depends on PrepareForRender having created _capsule before this render.
        this._capsule.Render(graphics, Selected, Owner.Locked, Owner.Hidden);


        // Draw track

        var frost = new SolidBrush(Color.FromArgb(150, Color.White));
        graphics.FillRectangle(frost, this._rail); frost.Dispose();

        GH_GraphicsUtil.ShadowRectangle(graphics, this._rail, 8, 30);


        // Draw grip

        graphics.SetClip(this._rail);

        // The clip set just above keeps the grip's side shadows inside the rail.
        GH_GraphicsUtil.ShadowVertical(graphics, this._grip.X, this._rail.Y, this._rail.Bottom, 15, false, 50);
        GH_GraphicsUtil.ShadowVertical(graphics, this._grip.Right, this._rail.Y, this._rail.Bottom, 15, true, 50);

        graphics.ResetClip();

        graphics.FillRectangle(Brushes.White, this._grip);
        graphics.DrawRectangle(Pens.Black, this._grip);


        // Print parameter

        string oprint = string.Format("{0:0.000}", this.Owner.Parameter);

        var format = new StringFormat(StringFormatFlags.NoWrap)
        {
          Trimming = StringTrimming.EllipsisCharacter,
          Alignment = StringAlignment.Center,
          LineAlignment = StringAlignment.Center
        };

        // The value is centred in the grip and trimmed with an ellipsis if the grip is too narrow
        // to show it.
        graphics.DrawString(oprint, GH_FontServer.StandardAdjusted, Brushes.Black, this._grip, format);


        // Outline track

        graphics.DrawRectangle(Pens.Black, this._rail);
      }
    }
  }
}
