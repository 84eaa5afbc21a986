// Stand-in for the host SDK's detail view of a layout page: this host has no layouts, so the document holds none.
namespace Rhino.DocObjects
{
  public class DetailViewObject : RhinoObject
  {
    internal DetailViewObject(Geometry.GeometryBase geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    /// <summary>The detail's viewport onto the model.</summary>
    public Display.RhinoViewport Viewport { get; } = new Display.RhinoViewport();

    /// <summary>Model to page transform of the detail.</summary>
    public Rhino.Geometry.Transform WorldToPageTransform { get; internal set; } = Rhino.Geometry.Transform.Identity;
  }
}
