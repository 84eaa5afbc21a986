// Stand-in for the host SDK's modal lights dialog: the document's lights in a dialog. It keeps a copy of the lights
// (CopyCollection) that a cancel puts back (RestoreCollection); OK keeps the changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.Controls
{
  public class RdkLightsModalDlg : Eto.Forms.Dialog<bool>
  {
    readonly uint m_doc_serial_number;
    List<(Guid Id, Geometry.Light Light)> m_copy;

    public RdkLightsModalDlg(uint docSerialNumber)
    {
      m_doc_serial_number = docSerialNumber;
      Title = "Lights";
    }

    RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);

    /// <summary>Keeps a copy of the document's lights.</summary>
    public void CopyCollection() =>
      m_copy = Document?.Objects.OfType<DocObjects.LightObject>().Select(o => (o.LightGeometry.Id, (Geometry.Light)o.LightGeometry.Duplicate())).ToList();

    /// <summary>Puts the copied lights back as they were.</summary>
    public void RestoreCollection()
    {
      var doc = Document;
      if (doc == null || m_copy == null)
        return;
      foreach (var (id, light) in m_copy)
        doc.Lights.Modify(id, light);
    }
  }
}
