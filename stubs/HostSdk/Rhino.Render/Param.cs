// Stand-in for the host SDK's Param: one parameter of a content (one of its fields): its name, prompt and value; a value
// set goes into the field as the field's own type. A parameter of no field (a texture summary's row) only shows its value.
using System;
using Rhino.Display;
using Rhino.Render.Fields;

namespace Rhino.Render
{
  public class Param
  {
    readonly RenderContent m_content;
    readonly Field m_field;
    readonly string m_name, m_display_name;
    readonly object m_value;

    internal Param(RenderContent content, Field field)
    {
      m_content = content;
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
    public Rhino.Render.Variant Value() => new Variant(m_field == null ? m_value : m_field.ValueAsObject());
    public Rhino.Render.ParamBlock.UiHints UiHint() => ParamBlock.UiHints.None;
    public bool IsHidden() => false;

    public void SetValue(Rhino.Render.Variant value)
    {
      if (m_field == null)
        return;
      var current = m_field.ValueAsObject();
      m_content.SetParameter(m_field.Name, current is double ? value.ToDouble() : current is int ? value.ToInt32() : current is bool ? value.ToBoolean()
        : current is float ? value.ToSingle() : current is string ? value.ToString() : current is Color4f ? (object)value.ToColor4f() : value.AsObject());
    }
  }
}
