// Stand-in for the host SDK's RdkObjectManagerItem: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkObjectManagerItem
  {
    public List<UserInterfaceCommand> GetCommands() => new List<UserInterfaceCommand>();
    public Rhino.Render.ObjectManagerItemIterator NewIterator() => default;
    public void SetPropertyValue(Guid id, Rhino.Render.Variant arg1) { }
    public System.Drawing.Bitmap PropertyIcon(Guid prop_type, int size) => null;
    public Rhino.Render.PropertyInfo PropertyInfo(Guid prop_type, System.Drawing.Size arg1) => default;
    public Guid Property(int i) => default;
    public int PropertyCount() => default;
    public bool Selected { get; set; }
    public bool IsSelectable() => default;
    public System.Drawing.Bitmap GetPreview(System.Drawing.Size size) => null;
    public System.Drawing.Bitmap Icon(int size) => null;
    public Guid ClientId() => default;
    public string InstanceId() => default;
    public string Name { get; set; }
  }
}
