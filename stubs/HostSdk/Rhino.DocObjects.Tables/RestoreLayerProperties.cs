// Stand-in for the host SDK's layer properties a layer state restores.
using System;

namespace Rhino.DocObjects.Tables
{
  [Flags]
  public enum RestoreLayerProperties : uint
  {
    None = 0,
    Current = 1,
    Visible = 2,
    Locked = 4,
    Color = 8,
    Linetype = 16,
    PrintColor = 32,
    PrintWidth = 64,
    ViewportVisible = 128,
    ViewportColor = 256,
    ViewportPrintColor = 512,
    ViewportPrintWidth = 1024,
    RenderMaterial = 2048,
    All = 0xFFFFFFFF
  }
}
