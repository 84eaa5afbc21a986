/*
 * Unknown is 0 and the default; the others run from cylindrical (1) to ocs (10).
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal enum TextureMapping_Types
  {
    Unknown,
    cylindrical,
    spherical,
    planar_uvw,
    planar_uv,
    surface,
    custom,
    capped_cylindrical,
    box_sides_only,
    box,
    ocs,
  }
}
