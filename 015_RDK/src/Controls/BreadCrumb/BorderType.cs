namespace RDK.Controls.BreadCrumb
{
  /// <summary>
  /// The side of a control that a border line is drawn on.
  /// </summary>
  internal enum BorderType
  {
    Top,
    Bottom,
    Left,
    Right,
  }
}
