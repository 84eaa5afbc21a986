/*
 * Reads and writes three boolean lights-panel preferences, kept in a LightsPanel child of the
 * settings that RdkUtilities.EnsureSettingsDialogs returns. Every getter and setter fetches that
 * child again through EnsureSettings, so no settings object is held between calls.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;

namespace RDK.Controls.Definitions
{
    class LightsPanelSettings
    {
        /// <summary>
        /// Each Get/Set pair below shares one key string, so renaming a key in only one of the two
        /// methods would split reads from writes.
        /// </summary>
        public static Rhino.PersistentSettings EnsureSettings()
        {
            Rhino.PersistentSettings ps = RdkUtilities.EnsureSettingsDialogs();
            return ps.AddChild("LightsPanel");
        }

        public static void SetShowLightsOnLayersOff(bool value)
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            ps.SetBool("ShowLightsOnLayersOff", value);
        }
        /// <summary>
        /// When the key has never been stored, the defaults apply: lights on layers that are off
        /// are hidden (false), while ShowGroups and SelectionToViewport are on (true).
        /// </summary>
        public static bool GetShowLightsOnLayersOff()
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            return ps.GetBool("ShowLightsOnLayersOff", false);
        }

        public static void SetShowGroups(bool value)
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            ps.SetBool("ShowGroups", value);
        }
        public static bool GetShowGroups()
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            return ps.GetBool("ShowGroups", true);
        }

        public static void SetSelectionToViewport(bool value)
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            ps.SetBool("SelectionToViewport", value);
        }
        public static bool GetSelectionToViewport()
        {
            Rhino.PersistentSettings ps = EnsureSettings();
            return ps.GetBool("SelectionToViewport", true);
        }
    }
}
