/*
 * Holds a named layer state for display: the name, display text that starts equal to the name and
 * can be changed, and an icon shared by all instances. Compare orders states by name.
 */
using System;
using System.Runtime.CompilerServices;

using Rhino;
using Rhino.UI;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Resources;

namespace Commands.Commands.LayerStateManager
{
    class LayerState
    {
        public LayerState(string name)
        {
            Name = name;
            Text = name;

            // The icon is looked up on first construction and reused. If the lookup returns null,
            // later constructions try again.
            if (g_image == null)
            {
                g_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LayerstatePng);
            }
            Image = g_image;
        }

        public Image Image { get; private set; }
        public string Name { get; private set; }
        public string Text { get; set; }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Ordinal and case-insensitive, so "Plan" and "plan" compare equal.
        /// </summary>
        public static int Compare(LayerState a, LayerState b)
        {
            return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        }
        static private Image  g_image; 
    }

}
