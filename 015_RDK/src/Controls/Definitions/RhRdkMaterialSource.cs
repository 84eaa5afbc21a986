/*
 * Lists where a material comes from: none, layer, parent or object.
 */
#pragma warning disable 1591

namespace RDK.Controls.Definitions
{
  internal enum RhRdkMaterialSource
  {
    None    = 0,
    Layer   = 1,
    Parent  = 2,
    Object  = 3,
  }

}
#pragma warning restore 1591
