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
  /// Fixed panel Guid; it must stay distinct from the material and environment editor ids.
  /// </summary>
  [System.Runtime.InteropServices.Guid("8df2a957-f12d-42ea-9fa6-95d7920c1b76")]
  /// <summary>
  /// Represents a render content texture editor panel.
  /// </summary>
  public class EtoTextureEditorDlg : ContentEditor
  {
    /// <summary>
    /// Public constructor.
    /// </summary>
    public EtoTextureEditorDlg() 
    {
      // Doc stays unset on this path; only the serial-number constructor assigns it.
      Kind = RenderContentKind.Texture;

      // Initialize embedded controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }

    /// <summary>
    /// Constructs Texture editor using the supplied Rhino compatible runtime serial number. 
    /// </summary>
    /// <param name="runtimserialnumber">The supplied runtime serial number.</param>
    public EtoTextureEditorDlg(uint runtimserialnumber)
      : base(runtimserialnumber)
    {
      Kind = RenderContentKind.Texture;
      // Null when no open document carries this serial number.
      Doc = RhinoDoc.FromRuntimeSerialNumber(runtimserialnumber);

      // Initialize embedded controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }
  }
}
