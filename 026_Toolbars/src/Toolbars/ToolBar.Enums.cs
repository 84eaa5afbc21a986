/*
 * Enumerations for toolbar item link styles, button types and tab locations.
 */
using System.Collections.Generic; // Needed for List<T>
using System.Drawing;
using System.Security;
using System.Windows.Forms;

using Rhino;
using Rhino.UI.Controls.Internal;

namespace Toolbars
{
  // Enums
  internal enum ToolbarItemLinkStyle { Unlinked = -1, Normal = 1, FloatToTop = 0 };
  /// <summary>
  /// Button equals Bitmap, so both names compare equal.
  /// </summary>
  internal enum ToolbarItemButtonType { Bitmap, Separator, Sticky, ComboBox, Button = Bitmap };
  internal enum TabLocationKey { Top = 0, Bottom = 1, Right = 2, Left = 3 }
}
