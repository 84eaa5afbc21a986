/*
 * Marks where separators go around a menu item.
 */
#pragma warning disable 1591

namespace RDK.Controls.Definitions
{
  internal enum Separator
  {
    kNone   = 0,
    kBefore = 1,
    kAfter  = 2,
    /// <summary>
    /// Its value 3 is numerically kBefore (1) plus kAfter (2).
    /// </summary>
    kBoth   = 3
  }
}

#pragma warning restore 1591
