/*
 * Holds one point of a slider as a position X on a 0 to 100 scale and maps it linearly onto the
 * range min to max. Value and both string forms compute the same mapping: X = 0 gives min and X =
 * 100 gives max. SetMinMaxKeepValue changes the range while keeping Value fixed, unless
 * use_percentage is set. ToString formats with a fixed number of digits chosen by Decimals.
 */
using System;
using Eto.Drawing;
using System.Globalization;

namespace RDK.Controls
{
  internal class SliderCurvePoint
  {
    public Eto.Drawing.Color DrawColor = Eto.Drawing.Colors.White;
    public Eto.Drawing.Color BaseColor = Eto.Drawing.Colors.White;
    /// <summary>
    /// These bounds are the range X maps onto. A max below min reverses the mapping, and equal
    /// bounds make every X give min.
    /// </summary>
    public double min = 0.0;
    public double max = 100.0;
    public string Id = "Value";
    public bool Update = true;
    /// <summary>Set where the slider shows X itself (a percentage) as the value.</summary>
    public bool use_percentage;
    private int m_decimals;
    /// <summary>
    /// Position on the 0 to 100 scale. The setter does not clamp it, so values outside that scale
    /// give a Value beyond min or max.
    /// </summary>
    private double m_X = 0.0;

    public int Decimals
    {
      get { return m_decimals; }
      set { m_decimals = value; }
    }

    public double Value
    {
      get
      {
        // Example: min 10, max 20 and X 25 give 10 * 0.25 + 10 = 12.5.
        return ((max - min) * (m_X / 100.0)) + min;
      }
    }

    public double X
    {
      get { return m_X; }
      set { m_X = value; }
    }

    /// <summary>
    /// Gives the point a new range and moves X so that Value stays where it was (a percentage is X
    /// itself, so it stays).
    /// </summary>
    public void SetMinMaxKeepValue(double new_min, double new_max)
    {
      // Value is read before the bounds change so that X can be solved back from it. Example:
      // range 0 to 100 with X 50 gives Value 50, and after a new range of 0 to 200, X becomes 25.
      // The max != min check avoids a division by zero and leaves X as it is.
      double value = Value;
      min = new_min;
      max = new_max;
      if (!use_percentage && max != min)
        m_X = (value - min) / (max - min) * 100.0;
    }

    public string GetValueNoDecimalsWithPercentSign()
    {
      if (max != min)//Mac refuses to calculate this is max and min are the same...NAN
      {
        float y = (float)(((max - min) * (m_X / 100.0)) + min);
        // Convert.ToInt32 rounds half to even, so 42.5 shows as 42% and 43.5 as 44%.
        return Convert.ToInt32(y).ToString() + "%";
      }
      else
      {
        return string.Empty;
      }
    }

    public override string ToString()
    {
      double y = ((max - min) * (m_X / 100.0)) + min;

      try
      {
        string s = "";

        // Zero decimals gives a whole number rounded half to even, so 2.5 becomes 2.
        if (Decimals.Equals(0))
        {
          s = Convert.ToInt64(y).ToString(CultureInfo.CreateSpecificCulture("en-US"));
        }
        else if (Decimals.Equals(1))
        {
          // The invariant culture keeps a dot as the decimal separator whatever the user's locale.
          // For example, Decimals 2 and y 3.14159 give 3.14.
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0}", y);
        }
        else if (Decimals.Equals(2))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00}", y);
        }
        else if (Decimals.Equals(3))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.000}", y);
        }
        else if (Decimals.Equals(4))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0000}", y);
        }
        else if (Decimals.Equals(5))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00000}", y);
        }
        else if (Decimals.Equals(6))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.000000}", y);
        }
        else if (Decimals.Equals(7))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0000000}", y);
        }
        else if (Decimals.Equals(8))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00000000}", y);
        }
        else if (Decimals.Equals(9))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.000000000}", y);
        }
        else if (Decimals.Equals(10))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0000000000}", y);
        }
        else if (Decimals.Equals(11))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00000000000}", y);
        }
        else if (Decimals.Equals(12))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.000000000000}", y);
        }
        else if (Decimals.Equals(13))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0000000000000}", y);
        }
        else if (Decimals.Equals(14))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00000000000000}", y);
        }
        else if (Decimals.Equals(15))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.000000000000000}", y);
        }
        else if (Decimals.Equals(16))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.0000000000000000}", y);
        }
        else if (Decimals.Equals(17))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0:0.00000000000000000}", y);
        }
        else if (Decimals.Equals(18))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.000000000000000000}", y);
        }
        else if (Decimals.Equals(19))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0000000000000000000}", y);
        }
        else if (Decimals.Equals(29))
        {
          s = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00000000000000000000}", y);
        }
        else
        {
          // Any Decimals value without its own branch, negative ones included, falls back to a
          // rounded whole number.
          s = Convert.ToInt64(y).ToString(CultureInfo.CreateSpecificCulture("en-US"));
        }

        return s;
      }
      catch
      {
        // Convert.ToInt64 throws when y is NaN or outside the long range, and such values show as
        // 0.
        return "0";
      }
    }
  }
}
