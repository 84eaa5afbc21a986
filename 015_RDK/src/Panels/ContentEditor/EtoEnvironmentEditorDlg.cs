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
  /// The fixed Guid identifies this panel type; the texture and material editors use different
  /// ones.
  /// </summary>
  [System.Runtime.InteropServices.Guid("7df2a957-f12d-42ea-9fa6-95d7920c1b76")]
  /// <summary>
  /// Represents a render content environment editor panel.
  /// </summary>
  public class EtoEnvironmentEditorDlg : ContentEditor
  {
    /// <summary>
    /// Public constructor.
    /// </summary>
    public EtoEnvironmentEditorDlg()
    {
      // No document is assigned here; only the serial-number constructor sets Doc.
      Kind = RenderContentKind.Environment;

      // Initialize embedded controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }

    /// <summary>
    /// Constructs Environment editor using the supplied Rhino compatible runtime serial number. 
    /// </summary>
    /// <param name="runtimserialnumber">The supplied runtime serial number.</param>
    public EtoEnvironmentEditorDlg(uint runtimserialnumber)
      : base(runtimserialnumber)
    {
      Kind = RenderContentKind.Environment;
      // FromRuntimeSerialNumber gives null when no open document has this serial number, so Doc
      // can be null.
      Doc = RhinoDoc.FromRuntimeSerialNumber(runtimserialnumber);

      // Initialize embedded controls
      InitializeComponents();

      // Initialize layout, add controls to parent
      InitializeLayout();
    }
  }
}
