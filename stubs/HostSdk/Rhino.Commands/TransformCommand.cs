// Stand-in for the host SDK's base of commands that move objects: it moves them, or adds moved copies.
namespace Rhino.Commands
{
  public abstract class TransformCommand : Command
  {
    /// <summary>Moves each object of the list by the transform (as the document's Transform does), or adds a moved copy of each.</summary>
    protected void TransformObjects(Collections.TransformObjectList list, Geometry.Transform xform, bool copy, bool autoHistory)
    {
      foreach (var obj in list)
        obj.Document?.Objects.Transform(obj.Id, xform, !copy);
    }
  }
}
