/*
 * Lets the user place a text entity by picking a point. The constructor computes the text's scaled
 * base transform. Each mouse move moves that base onto the active construction plane, with its
 * origin at the cursor. The text is drawn with the resulting transform as feedback. Call
 * GetTextPosition to run the pick; after a successful pick it returns a plane carried by the final
 * transform.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.UI
{
    class PositionTextGetpoint : GetPoint
  {
    /// <summary>
    /// Rebuilt on every mouse move, so GetTextPosition sees the transform for the last cursor
    /// position rather than the one set in the constructor.
    /// </summary>
    Transform m_text_xform;
    readonly Transform m_base_text_xform;
    readonly TextEntity m_text;
    readonly DimensionStyle m_dimension_style;

    public PositionTextGetpoint(RhinoDoc doc, Plane plane, TextEntity text, DimensionStyle dimensionStyle)
    {
      this.m_text = text;
      m_dimension_style = dimensionStyle;

      Plane world2Cplane = new Plane(plane);

      var view = View().ActiveViewport;
      var scale = AnnotationBase.GetDimensionScale(doc, dimensionStyle, view);
      m_base_text_xform = m_text.GetTextTransform(scale, m_dimension_style);
      m_text_xform = Transform.PlaneToPlane(m_text.Plane, world2Cplane);
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);

      //point on construction plane, OriginXAxisYAxis
      var cplane = new Plane(e.Viewport.ConstructionPlane())
      { Origin = e.Point };

      Transform xf = Transform.PlaneToPlane(Plane.WorldXY, cplane);
      // The scaled text transform applies first, then the move from world XY onto the
      // cursor-centred construction plane.
      m_text_xform = Transform.Multiply(xf, m_base_text_xform);

    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      base.OnDynamicDraw(e);

      e.Display.DrawText(m_text, ApplicationSettings.AppearanceSettings.FeedbackColor, m_text_xform);
    }


    public Result GetTextPosition(out Plane plane)
    {
      plane = new Plane(Plane.WorldXY);

      //get the point
      this.Get();

      // make sure we got the point okay
      var result = CommandResult();
      if (result == Rhino.Commands.Result.Success)
      {
        //get the text rotation before transform.
        var r = m_text.TextRotationRadians;
        //Transform the planes.
        Transform x_rot = Transform.Rotation(-r, plane.ZAxis, Point3d.Origin);

        // The rotation about the world Z axis is applied first because it is on the right of the
        // product, before the placement transform.
        m_text_xform *= x_rot;

        //transform the plane by the text transform,
        //for better feedback.
        plane.Transform(m_text_xform);
      }
      return result;
    }

  }
}
