// Stand-in for the host SDK's render content field: a named value of a render content, kept as set.
using System;

namespace Rhino.Render.Fields
{
  public class Field
  {
    internal Field(string name, object value, string prompt, bool textured)
    {
      Name = name;
      Value = value;
      Prompt = prompt;
      IsTextured = textured;
    }

    public string Name { get; }

    public string Prompt { get; }

    internal object Value { get; set; }

    internal bool IsTextured { get; }

    public double TextureAmountMin { get; set; }

    public double TextureAmountMax { get; set; } = 100;

    public object ValueAsObject() => Value;

    public T GetValue<T>() => Value is T value ? value : default;
  }
}
