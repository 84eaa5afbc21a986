// Stand-in for the host SDK's collapsible-section holder: a scrollable column of sections (each under its caption,
// with a tick box when UseCheckBoxes is set). Sections are kept in the order added; a section that says it is Hidden is
// left out of the column (and shows again once it is not).
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class EtoCollapsibleSectionHolder : Scrollable, ICollapsibleSectionHolder, IHasCppImplementation
  {
    public delegate void OnCheckboxCheckedHandler(object sender, EventArgs e);

    readonly List<ICollapsibleSection> m_sections = new List<ICollapsibleSection>();
    readonly Dictionary<string, CheckBox> m_check_boxes = new Dictionary<string, CheckBox>();
    readonly StackLayout m_layout = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch };
    bool m_check_boxes_registered = true;

    public EtoCollapsibleSectionHolder() { Content = m_layout; }

    public bool UseCheckBoxes { get; set; }

    public bool UseScrollbars { get; set; }

    public IEnumerable<ICollapsibleSection> Sections => m_sections;

    public ICollapsibleSection SectionAt(int i) => i >= 0 && i < m_sections.Count ? m_sections[i] : null;

    public int TopMargin { get; set; }
    public int BottomMargin { get; set; }
    public int LeftMargin { get; set; }
    public int RightMargin { get; set; }

    /// <summary>The holder's native pointer: what the host's native side holds of it (it points to the holder).</summary>
    public IntPtr CppPointer
    {
      get => m_pointer != IntPtr.Zero ? m_pointer : (m_pointer = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(this)));
      set => m_pointer = value;
    }

    IntPtr m_pointer;

    /// <summary>Raised when a section's tick box is ticked or cleared (while the boxes are registered).</summary>
    public event OnCheckboxCheckedHandler OnCheckBoxChecked;

    /// <summary>The tick box of the section with that caption; null when there is none.</summary>
    public CheckBox SectionCheckBox(string caption) => caption != null && m_check_boxes.TryGetValue(caption, out var box) ? box : null;

    public void UnRegisterSectionCheckBoxes() => m_check_boxes_registered = false;

    public void RegisterSectionCheckBoxes() => m_check_boxes_registered = true;

    /// <summary>Redraws the views the sections show in; the host's views draw themselves.</summary>
    public void UpdateAllViews(int flags) { }

    public void Add(ICollapsibleSection section)
    {
      if (section == null || m_sections.Contains(section))
        return;
      m_sections.Add(section);
      AddSectionToContainer(section);
      // The host activates the view model of a section added with one.
      if (section is EtoCollapsibleSection added && ((added as EtoCollapsibleSection3)?.ViewModel ?? added.ViewModel) != null)
        added.ActivateViewModel();
    }

    public void Add(EtoCollapsibleSection section) => Add((ICollapsibleSection)section);

    public void Add(EtoCollapsibleSection3 section) => Add((ICollapsibleSection)section);

    /// <summary>Takes the section out of the holder.</summary>
    public void Remove(ICollapsibleSection section)
    {
      if (section == null || !m_sections.Remove(section))
        return;
      var caption = (section as EtoCollapsibleSection)?.Caption?.Local;
      if (caption != null)
        m_check_boxes.Remove(caption);
      foreach (var row in m_layout.Items.Where(i => (i.Control as SectionRow)?.Section == section).ToList())
        m_layout.Items.Remove(row);
    }

    /// <summary>The caption a section shows (the one its own class gives); null for none.</summary>
    static string CaptionOf(ICollapsibleSection section) =>
      ((section as EtoContentUISection3)?.Caption ?? (section as EtoCollapsibleSection3)?.Caption ?? (section as EtoCollapsibleSection)?.Caption)?.Local;

    /// <summary>Puts the section (a control) in the column, under its caption: a tick box with it when UseCheckBoxes is set.</summary>
    protected virtual void AddSectionToContainer(ICollapsibleSection section)
    {
      var control = section as Control;
      if (control == null)
        return;
      var row = new SectionRow(section);
      if (UseCheckBoxes && section is EtoCollapsibleSection etoSection && etoSection.Caption?.Local != null)
      {
        var box = new CheckBox { Text = etoSection.Caption.Local };
        box.CheckedChanged += (sender, e) =>
        {
          if (m_check_boxes_registered)
            OnCheckBoxChecked?.Invoke(box, e);
        };
        m_check_boxes[etoSection.Caption.Local] = box;
        row.Items.Add(box);
      }
      else if (CaptionOf(section) is string caption)
        row.Items.Add(new Label { Text = caption });
      row.Items.Add(control);
      m_layout.Items.Add(row);
    }

    /// <summary>A section's place in the column: its caption (or tick box) and the section, shown while the section is not hidden.</summary>
    class SectionRow : StackLayout
    {
      public SectionRow(ICollapsibleSection section)
      {
        Section = section;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
      }

      public ICollapsibleSection Section { get; }

      public override bool Visible { get => base.Visible && !Section.Hidden; set => base.Visible = value; }
    }
  }
}
