/*
 * Lays out and draws a Grasshopper component whose body is a box showing the owner's expression
 * text, sized both to that text and to the number of parameter rows. Layout puts the pivot on an
 * integer point and builds the inner box around it. It then places the input and output parameters
 * against that box and derives the outer bounds from them. The inner box, kept in m_innerBounds,
 * is reused later for hit testing and drawing. A double click inside the text area opens the
 * owner's expression editor. Rendering draws wires on one channel and, on the other, the capsule,
 * the parameters and a text box that fades in with zoom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace MathComponents.ExpressionComponents
{
    public class Component_Expression_Attributes : GH_ComponentAttributes
    {
        public Component_Expression_Attributes(Component_Expression owner) : base(owner) { }
        /// <summary>
        /// The constructor passes a Component_Expression to the base, so this cast reads the owner
        /// back as that type.
        /// </summary>
        private Component_Expression Component { get { return (Component_Expression)(Owner); } }
        protected override void Layout()
        {
            // Converts the pivot to an integer point before anything else is placed relative to
            // it.
            Pivot = Grasshopper.Kernel.GH_Convert.ToPoint(Pivot);
            // Order matters here: the parameters are laid out against this inner box, and the
            // outer bounds depend on both sides of parameters.
            m_innerBounds = LayoutExpressionBox();
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
        }
        private RectangleF LayoutExpressionBox()
        {
            // Allows 20 units per row on the side with more parameters, with a minimum of 24. For
            // example, 3 inputs and 1 output give 60, while 1 input and 1 output give 20, which is
            // raised to 24.
            var h = Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count) * 20;
            h = Math.Max(h, 24);
            var font = ExpressionFont();
            // The width is the text width plus 16, and the box is centred on the pivot, so text
            // 100 wide gives a box from Pivot.X-58 to Pivot.X+58.
            var w = GH_FontServer.StringWidth(Component.Expression, font) + 16;
            // ExpressionFont builds a new font on every call, so each caller disposes it after
            // use.
            font.Dispose();
            return GH_Convert.ToRectangle(new RectangleF(
                Pivot.X - 0.5f * w,
                Pivot.Y - 0.5f * h,
                w, h
              ));
        }
        /// <summary>
        /// Divides the console font size by the UI scale.
        /// </summary>
        private Font ExpressionFont() { return GH_FontServer.NewFont(GH_FontServer.Console.FontFamily, GH_FontServer.Console.Size / GH_GraphicsUtil.UiScale); }
        /// <summary>
        /// Adds this object first, then the attributes of each parameter that the owner's parameter
        /// server enumerates.
        /// </summary>
        public override void AppendToAttributeTree(List<IGH_Attributes> attributes)
        {
            attributes.Add(this);
            foreach (var param in Owner.Params)
                param.Attributes.AppendToAttributeTree(attributes);
        }
        /// <summary>
        /// The text area is the inner box with its left edge moved 10 units right and its right
        /// edge unchanged, so a box from 0 to 116 becomes 10 to 116. Drawing and double-click hit
        /// testing share it, so the clickable area matches the drawn frame.
        /// </summary>
        private Rectangle ExpressionBounds
        {
            get
            {
                var r = GH_Convert.ToRectangle(m_innerBounds);
                r.X += 10;
                r.Width -= 10;
                return r;
            }
        }
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Only double clicks inside the text area open the editor; any other double click gets
            // the base behaviour.
            if (ExpressionBounds.Contains(e.CanvasLocation))
            {
                Component.ShowExpressionEditor();
                return GH_ObjectResponse.Handled;
            }
            return base.RespondToMouseDoubleClick(sender, e);
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Only the Wires and Objects channels draw anything; other channels fall through with
            // no output.
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    base.Render(canvas, graphics, channel);
                    break;
                case GH_CanvasChannel.Objects:
                    var bounds = Bounds;
                    // IsVisible takes the rectangle by ref, so a copy is passed and written back;
                    // nothing is drawn when the bounds, with a 10-unit margin, are off screen.
                    bool visible = canvas.Viewport.IsVisible(ref bounds, 10);
                    Bounds = bounds;
                    if (visible)
                    {
                        graphics.SmoothingMode = Drawing2D.SmoothingMode.HighQuality;
                        var palette = GH_Palette.Normal;
                        // Runtime message levels other than Warning and Error keep the Normal
                        // palette.
                        switch (Owner.RuntimeMessageLevel)
                        {
                            case GH_RuntimeMessageLevel.Warning:
                                palette = GH_Palette.Warning;
                                break;
                            case GH_RuntimeMessageLevel.Error:
                                palette = GH_Palette.Error;
                                break;
                        }
                        var capsule = GH_Capsule.CreateCapsule(Bounds, palette);
                        foreach (var param in Owner.Params.Input)
                            capsule.AddInputGrip(param.Attributes.InputGrip.Y);
                        // The left edge is jagged only when there are no inputs; the right edge is
                        // never jagged.
                        capsule.SetJaggedEdges(
                          Owner.Params.Input.Count == 0,
                          false
                          );
                        // This reads Output[0], so the owner must have at least one output
                        // parameter.
                        capsule.AddOutputGrip(Owner.Params.Output[0].Attributes.OutputGrip.Y);
                        capsule.Render(graphics, Selected, Owner.Locked, Owner.Hidden);
                        var impliedStyle = GH_CapsuleRenderEngine.GetImpliedStyle(capsule.Palette, Selected, Owner.Locked, Owner.Hidden);
                        RenderComponentParameters(canvas, graphics, Owner, impliedStyle);
                        // Maps zoom between 0.5 and 0.8 onto 0–255, and the text box is drawn only
                        // when the result exceeds 5. The fill uses 30% of that alpha: at 255 this
                        // gives Convert.ToInt32(76.5), which rounds to 76.
                        int alpha = GH_GraphicsUtil.BlendInteger(0.5, 0.8, 0, 255, canvas.Viewport.Zoom);
                        if (alpha > 5)
                        {
                            var fillBrush = new SolidBrush(Color.FromArgb(Convert.ToInt32(0.3 * alpha), Color.White));
                            var pen = new Pen(Color.FromArgb(alpha, impliedStyle.Edge));
                            var textBrush = new SolidBrush(Color.FromArgb(alpha, impliedStyle.Text));
                            var exprBounds = ExpressionBounds;
                            graphics.FillRectangle(fillBrush, exprBounds);
                            graphics.DrawRectangle(pen, exprBounds);
                            // Crisp text is used only at a zoom of exactly 1; every other zoom
                            // uses smooth text.
                            if (canvas.Viewport.Zoom == 1f)
                                graphics.TextRenderingHint = GH_TextRenderingConstants.GH_CrispText;
                            else
                                graphics.TextRenderingHint = GH_TextRenderingConstants.GH_SmoothText;
                            var font = ExpressionFont();
                            graphics.DrawString(Component.Expression, font, textBrush, exprBounds, GH_TextRenderingConstants.CenterCenter);
                            // The font, brushes and pen are created on each render and released
                            // here.
                            font.Dispose();
                            fillBrush.Dispose();
                            pen.Dispose();
                            textBrush.Dispose();
                        }

                        capsule.Dispose();
                        // Drawn last, so the variable-parameter controls sit on top of the capsule
                        // and the text box.
                        RenderVariableParameterUI(canvas, graphics);
                    }
                    break;
            }
        }
    }
}
