// Stand-in for the host's own bitmap texture: a texture of one image file (its Filename), a type the host itself
// provides rather than a plug-in.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Render
{
  [Guid("00000000-0000-0000-0001-000000000004")]
  internal class BitmapTexture : RenderTexture
  {
    public override string TypeName => "Bitmap Texture";
  }
}
