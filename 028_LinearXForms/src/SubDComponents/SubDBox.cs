/*
 * Builds a SubD from a box by first meshing the box and then converting that mesh. All three
 * inputs must be read successfully, or the solve ends with no output. The density sets how many
 * faces each box side is split into along every direction, and values below 1 are raised to 1 with
 * a warning. The crease flag only switches the interior crease test used during conversion.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;


namespace SubDComponents
{
    public class SubDBox : GH_Component
    {
        public SubDBox()
          : base("SubD Box", "SubDBox", "Create a subdivision box", "Surface", "SubD")
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{10487E4E-A405-48B5-B188-5A8A6328418B}"); }
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBoxParameter("Box", "B", "Box", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Density", "D", "Subdivision density", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Creases", "C", "Sharp box creases", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Box box = new Box();
            int density = 2;
            bool sharpCreases = false;

            if (!access.GetData(0, ref box)) { return; }
            if (!access.GetData(1, ref density)) { return; }
            if (!access.GetData(2, ref sharpCreases)) { return; }

            // For example, a density of 0 or -4 becomes 1, which gives one quad face per box side.
            if (density < 1)
            {
                density = 1;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Box density must be one or higher.");
            }

            // Mesh vertices act as control points rather than points the surface passes through,
            // and no convex corners are forced. Crease detection at doubled mesh edges is turned
            // on only when C is true.
            var options = new SubDCreationOptions
            {
                InterpolateMeshVertices = false,
                ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None,
                InteriorCreaseTest = sharpCreases ? SubDCreationOptions.InteriorCreaseOption.AtMeshDoubleEdge : SubDCreationOptions.InteriorCreaseOption.None
            };

            // The same density is used on all three axes, so a density of 3 splits every box side
            // into 3 by 3 faces.
            var mesh = Mesh.CreateFromBox(box, density, density, density);
            var subdBox = SubD.CreateFromMesh(mesh, options);

            access.SetData(0, subdBox);
        }
    }
}
