/*
 * Exposes Rhino's standard layout padding and spacing for the annotation-style panels.
 */
using Eto.Drawing;

namespace Commands.UI.AnnotationStyles
{
  static class StandardLayout
  {
    public static Padding Padding => Rhino.UI.Controls.RhinoLayout.Padding();
    public static Size Spacing => Rhino.UI.Controls.RhinoLayout.Spacing();
  }
}
