// Stand-in for the host SDK's scale value: a scale given by two lengths (left = right, e.g. 1 = 100).
namespace Rhino
{
  public class ScaleValue
  {
    public enum ScaleStringFormat
    {
      None = 0,
      RatioFormat = 1,
      EquationFormat = 2,
      FractionFormat = 3
    }

    readonly LengthValue m_left, m_right;
    readonly ScaleStringFormat m_format;

    ScaleValue(LengthValue left, LengthValue right, ScaleStringFormat format)
    {
      m_left = left;
      m_right = right;
      m_format = format;
    }

    public static ScaleValue OneToOne() => new ScaleValue(new LengthValue(1), new LengthValue(1), ScaleStringFormat.EquationFormat);

    public static ScaleValue Create(LengthValue left, LengthValue right, ScaleStringFormat format) => new ScaleValue(left, right, format);

    public LengthValue LeftLengthValue() => m_left;

    public LengthValue RightLengthValue() => m_right;

    public override string ToString() => m_format == ScaleStringFormat.RatioFormat ? $"{m_left}:{m_right}" : $"{m_left} = {m_right}";
  }
}
