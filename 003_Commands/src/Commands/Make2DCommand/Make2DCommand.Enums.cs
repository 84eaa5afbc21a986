/*
 * Declares the option sets for a two-dimensional drawing command: where output properties come
 * from, text justification, view layout, and the kind of each output curve. Warning 1591 (missing
 * XML documentation) is suppressed for these public-facing names.
 */
#pragma warning disable 1591

using System.Drawing;
using System.Drawing.Drawing2D;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Windows.Forms;
using Rhino.UI;
using Rhino.Collections;

namespace Commands.Commands.Make2DCommand
{
  enum OutputProperties
  {
    FromInputObjects,
    ByOutputLayers,
    MaintainSourceLayers,
  };

  enum JustificationStyle
  {
    LeftJustified, Centered
  }

  enum LayoutStyle
  {
    View, CPlane, Us4View, Eu4View
  }

  /// <summary>
  /// Lines, tangents and cut planes each come in Visible and Hidden pairs; Unknown, as member zero,
  /// is the default value of an unset field.
  /// </summary>
  enum HiddenLineCurveOutputType
  {
    Unknown,
    VisibleLine,
    HiddenLine,
    VisibleTangent,
    HiddenTangent,
    VisibleCutPlane,
    HiddenCutPlane,
    VisibleSceneSilhouette,
    Annotation,
    Dot,
    Rectangle,
    Point,
    None
  };
}
