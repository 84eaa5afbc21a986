// Stand-in for the host SDK's GroundPlane: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  /// <summary>
  /// Keeps each ground-plane setting as a plain property, stored only in this object.
  /// </summary>
  public class GroundPlane
  {
    public bool TextureOffsetLocked { get; set; }
    public bool TextureSizeLocked { get; set; }
    public double TextureRotation { get; set; }
    public Rhino.Geometry.Vector2d TextureSize { get; set; }
    public Rhino.Geometry.Vector2d TextureOffset { get; set; }
    public bool ShadowOnly { get; set; }
    public double Altitude { get; set; }
    public bool AutoAltitude { get; set; }
    public bool ShowUnderside { get; set; }
    public bool Enabled { get; set; }
    public Guid MaterialInstanceId { get; set; }
  }
}
