// Stand-in for the node editor SDK's object change event arguments.
using System;

namespace Grasshopper.Kernel
{
  public class GH_ObjectChangedEventArgs : EventArgs
  {
    public GH_ObjectChangedEventArgs(IGH_DocumentObject sender, GH_ObjectEventType type)
    {
      Sender = sender;
      Type = type;
    }

    public IGH_DocumentObject Sender { get; }
    public GH_ObjectEventType Type { get; }

    /// <summary>What a Custom change is, by name.</summary>
    public string CustomType { get; set; }
  }
}
