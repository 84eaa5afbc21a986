/*
 * SimpleItem is 0 and so the default, and Normal is 9.
 */
using System;
using System.Collections.Generic;

namespace RDK.Controls.Thumbnaillist
{
  internal enum ItemType
  {
    SimpleItem,
    AddButtonItem,
    DropDownItem,
    NoContentItem,
    VariesItem,
    AssignByParent,
    AssignByLayer,
    SingleContent,
    Content,
    Normal,
  }
}
