using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using FieldComponents.Properties;

namespace FieldComponents
{
  /// <summary>
  /// Code behind for the simple symbol display component
  /// </summary>
  public class Component_CreateSimplePointShaderDisplay : GH_Component
  {
    private bool _degrees;

    /// <summary>
    /// Component Constructor
    /// </summary>
    public Component_CreateSimplePointShaderDisplay()
      : base("Symbol (Simple)", "SymSim", "Simple symbol display properties", "Display", "Preview")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // The default 13 is an integer passed straight to SymbolStyle, so it depends on the numeric
      // values of the enum members.
      pManager.AddIntegerParameter("Style", "X", "Symbol style", GH_ParamAccess.item, 13);
      pManager.AddNumberParameter("Size", "S", "Primary radius or outer size", GH_ParamAccess.item, 12.0);
      pManager.AddAngleParameter("Rotation", "R", "Rotation angle", GH_ParamAccess.item, 0.0);
      pManager.AddColourParameter("Colour", "C", "Main colour", GH_ParamAccess.item, System.Drawing.Color.HotPink);

      // Input 0 must stay an integer parameter, or the cast yields null and the presets cannot be
      // assigned.
      AssignStylePresets(pManager[0] as Grasshopper.Kernel.Parameters.Param_Integer);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddParameter(new Parameter_SymbolDisplayProperties(), "Symbol Display", "D", "Symbol display properties", GH_ParamAccess.item);
    }

    internal static void AssignStylePresets(Grasshopper.Kernel.Parameters.Param_Integer param)
    {
      // Get a sorted list of symbol field types.
      var types = new SortedList<string, int>();
      foreach(var type in Enum.GetValues(typeof(SymbolStyle)).Cast<SymbolStyle>())
      {
        types.Add(SymbolDisplay.GrasshopperStyleName(type), (int) type);
      }

      // Assign value presets to the type parameter.
      for (int i = 0; i < types.Count; i++)
        param.AddNamedValue(types.Keys[i], types.Values[i]);
    }

    /// <summary>
    /// Before Solve code.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
      // The degrees flag is read once per solution, since it belongs to the parameter rather than
      // to each data item.
      _degrees = (Params.Input[2] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees;
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Inputs
      int type = -1;
      double size = 0.0;
      double rotation = 0.0;
      System.Drawing.Color colour = System.Drawing.Color.Empty;

      // Get and check data.
      if (!DA.GetData(0, ref type))
        return;
      if (!DA.GetData(1, ref size))
        return;
      if (!DA.GetData(2, ref rotation))
        return;
      if (!DA.GetData(3, ref colour))
        return;

      // Check invariants.
      if (size <= 0.0)
        return;

      if (_degrees)
        rotation = RhinoMath.ToRadians(rotation);

      // Clean inputs
      SymbolStyle style = SymbolStyle.Pin;
      try
      {
        // Casting an integer to an enum never throws, so out-of-range numbers pass through as
        // undefined styles rather than reaching the catch.
        style = (SymbolStyle)type;
      }
      catch (Exception)
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not a valid symbol style");
      }

      double hole = 0.0;
      // The edge width is 10% of the size with a minimum of 1; for example a size of 12 gives 1.2
      // and a size of 5 gives 1.
      double width = Math.Max(1.0, size * 0.1);

      switch (style)
      {
        case SymbolStyle.Pin:
        case SymbolStyle.Circle_open:
        case SymbolStyle.Square_open:
          // Only these styles get a hole of half the size; every other style keeps a zero hole,
          // which means it is filled.
          hole = size * 0.5;
          break;
      }

      var model = new SymbolDisplay()
      {
        WorldSpace = false,
        Style = style,
        PrimaryRadius = (float)size,
        SecondaryRadius = (float)hole,
        FillColour = colour,
        EdgeColour = Grasshopper.GUI.GH_GraphicsUtil.ScaleColour(colour, 0.5),
        EdgeWidth = (float)width,
        Rotation = (float)rotation
      };

      DA.SetData(0, model);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    /// <value>Guid identifier for this component</value>
    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{79747717-1874-4C34-B790-FAEF53B50569}");
      }
    }

    /// <summary>
    /// Gets the icon for this component
    /// </summary>
    /// <value>Icon for this component</value>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Resources.SimpleSymbol_24x24;
      }
    }

    /// <summary>
    /// Gets the exposure of this component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }
  }
}
