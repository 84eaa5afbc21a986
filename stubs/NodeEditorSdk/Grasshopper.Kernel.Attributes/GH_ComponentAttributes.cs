// Stand-in for the node editor's default attributes of a component.
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
  public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
  {
    public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

    protected RectangleF m_innerBounds;

    protected override void Layout()
    {
      int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
      m_innerBounds = new RectangleF(Pivot.X - 12, Pivot.Y - rows * 10, 24, rows * 20);
      LayoutInputParams(Owner, m_innerBounds);
      LayoutOutputParams(Owner, m_innerBounds);
      Bounds = LayoutBounds(Owner, m_innerBounds);
    }

    public override void AppendToAttributeTree(List<IGH_Attributes> attributes)
    {
      attributes.Add(this);
      foreach (var p in Owner.Params)
        p.Attributes.AppendToAttributeTree(attributes);
    }

    public static void LayoutInputParams(IGH_Component owner, RectangleF componentBox)
    {
      int n = owner.Params.Input.Count;
      for (int i = 0; i < n; i++)
        owner.Params.Input[i].Attributes.Bounds = new RectangleF(componentBox.Left - 30, componentBox.Top + i * componentBox.Height / n, 30, componentBox.Height / n);
    }

    public static void LayoutOutputParams(IGH_Component owner, RectangleF componentBox)
    {
      int n = owner.Params.Output.Count;
      for (int i = 0; i < n; i++)
        owner.Params.Output[i].Attributes.Bounds = new RectangleF(componentBox.Right, componentBox.Top + i * componentBox.Height / n, 30, componentBox.Height / n);
    }

    /// <summary>Draws the add/remove hints of a variable-parameter component (none are shown here).</summary>
    protected void RenderVariableParameterUI(GH_Canvas canvas, Graphics graphics) { }

    public static RectangleF LayoutBounds(IGH_Component owner, RectangleF bounds)
    {
      foreach (var p in owner.Params)
        bounds = RectangleF.Union(bounds, p.Attributes.Bounds);
      return bounds;
    }

    /// <summary>The component's capsule with its parameters' nicknames.</summary>
    protected void RenderComponentCapsule(GH_Canvas canvas, Graphics graphics, bool drawComponentBaseBox, bool drawComponentNameBox, bool drawJaggedEdges, bool drawParameterGrips, bool drawParameterNames, bool drawZuiElements)
    {
      // The palette is always Normal here, so warnings and errors never colour the box as they do
      // on the SDK's components. Only drawComponentBaseBox and drawParameterNames have an effect
      // here, while the SDK also draws the name box, grips and jagged edges.
      using (var capsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal))
      {
        if (drawComponentBaseBox)
          capsule.Render(graphics, Selected, Owner.Locked, false);
      }
      if (drawParameterNames)
        RenderComponentParameters(canvas, graphics, Owner, GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Selected, Owner.Locked, false));
    }

    public static void RenderComponentParameters(GH_Canvas canvas, Graphics graphics, IGH_Component owner, GH_PaletteStyle style)
    {
      using (var brush = new SolidBrush(style.Text))
        foreach (var p in owner.Params)
          graphics.DrawString(p.NickName ?? "", GH_FontServer.StandardAdjusted, brush, p.Attributes.Bounds, GH_TextRenderingConstants.CenterCenter);
    }

  }
}
