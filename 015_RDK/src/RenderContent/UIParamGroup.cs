using System;
using System.Linq;

namespace RDK.RenderContent
{
  internal class UIParamGroup
  {
    // What type of parameter UI is shown.

    public static string None = "none";
    public static string BasicMetalRough = "pbr-show-ui-basic-metalrough";
    public static string Subsurface = "pbr-show-ui-subsurface";
    public static string Specularity = "pbr-show-ui-specularity";
    public static string Anisotropy = "pbr-show-ui-anisotropy";
    public static string Sheen = "pbr-show-ui-sheen";
    public static string Clearcoat = "pbr-show-ui-clearcoat";
    public static string Opacity = "pbr-show-ui-opacity";
    public static string Emission = "pbr-show-ui-emission";
    public static string BumpDisplacement = "pbr-show-ui-bump-displacement";
    public static string AmbientOcclusion = "pbr-show-ui-ambient-occlusion";

    /// <summary>
    /// Convert the parameter's 'show' group to its appropriate 'saved from' group.
    /// </summary>
    /// <param name="group_param">The param group name to check.</param>
    /// <returns>The appropriate param_group type.</returns>
    public static string SavedFromGroup(string group_param)
    {
      // Returns null for null, empty, None ("none") or any identifier without the "pbr-show-ui-"
      // prefix, so callers must handle null.
      if (string.IsNullOrEmpty(group_param) || !group_param.StartsWith(ShowPrefix))
        return null;

      // Keeps the suffix and swaps the prefix, so "pbr-show-ui-sheen" becomes
      // "pbr-saved-ui-sheen".
      return SavedPrefix + group_param.Substring(ShowPrefix.Length);
    }

    /// <summary>
    /// Every "show" identifier above must start with this prefix, or SavedFromGroup returns null
    /// for it.
    /// </summary>
    private static string ShowPrefix = "pbr-show-ui-";
    private static string SavedPrefix = "pbr-saved-ui-";
  }
}
