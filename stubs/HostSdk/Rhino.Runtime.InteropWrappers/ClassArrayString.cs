// Stand-in for the host SDK's ClassArrayString: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public class ClassArrayString : IDisposable
  {
    public object ConstPointer() => default;
    public void Add(string item) { }
    public string[] ToArray() => default;
    public IntPtr NonConstPointer() => default;
    public int Count { get; set; }

    public void Dispose() { }
  }
}
