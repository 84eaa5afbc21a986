// Stand-in for the host SDK's arguments of an object properties page: the document and its selected objects.
using System;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.UI
{
  public class ObjectPropertiesPageEventArgs : EventArgs
  {
    internal ObjectPropertiesPageEventArgs(RhinoDoc doc, RhinoObject[] objects)
    {
      Document = doc;
      Objects = objects ?? new RhinoObject[0];
    }

    public RhinoDoc Document { get; }

    public RhinoObject[] Objects { get; }

    public uint DocRuntimeSerialNumber => Document?.RuntimeSerialNumber ?? 0;

    public Display.RhinoView View => Document?.Views.ActiveView;

    public Display.RhinoViewport Viewport => View?.ActiveViewport;

    /// <summary>The objects of those types (all of them for AnyObject).</summary>
    public RhinoObject[] GetObjects(ObjectType filter) => Objects.Where(o => filter == ObjectType.AnyObject || (o.ObjectType & filter) != 0).ToArray();

    public T[] GetObjects<T>() where T : RhinoObject => Objects.OfType<T>().ToArray();

    public bool IncludesObjectsType(ObjectType objectTypes) => Objects.Any(o => (o.ObjectType & objectTypes) != 0);
  }
}
