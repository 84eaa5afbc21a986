/*
 * Reuses RdkCustomMaterialTextureSection unchanged, only passing its base constructor the
 * display-attribute material content type; the Guid attribute gives this class its own identifier.
 */
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

using System;
using System.Runtime.InteropServices;
using Container = Eto.Forms.Container;

namespace RDK.RenderContent
{
    [Guid("FDD4A683-7342-4D59-AC59-4715A5A8C104")]
    class RdkDisplayAttributeMaterialTextureSection : RdkCustomMaterialTextureSection
    {
        public RdkDisplayAttributeMaterialTextureSection()
            : base(Rhino.Render.ContentUuids.DisplayAttributeMaterialType)
        {
        }
    }
}
