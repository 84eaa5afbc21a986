/*
 * Stores a drop-down size percentage for each kind of render content in this plug-in's own
 * persistent settings, under a NewContentCtrl child. When the plug-in or its settings cannot be
 * found, the getter returns the caller's default and the setter does nothing.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Controls.Definitions;
using RDK.Utilities;

using System;
using System.Linq;
using System.Security.Permissions;
using System.Text;

namespace RDK.Controls.Definitions
{
  class NewContentCtrlSettings
  {
    public static Rhino.PersistentSettings EnsureSettings()
    {
      var plugin = PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
      // Returns null instead of throwing, so both callers below must handle a missing settings
      // object.
      if (null == plugin)
        return null;
      var ps = Rhino.PersistentSettings.FromPlugInId(plugin.Id);
      return null == ps ? null : ps.AddChild("NewContentCtrl");
    }

    /// <summary>
    /// Builds the key by appending the name of each flag that is set, in the fixed order Material,
    /// Environment, Texture. For example, Material|Texture gives
    /// "DropDownSizePercentageMaterialTexture". A kind with none of these flags gets the bare
    /// prefix, so all such kinds share one value.
    /// </summary>
    private static System.String SizeKey(RenderContentKind kind)
    {
      var sb = new System.Text.StringBuilder("DropDownSizePercentage");

      if (kind.HasFlag(RenderContentKind.Material))
        sb.Append("Material");
      if (kind.HasFlag(RenderContentKind.Environment))
        sb.Append("Environment");
      if (kind.HasFlag(RenderContentKind.Texture))
        sb.Append("Texture");

      return sb.ToString();
    }

    public static int GetDropDownSizePercentage(RenderContentKind kind, int default_percentage)
    {
      var ps = EnsureSettings();
      return null == ps ? default_percentage : ps.GetInteger(SizeKey(kind), default_percentage);
    }

    public static void SetDropDownSizePercentage(RenderContentKind kind, int percentage)
    {
      var ps = EnsureSettings();
      ps?.SetInteger(SizeKey(kind), percentage);
    }
  }
} // RDK.Controls.Definitions
