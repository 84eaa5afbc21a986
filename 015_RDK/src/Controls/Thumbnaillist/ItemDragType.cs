/*
 * Down is 0, so an unset ItemDragType reads as Down.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls.Thumbnaillist
{
  internal enum ItemDragType
  {
    Down,
    Up,
    Drag,
    Start,
  }
}
