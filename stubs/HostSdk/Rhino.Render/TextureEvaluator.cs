// Stand-in for the host SDK's TextureEvaluator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class TextureEvaluator
  {
    public TextureEvaluator() { }
    public TextureEvaluator(RenderTexture.TextureEvaluatorFlags evaluatorFlags) { }
    public void Dispose() { }
    public virtual Rhino.Display.Color4f GetColor(Rhino.Geometry.Point3d uvw, Rhino.Geometry.Vector3d vecRayDiff, Rhino.Geometry.Vector3d vecRayDiff2) => default;
    public IntPtr CppPointer { get; set; }
  }
}
