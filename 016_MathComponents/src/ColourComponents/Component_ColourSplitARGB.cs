/*
 * Splits a colour into its four ARGB channels, either as 0..1 doubles or as raw 0..255 integers,
 * depending on a per-instance flag. The flag is flipped from the component's context menu and
 * shown on the canvas through Message. Write and Read save and restore it with the document. Each
 * flip records an undo step and expires the solution, so the outputs recompute in the new mode.
 */
using System;
using System.Drawing;

using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.ColourComponents
{
  /// <summary>
  /// Represents a component that splits a colour into four channel values.
  /// </summary>
  public class Component_ColourSplitARGB : GH_Component
  {
    /// <summary>
    /// True means integer channels; false, the default, means unit doubles. It is kept in step with
    /// Message by calling UpdateMessage after every change.
    /// </summary>
    bool m_integers;

    public Component_ColourSplitARGB() : base("Split ARGB", "ARGB", "Split a colour into floating point {ARGB} channels.", "Display", "Colour")
    {
      m_integers = false;
      // Sets the initial [0-1] label so a freshly placed component already shows its mode.
      UpdateMessage();
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Input colour", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Alpha", "A", "Alpha channel", GH_ParamAccess.item);
      pManager.AddNumberParameter("Red", "R", "Red channel", GH_ParamAccess.item);
      pManager.AddNumberParameter("Green", "G", "Green channel", GH_ParamAccess.item);
      pManager.AddNumberParameter("Blue", "B", "Blue channel", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Colour col = null;
      if (!DA.GetData<GH_Colour>(0, ref col))
        return;
      // An invalid colour also leaves the outputs unset.
      if (!col.IsValid) return;

      if( m_integers )
      {
        // Byte values go into the number outputs unchanged, so red 51 stays 51.
        DA.SetData(0, col.Value.A);
        DA.SetData(1, col.Value.R);
        DA.SetData(2, col.Value.G);
        DA.SetData(3, col.Value.B);
      }
      else
      {
        // The cast makes this a floating-point division, so red 51 gives 0.2. Integer division
        // would give 0 for every channel below 255.
        DA.SetData(0, ((double)col.Value.A / 255));
        DA.SetData(1, ((double)col.Value.R / 255));
        DA.SetData(2, ((double)col.Value.G / 255));
        DA.SetData(3, ((double)col.Value.B / 255));
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{350F7D03-A48F-4121-BCEE-328CFE1ED9EF}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.SplitARGB_24x24;
      }
    }

    protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      // The checked state mirrors m_integers each time the menu is built.
      GH_DocumentObject.Menu_AppendItem(menu, "Integer Channels", MenuIntegerChannelClicked, true, m_integers).ToolTipText = "When checked, channel values will be integers [0~255] instead of floats [0.0~1.0]";
    }

    private void MenuIntegerChannelClicked(Object sender, EventArgs e)
    {
      // The undo event is recorded before the flag flips, so undoing restores the previous mode.
      RecordUndoEvent("Integer Channels");
      m_integers = !m_integers;
      UpdateMessage();
      // Passing true asks for a new solution right away, so the outputs switch mode immediately.
      ExpireSolution(true);
    }
    
    private void UpdateMessage()
    {
      if (m_integers)
        Message = "[0-255]";
      else
        Message = "[0-1]";
    }

    #region IO Methods
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // Only the true state is written. An absent key therefore means float mode.
      if( m_integers )
        writer.SetBoolean("IntegerChannels", true);

      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // The flag is reset first, so a file without the key loads in float mode rather than keeping
      // the current value.
      m_integers = false;
      reader.TryGetBoolean("IntegerChannels", ref m_integers);

      UpdateMessage();

      return base.Read(reader);
    }
    #endregion
  }
}
