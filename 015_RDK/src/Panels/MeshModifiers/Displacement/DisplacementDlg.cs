/*
 * Shows a resizable dialog that hosts a DisplacementSection above an OK/Apply button and a Cancel
 * button. The section is created only when a nonzero document serial number is passed in. In that
 * case the document's current displacement parameters are shown and also copied, so Cancel can
 * restore them through ResetData before closing with false. OK simply closes with true. The click
 * handlers and the section's PageOpening state are switched on at LoadComplete and off at UnLoad.
 */
#pragma warning disable 1591


using System;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;

namespace RDK.Panels.MeshModifiers.Displacement
{
  public class DisplacementDlg : RdkDialog
  {
    private uint m_doc_serial_number;
    private DisplacementSection m_section;

    public DisplacementDlg()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public DisplacementDlg(uint serialnumber)
    {
      // The serial number must be stored before InitializeComponents runs, because that method
      // creates the section only for a nonzero serial.
      if (serialnumber != 0)
      {
        m_doc_serial_number = serialnumber;
      }
      InitializeComponents();
      InitializeLayout();
      if (m_section is not null)
      {
        var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);
        m_section.DisplayData(doc);
        // CopyData keeps a snapshot of the parameters as they were when the dialog opened, which
        // Cancel later writes back.
        m_section.CopyData(doc);
      }
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Localization.LocalizeString("Displacement", 1484);
      Resizable = true;
      Result = false;
      MinimumSize = new Eto.Drawing.Size(320,280);
      // The label is OK on Windows and Apply elsewhere. In both cases the button closes the dialog
      // with true.
      var ok_BTN = new Button { Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 1485) : Localization.LocalizeString("Apply", 1486) };
      DefaultButton = ok_BTN;
      var cancel_BTN = new Button { Text = Localization.LocalizeString("Cancel", 1487) };
      AbortButton = cancel_BTN;

      if (m_doc_serial_number != 0)
      {
        m_section = new DisplacementSection(null);
      }
    }

    void InitializeLayout()
    {
        var tableLayout = new TableLayout
        {
          Spacing = new Eto.Drawing.Size(5, 5),
        };
        // The empty leading cell scales and pushes the buttons to the right. On Windows the
        // default button comes first; elsewhere Cancel comes first.
        if (HostUtils.RunningOnWindows)
        {
          tableLayout.Rows.Add(new TableRow(new Eto.Forms.TableCell(null, true), DefaultButton, AbortButton));
        }
        else
        {
          tableLayout.Rows.Add(new TableRow(new Eto.Forms.TableCell(null, true), AbortButton, DefaultButton));
        }
        // The section row takes up any extra height. With no section, the cell content is null.
        Content = new Eto.Forms.TableLayout()
        {
          Padding = new Padding(10),
          Spacing = new Eto.Drawing.Size(5, 5),
          Rows =
          {
              new TableRow() { ScaleHeight = true, Cells = { m_section } },
              tableLayout
          }
        };
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      // The handlers are attached here and removed in OnUnLoad, so they are attached only while
      // the dialog is loaded.
      RegisterControlEvents();
      m_section?.PageOpening(true);
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      m_section?.PageOpening(false);
    }

    void RegisterControlEvents()
    {
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
    }

    void UnRegisterControlEvents()
    {
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
    }

    void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      // Section updates are stopped before the snapshot is written back. ResetData returns without
      // changes when no snapshot exists.
      m_section?.PageOpening(false);
      m_section?.ResetData(m_doc_serial_number);
      Close(false);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
    }
  }
}
#pragma warning restore 1591
