/*
 * Right is 0, so a default-initialized value is Right.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls
{
  internal enum NavigationButtonType
  {
    Right,
    Left,
  }
}
