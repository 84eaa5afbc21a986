/*
 * Applies one vertex tag to a list of SubD vertices identified by their integer IDs. SolveInstance
 * parses the tag text with ParseVertexTag. When the tag is not recognised or no IDs are given, the
 * input SubD is passed through unchanged. Otherwise the vertices are tagged on a duplicate, so the
 * incoming SubD is not edited. Each ID that cannot be parsed or found raises an error, but the
 * remaining IDs are still tagged and the result is still output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SubDComponents
{
    public class SubDVertexTags : GH_Component
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SubDVertexTags"/> class.
        /// </summary>
        public SubDVertexTags()
          : base("SubD Vertex Tags", "SubDVTags", "Set the vertex tags of a SubD shape.", "Surface", "SubD")
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{954A8963-BB2C-4847-9012-69FF34ACDDD5}"); }
        }

        /// <summary>
        /// Gets the icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return XformComponents.Properties.Resources.SubDVertexTags_24x24;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Registers all the input parameters.
        /// </summary>
        /// <param name="pManager">The manager.</param>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "SubD to modify.", GH_ParamAccess.item);
            pManager.AddTextParameter("Vertex Tag", "T", "Vertex tag descriptor. (S=smooth, C=crease, L=corner, D=dart)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Vertex IDs", "V", "Vertex identifiers.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters.
        /// </summary>
        /// <param name="pManager">The manager.</param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Modified SuD shape.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="access">
        /// The DA object is used to retrieve from inputs and store in outputs.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD subd = null;
            if (!access.GetData(0, ref subd)) { return; }
            string descriptor = null;
            // The IDs are collected as text and parsed one by one below with int.TryParse.
            var ids = new List<GH_String>();

            access.GetData(1, ref descriptor);
            var tag = ParseVertexTag(descriptor);
            // An unknown descriptor is reported as an error, but the input SubD is still passed to
            // the output.
            if (tag == SubDVertexTag.Unset)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Vertex tags must either be 'smooth', 'crease', 'corner', or 'dart'.");
                access.SetData(0, subd);
                return;
            }

            access.GetDataList(2, ids);

            // With no IDs there is nothing to tag, so the input is returned without being
            // duplicated.
            if (ids.Count == 0)
            {
                access.SetData(0, subd);
                return;
            }

            // Tags are set on a copy so that the SubD held by upstream components is not modified.
            subd = (SubD)subd.Duplicate();

            foreach(var id in ids)
            {
                // Null or blank entries are skipped silently, unlike non-numeric or unknown IDs,
                // which raise an error.
                if (id == null || string.IsNullOrWhiteSpace(id.Value)) continue;

                int vid;
                // A failed parse and a Find that yields no vertex both leave vert null, so both
                // cases end in the same error message.
                var vert = int.TryParse(id.Value, out vid) ? subd.Vertices.Find(vid) : null;
                if (vert != null)
                {
                    vert.Tag = tag;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{id}' is not a valid SubD vertex identifier.");
                }
            }
            access.SetData(0, subd);
        }

        /// <summary>
        /// Only the first character after trimming decides the tag, except 'c', which means corner
        /// when the text starts with "corner" in any case and crease otherwise. For example, "
        /// Crease" gives Crease, "CORNER" gives Corner, "L" gives Corner, "spike" gives Smooth, and
        /// "x" or blank text gives Unset.
        /// </summary>
        private static SubDVertexTag ParseVertexTag(string descriptor)
        {
            if (string.IsNullOrWhiteSpace(descriptor))
                return SubDVertexTag.Unset;

            descriptor = descriptor.Trim();

            switch (descriptor[0])
            {
                case 'S':
                case 's':
                    return SubDVertexTag.Smooth;

                case 'C':
                case 'c':
                    if (descriptor.StartsWith("corner", StringComparison.OrdinalIgnoreCase))
                        return SubDVertexTag.Corner;
                    return SubDVertexTag.Crease;

                case 'L':
                case 'l':
                    return SubDVertexTag.Corner;

                case 'D':
                case 'd':
                    return SubDVertexTag.Dart;

            }
            return SubDVertexTag.Unset;
        }
        #endregion
    }
}
