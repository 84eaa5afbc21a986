// Stand-in for the host SDK's PreviewJobSignature: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewJobSignature : IDisposable
  {
    public void Dispose() { }
    public bool Compare(Rhino.Render.PreviewJobSignature pJS) => default;
    public bool Comapre(object pJS) => default;
    public enum Reason
    {
      AlternateButtonDrag,
      Other,
    }
    public object CppPointer { get; set; }
  }
}
