/*
 * A display conduit that draws the wireframe of each mesh in a supplied list over the viewport, in
 * a highlight color that starts as the selected-object color.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Commands.Commands
{
    class PreviewMesh : DisplayConduit
    {
        public Color HilightColor { get; set; } = ApplicationSettings.AppearanceSettings.SelectedObjectColor;
        public Action UpdateFunction { get; set; } = null;

        List<Mesh> m_preview_mesh_list;

        public void SetPreviewMesh(List<Mesh> meshList)
        {
            // The list reference is kept, not copied, so later changes to the list appear on the
            // next redraw; a null list draws nothing.
            m_preview_mesh_list = meshList;
        }

        protected override void DrawOverlay(DrawEventArgs e)
        {
            if (m_preview_mesh_list != null)
            {
                foreach (var mesh in m_preview_mesh_list)
                {
                    e.Display.DrawMeshWires(mesh, HilightColor);
                }
            }
        }
    }
}
