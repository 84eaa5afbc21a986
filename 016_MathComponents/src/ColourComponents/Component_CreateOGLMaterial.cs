/*
 * Builds a Rhino DisplayMaterial for OpenGL preview from diffuse, specular and emission colours, a
 * transparency value and an integer shine. The material is output wrapped in a GH_Material through
 * a Param_OGLShader output.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace MathComponents.ColourComponents
{
  public class Component_CreateOGLMaterial : GH_Component
  {
    public Component_CreateOGLMaterial()
      : base("Create Material", "Material", "Create an OpenGL material.", "Display", "Preview")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // These defaults let an unconnected component still produce a material: hot pink diffuse,
      // white specular, black emission, opaque, and no shine.
      pManager.AddColourParameter("Diffuse", "Kd", "Colour of the diffuse channel", GH_ParamAccess.item, System.Drawing.Color.HotPink);
      pManager.AddColourParameter("Specular", "Ks", "Colour of the specular highlight", GH_ParamAccess.item, System.Drawing.Color.White);
      pManager.AddColourParameter("Emission", "Ke", "Emissive colour of the material", GH_ParamAccess.item, System.Drawing.Color.Black);
      pManager.AddNumberParameter("Transparency", "T", "Amount of transparency (0.0 = opaque, 1.0 = transparent", GH_ParamAccess.item, 0.0);
      pManager.AddIntegerParameter("Shine", "S", "Amount of shinyness (0 = none, 1 = low shine, 100 = max shine", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      Param_OGLShader param_shader = new Param_OGLShader();
      pManager.AddParameter(param_shader, "Material", "M", "Resulting material", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // These starting values are overwritten by GetData when the reads succeed. If any of the
      // five reads fails, nothing is output.
      System.Drawing.Color Kd = System.Drawing.Color.Gray;
      System.Drawing.Color Ks = System.Drawing.Color.White;
      System.Drawing.Color Ke = System.Drawing.Color.Black;
      double T = 0.0;
      int Shine = 0;
      
      if (DA.GetData(0, ref Kd) &&
        DA.GetData(1, ref Ks) &&
        DA.GetData(2, ref Ke) &&
        DA.GetData(3, ref T) &&
        DA.GetData(4, ref Shine))
      {
        // Shine is mapped from 0..100 to 0..1 and then clamped. For example, 40 gives 0.4, 150
        // gives 1.0 and -5 gives 0.
        double shine = ((double)Shine / 100);
        if (shine < 0) shine = 0;
        if (shine > 1) shine = 1;

        // The argument order is diffuse, specular, ambient (fixed at black), emission, shine,
        // transparency. Transparency T is passed on without clamping, unlike shine.
        DisplayMaterial display_material = new DisplayMaterial(Kd, Ks, System.Drawing.Color.Black, Ke, shine, T);
        
        GH_Material mat = new GH_Material(display_material);
        DA.SetData(0, mat);
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.primary;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{76975309-75A6-446a-AFED-F8653720A9F2}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.CreateShader_24x24;
      }
    }
  }

}
