// Stand-in for the host SDK's render content fields: the content's named values, in the order they were added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Render.Fields
{
  public class FieldDictionary : IEnumerable<Field>
  {
    readonly List<Field> m_fields = new List<Field>();

    /// <summary>Raised with the field's name when a value changes.</summary>
    internal event Action<string> Changed;

    internal Field Add(string key, object value, string prompt, bool textured)
    {
      var field = new Field(key, value, prompt, textured);
      m_fields.RemoveAll(f => f.Name == key);
      m_fields.Add(field);
      return field;
    }

    public Field Add(string key, bool value) => Add(key, value, key, false);

    public Field Add(string key, bool value, string prompt) => Add(key, value, prompt, false);

    public Field Add(string key, double value, string prompt) => Add(key, value, prompt, false);

    public Field Add(string key, string value, string prompt) => Add(key, value, prompt, false);

    public Field AddTextured(string key, double value, string prompt, bool treatAsLinear) => Add(key, value, prompt, true);

    public Field AddTextured(string key, Display.Color4f value, string prompt, bool treatAsLinear) => Add(key, value, prompt, true);

    public IEnumerable<Field> Rows => m_fields;

    public IEnumerator<Field> GetEnumerator() => m_fields.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public Field GetField(string key) => m_fields.FirstOrDefault(f => f.Name == key);

    public bool ContainsField(string key) => GetField(key) != null;

    public bool TryGetValue<T>(string key, out T value)
    {
      var field = GetField(key);
      if (field?.Value is T t)
      {
        value = t;
        return true;
      }
      value = default;
      return false;
    }

    /// <summary>Sets the value of a field the content has; false when it has none of that name.</summary>
    public bool Set(string key, object value)
    {
      var field = GetField(key);
      if (field == null)
        return false;
      if (!Equals(field.Value, value))
      {
        field.Value = value;
        Changed?.Invoke(key);
      }
      return true;
    }
  }
}
