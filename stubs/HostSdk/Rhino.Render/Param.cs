// Stand-in for the host SDK's Param: one parameter of contents (one of their fields): its name, prompt and value (varying
// where the contents' differ); a value set goes into each content's field as the field's own type. A parameter of no
// field (a texture summary's row) only shows its value.
using System;
using System.Linq;
using Rhino.Display;
using Rhino.Render.Fields;

namespace Rhino.Render
{
  public class Param
  {
    readonly RenderContent[] m_contents;
    readonly Field m_field;
    readonly string m_name, m_display_name;
    readonly object m_value;

    /// <summary>The field of the first content; its value varies where the others' differ, a value set goes into each.</summary>
    internal Param(RenderContent[] contents, Field field)
    {
      m_contents = contents;
      m_field = field;
    }

    /// <summary>A parameter of no field: its name, the name it shows and its value (it can't be set).</summary>
    internal Param(string name, string displayName, object value)
    {
      m_name = name;
      m_display_name = displayName;
      m_value = value;
    }

    public IntPtr ExtraReqsPtr() => IntPtr.Zero;
    public string ExtraReqs() => "";
    public string ChildSlotName() => "";
    public string DisplayName() => m_field?.Prompt ?? m_display_name;
    public string ParamName() => m_field?.Name ?? m_name;
    public Rhino.Render.Variant Max() => new Variant();
    public Rhino.Render.Variant Min() => new Variant();
    public bool IsEnabled() => m_field != null;
    public Rhino.Render.Variant Value() => new Variant(m_field == null ? m_value : m_field.ValueAsObject())
      { Varies = m_field != null && m_contents.Any(c => !Equals(c.Fields.GetField(m_field.Name)?.ValueAsObject(), m_field.ValueAsObject())) };
    public Rhino.Render.ParamBlock.UiHints UiHint() => ParamBlock.UiHints.None;
    public bool IsHidden() => false;

    public void SetValue(Rhino.Render.Variant value)
    {
      if (m_field == null)
        return;
      var current = m_field.ValueAsObject();
      var typed = current is double ? value.ToDouble() : current is int ? value.ToInt32() : current is bool ? value.ToBoolean()
        : current is float ? value.ToSingle() : current is string ? value.ToString() : current is Color4f ? (object)value.ToColor4f() : value.AsObject();
      foreach (var content in m_contents.Where(c => c.Fields.GetField(m_field.Name) != null))
        content.SetParameter(m_field.Name, typed);
    }
  }
}
