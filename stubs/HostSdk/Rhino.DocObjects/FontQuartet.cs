// Stand-in for the host SDK's font quartet: a family's regular, bold, italic and bold italic faces, by the family's name.
namespace Rhino.DocObjects
{
  public class FontQuartet
  {
    public FontQuartet(string name, bool supportsRegular, bool supportsBold, bool supportsItalic, bool supportsBoldItalic)
    {
      QuartetName = name;
      HasRegularFont = supportsRegular;
      HasBoldFont = supportsBold;
      HasItalicFont = supportsItalic;
      HasBoldItalicFont = supportsBoldItalic;
    }

    public string QuartetName { get; }

    public bool HasRegularFont { get; }

    public bool HasBoldFont { get; }

    public bool HasItalicFont { get; }

    public bool HasBoldItalicFont { get; }

    public override string ToString() => QuartetName;
  }
}
