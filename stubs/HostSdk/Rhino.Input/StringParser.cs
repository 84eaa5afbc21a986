// Stand-in for the host SDK's string parser: arithmetic expressions (+ - * / ^, parentheses, pi, e, sqrt, abs, exp, ln,
// log and the trigonometric functions in radians), lengths with a unit name (mm, cm, m, km, in or ", ft or ', mi) and
// feet-inch forms (4'3-1/2"), angles with a unit name (degrees, radians).
using System;
using System.Globalization;
using System.Linq;

namespace Rhino.Input
{
  public static class StringParser
  {
    static readonly (string Name, UnitSystem Units)[] g_lengths =
    {
      ("millimeters", UnitSystem.Millimeters), ("millimeter", UnitSystem.Millimeters), ("mm", UnitSystem.Millimeters),
      ("centimeters", UnitSystem.Centimeters), ("centimeter", UnitSystem.Centimeters), ("cm", UnitSystem.Centimeters),
      ("kilometers", UnitSystem.Kilometers), ("kilometer", UnitSystem.Kilometers), ("km", UnitSystem.Kilometers),
      ("meters", UnitSystem.Meters), ("meter", UnitSystem.Meters), ("m", UnitSystem.Meters),
      ("inches", UnitSystem.Inches), ("inch", UnitSystem.Inches), ("in", UnitSystem.Inches), ("\"", UnitSystem.Inches),
      ("feet", UnitSystem.Feet), ("foot", UnitSystem.Feet), ("ft", UnitSystem.Feet), ("'", UnitSystem.Feet),
      ("miles", UnitSystem.Miles), ("mile", UnitSystem.Miles), ("mi", UnitSystem.Miles),
    };

    static double Meters(UnitSystem units)
    {
      switch (units)
      {
        case UnitSystem.Millimeters: return 0.001;
        case UnitSystem.Centimeters: return 0.01;
        case UnitSystem.Kilometers: return 1000;
        case UnitSystem.Inches: return 0.0254;
        case UnitSystem.Feet: return 0.3048;
        case UnitSystem.Miles: return 1609.344;
        default: return 1;
      }
    }

    /// <summary>
    /// Parses a length from the first character up to the first illegal one (-1: the end) into the default units; the
    /// number of characters parsed (0 when none is a length). The units the text named (none: the default).
    /// </summary>
    public static int ParseLengthExpession(string expression, int firstCharIndex, int firstIllegalCharIndex, StringParserSettings parseSettingsIn,
      UnitSystem outputUnitSystem, out double valueOut, ref StringParserSettings parseResults, ref UnitSystem parsedUnitSystem)
    {
      // This stub never reads parseSettingsIn and leaves parseResults as passed in, while the
      // SDK's parser parses by those settings.
      valueOut = 0;
      var text = expression.Substring(firstCharIndex, (firstIllegalCharIndex < 0 ? expression.Length : firstIllegalCharIndex) - firstCharIndex);
      // A sign before the length (-74) gives its sign to all of it.
      var position = text.Length - text.TrimStart().Length;
      var sign = position < text.Length && (text[position] == '-' || text[position] == '+') ? (text[position++] == '-' ? -1 : 1) : 1;
      double total = 0;
      var parsedAny = false;
      parsedUnitSystem = UnitSystem.None;
      while (position < text.Length)
      {
        var reader = new Reader(text, position);
        if (!reader.TryNumber(out var number))
          break;
        // A fraction after a dash (3-1/2): its value joins the number before it.
        if (reader.Peek == '-' && new Reader(text, reader.Position + 1).TryFraction(out var fraction))
        {
          number += fraction.Value;
          reader = new Reader(text, fraction.End);
        }
        var unit = g_lengths.OrderByDescending(u => u.Name.Length).FirstOrDefault(u => string.Compare(text, reader.Position, u.Name, 0, u.Name.Length, StringComparison.OrdinalIgnoreCase) == 0);
        var units = unit.Name == null ? outputUnitSystem : unit.Units;
        total += number * Meters(units) / Meters(outputUnitSystem);
        position = reader.Position + (unit.Name?.Length ?? 0);
        parsedAny = true;
        if (unit.Name != null && parsedUnitSystem == UnitSystem.None)
          parsedUnitSystem = units;
        if (unit.Name == null)
          break;
      }
      if (!parsedAny)
        return 0;
      valueOut = sign * total;
      return position;
    }

    /// <summary>Parses an angle in radians (degrees when the text says so); false when the text is no angle.</summary>
    public static bool ParseAngleExpressionRadians(string expression, out double angleRadians)
    {
      angleRadians = 0;
      var reader = new Reader(expression, 0);
      if (!reader.TryExpression(out var value))
        return false;
      var rest = expression.Substring(reader.Position).Trim().ToLowerInvariant();
      if (rest == "degrees" || rest == "degree" || rest == "deg" || rest == "°")
        value *= Math.PI / 180;
      else if (!(rest == "" || rest == "radians" || rest == "radian" || rest == "rad"))
        return false;
      angleRadians = value;
      return true;
    }

    /// <summary>A recursive-descent reader of numbers and arithmetic expressions.</summary>
    class Reader
    {
      readonly string m_text;

      public Reader(string text, int position)
      {
        m_text = text;
        Position = position;
      }

      public int Position { get; private set; }

      public char Peek => Position < m_text.Length ? m_text[Position] : '\0';

      void Blanks()
      {
        while (char.IsWhiteSpace(Peek))
          Position++;
      }

      public bool TryNumber(out double number)
      {
        Blanks();
        var start = Position;
        while (char.IsDigit(Peek) || Peek == '.')
          Position++;
        if (Position > start && (Peek == 'e' || Peek == 'E') && Position + 1 < m_text.Length && (char.IsDigit(m_text[Position + 1]) || m_text[Position + 1] == '-' || m_text[Position + 1] == '+'))
        {
          Position += 2;
          while (char.IsDigit(Peek))
            Position++;
        }
        return double.TryParse(m_text.Substring(start, Position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
      }

      public bool TryFraction(out (double Value, int End) fraction)
      {
        fraction = (0, Position);
        if (!TryNumber(out var numerator) || Peek != '/')
          return false;
        Position++;
        if (!TryNumber(out var denominator) || denominator == 0)
          return false;
        fraction = (numerator / denominator, Position);
        return true;
      }

      public bool TryExpression(out double value)
      {
        if (!TryTerm(out value))
          return false;
        for (Blanks(); Peek == '+' || Peek == '-'; Blanks())
        {
          var op = m_text[Position++];
          if (!TryTerm(out var right))
            return false;
          value = op == '+' ? value + right : value - right;
        }
        return true;
      }

      bool TryTerm(out double value)
      {
        if (!TryPower(out value))
          return false;
        for (Blanks(); Peek == '*' || Peek == '/'; Blanks())
        {
          var op = m_text[Position++];
          if (!TryPower(out var right))
            return false;
          value = op == '*' ? value * right : value / right;
        }
        return true;
      }

      bool TryPower(out double value)
      {
        if (!TryFactor(out value))
          return false;
        Blanks();
        if (Peek != '^')
          return true;
        Position++;
        if (!TryPower(out var exponent))
          return false;
        value = Math.Pow(value, exponent);
        return true;
      }

      bool TryFactor(out double value)
      {
        value = 0;
        Blanks();
        if (Peek == '-' || Peek == '+')
        {
          var negative = m_text[Position++] == '-';
          if (!TryFactor(out value))
            return false;
          value = negative ? -value : value;
          return true;
        }
        if (Peek == '(')
        {
          Position++;
          if (!TryExpression(out value) || Peek != ')')
            return false;
          Position++;
          return true;
        }
        if (char.IsLetter(Peek))
        {
          var start = Position;
          while (char.IsLetter(Peek))
            Position++;
          var name = m_text.Substring(start, Position - start).ToLowerInvariant();
          if (name == "pi" || name == "e")
          {
            value = name == "pi" ? Math.PI : Math.E;
            return true;
          }
          Func<double, double> function;
          switch (name)
          {
            case "sin": function = Math.Sin; break;
            case "cos": function = Math.Cos; break;
            case "tan": function = Math.Tan; break;
            case "asin": function = Math.Asin; break;
            case "acos": function = Math.Acos; break;
            case "atan": function = Math.Atan; break;
            case "sqrt": function = Math.Sqrt; break;
            case "abs": function = Math.Abs; break;
            case "exp": function = Math.Exp; break;
            case "ln": function = Math.Log; break;
            case "log": function = Math.Log10; break;
            default:
              Position = start;
              return false;
          }
          Blanks();
          if (Peek != '(' || !TryFactor(out var argument))
            return false;
          value = function(argument);
          return true;
        }
        return TryNumber(out value);
      }
    }
  }
}
