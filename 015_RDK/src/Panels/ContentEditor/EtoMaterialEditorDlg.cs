#pragma warning disable 1591 // Missing XML commen for publicly visible type or member

namespace RDK.Panels.ContentEditor
{
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino.UI;
  using Rhino.UI.Controls;
  using System;
  using Rhino;
  using Rhino.Display;
  using Rhino.Render;
  using RDK.RenderContent;
  using Rhino.Render.DataSources;

  /// <summary>
  /// Fixed panel Guid, distinct from the texture and environment editor ids.
  /// </summary>
  [System.Runtime.InteropServices.Guid("6df2a957-f12d-42ea-9fa6-95d7920c1b76")]
  /// <summary>
  /// Represents a material editor dialog.
  /// </summary>
  public class EtoMaterialEditorDlg : ContentEditor
  {
    /// <summary>
    /// Public constructor.
    /// </summary>
    public EtoMaterialEditorDlg()
    {
      // Doc is only assigned by the serial-number constructor below.
      Kind = RenderContentKind.Material;

      // Initialize controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }

    /// <summary>
    /// Constructs material editor using the supplied Rhino compatible runtime serial number. 
    /// </summary>
    /// <param name="runtimserialnumber">The supplied runtime serial number.</param>
    public EtoMaterialEditorDlg(uint runtimserialnumber)
      : base(runtimserialnumber)
    {
      Kind = RenderContentKind.Material;
      // Doc is null if no open document has this runtime serial number.
      Doc = RhinoDoc.FromRuntimeSerialNumber(runtimserialnumber);

      // Initialize controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }
  }
}
