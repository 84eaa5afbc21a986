namespace RDK.Controls.BreadCrumb
{
  /// <summary>
  /// The directions the breadcrumb's layouts run in (Eto's orientations, under the name the breadcrumb's files use).
  /// </summary>
  internal static class Orientation
  {
    public const Eto.Forms.Orientation Horizontal = Eto.Forms.Orientation.Horizontal;

    public const Eto.Forms.Orientation Vertical = Eto.Forms.Orientation.Vertical;
  }
}
