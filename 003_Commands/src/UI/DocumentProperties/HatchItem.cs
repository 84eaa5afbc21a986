/*
 * Wraps one hatch pattern as a row of the hatch list, pairing the pattern with a bindable display
 * name and two permission flags. Both flags are recomputed from the pattern on every read, so
 * HatchPattern must be assigned before either is read. HatchViewModel combines them with its own
 * selection and in-use checks.
 */
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  internal class HatchItem : ViewModel
  {

    bool m_can_delete;
    bool m_can_rename;
    string m_name;

    // Determines if we can delete this hatch item 
    // based on what it is.
    public bool CanDelete
    {
      get
      {
        // Starts at true and turns false at the first rule that matches: a reference pattern, a
        // system component, a locked name, or a name equal to one of the nine built-in defaults.
        // The name test is ordinal and case-sensitive, so a name that differs from a default only
        // in letter case passes.
        m_can_delete = true;
        if (HatchPattern.IsReference)
          m_can_delete = false;
        else if (HatchPattern.IsSystemComponent)
          m_can_delete = false;
        else if (HatchPattern.NameIsLocked)
          m_can_delete = false;
        else if(HatchPattern.Name == HatchPattern.Defaults.Grid.Name)
          m_can_delete = false;
        else if(HatchPattern.Name == HatchPattern.Defaults.Dash.Name)
          m_can_delete = false;
        else if(HatchPattern.Name == HatchPattern.Defaults.Grid60.Name)
          m_can_delete = false;
        else if(HatchPattern.Name == HatchPattern.Defaults.Hatch1.Name)
          m_can_delete = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Hatch2.Name)
          m_can_delete = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Hatch3.Name)
          m_can_delete = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Plus.Name)
          m_can_delete = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Solid.Name)
          m_can_delete = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Squares.Name)
          m_can_delete = false;

        return m_can_delete;
      }
      set
      {
        m_can_delete = value;
      }
    }

    // Determines if we can rename this hatch item 
    // based on what it is.
    public bool CanRename
    {
      get
      {
        // Applies the same rules as CanDelete, in the same order. The two chains have to be edited
        // together for the flags to agree on which patterns are protected.
        m_can_rename = true;
        if (HatchPattern.IsReference)
          m_can_rename = false;
        else if (HatchPattern.IsSystemComponent)
          m_can_rename = false;
        else if (HatchPattern.NameIsLocked)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Grid.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Dash.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Grid60.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Hatch1.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Hatch2.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Hatch3.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Plus.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Solid.Name)
          m_can_rename = false;
        else if (HatchPattern.Name == HatchPattern.Defaults.Squares.Name)
          m_can_rename = false;

        return m_can_rename;
      }
      set
      {
        m_can_rename = value;
      }
    }

    public string Name
    {
      get => m_name;
      // Held apart from HatchPattern.Name. Renames and import renumbering in HatchViewModel write
      // both, and only this copy goes through SetProperty.
      set => SetProperty(value, ref m_name);
    }

    // The HatchPattern.
    public HatchPattern HatchPattern { get; set; }
  }
}
