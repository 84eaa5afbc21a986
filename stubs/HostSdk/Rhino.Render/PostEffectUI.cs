// Stand-in for the host SDK's PostEffectUI: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PostEffectUI
  {
    public object CppPointer { get; set; }
    public PostEffectUI(IntPtr postEffectUI) { }
  }
}
