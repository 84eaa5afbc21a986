using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Color = System.Drawing.Color;

namespace Commands.Commands.ViewCaptureCommand
{
  /// <summary>
  /// Specifies possible unit types used to specify sizes.
  /// </summary>
  enum SizeUnit
  {
    /// <summary>
    /// Explicit values fix the numbering, so reordering members leaves stored settings reading back
    /// the same unit.
    /// </summary>
    Pixels = 0,
    Inches = 1,
    Millimeters = 2,
    Centimeters = 3
  }

  /// <summary>
  /// Specifies aspect ratio resolutions.
  /// </summary>
  enum Resolutions
  {
    /// <summary>
    /// Viewport and Custom come first; preset resolutions follow, named by width and height in
    /// pixels.
    /// </summary>
    Viewport,
    Custom,
    R640X480,
    R800X600,
    R1024X768,
    R1280X960,
    R1600X1200,
    R2048X1536,
    R2560X1920,
    R3200X2400,
    /// <summary>
    /// Widescreen presets follow the four-by-three ones, so ordinal position does not track size.
    /// </summary>
    R852X480,
    R1280X720,
    R1366X768,
    R1920X1080,
  };
}
