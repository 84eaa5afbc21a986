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

    public T[] GetObjects<T>() where T : RhinoObject => Objects.OfType<T>().ToArray();

    public bool IncludesObjectsType(ObjectType objectTypes) => Objects.Any(o => (o.ObjectType & objectTypes) != 0);
  }
}
