// Stand-in for the host SDK's colour command-line option: typed as r,g,b (0..255 each) or a colour's name.
using System.Drawing;
using System.Linq;

namespace Rhino.Input.Custom
{
  public class OptionColor
  {
    public OptionColor(Color initialValue) { CurrentValue = initialValue; }

    public Color CurrentValue { get; set; }

    /// <summary>Takes the value when it is r,g,b or a known colour's name.</summary>
    internal bool TrySet(string text)
    {
      var parts = (text ?? "").Split(',');
      if (parts.Length == 3 && parts.All(p => int.TryParse(p.Trim(), out var c) && c >= 0 && c <= 255))
      {
        CurrentValue = Color.FromArgb(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()), int.Parse(parts[2].Trim()));
        return true;
      }
      var named = Color.FromName(text ?? "");
      if (!named.IsKnownColor)
        return false;
      CurrentValue = named;
      return true;
    }

    public override string ToString() => $"{CurrentValue.R},{CurrentValue.G},{CurrentValue.B}";
  }
}
