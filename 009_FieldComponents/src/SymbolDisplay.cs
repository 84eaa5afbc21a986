using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;

namespace FieldComponents
{
  /// <summary>
  /// Symbol display goo.
  /// </summary>
  public class SymbolDisplay : IGH_Goo, GH_IO.GH_ISerializable, IComparable<SymbolDisplay>
  {
    /// <summary>
    /// These keys are the serialized field names; renaming any of them stops existing files from
    /// reading back.
    /// </summary>
    private const string IoSpaceKey = "WorldSpace";
    private const string IoStyleKey = "Style";
    private const string IoRadius0Key = "Radius0";
    private const string IoRadius1Key = "Radius1";
    private const string IoFillKey = "FillColour";
    private const string IoEdgeKey = "EdgeColour";
    private const string IoWidthKey = "EdgeWidth";
    private const string IoRotationKey = "Rotation";

    #region Constructors

    /// <summary>
    /// Sets a default constructor.
    /// </summary>
    public SymbolDisplay()
    {
      WorldSpace = false;
      Style = SymbolStyle.Pin;
      PrimaryRadius = 20.0f;
      SecondaryRadius = 10.0f;
      FillColour = System.Drawing.Color.DeepPink;
      EdgeColour = System.Drawing.Color.DarkMagenta;
      EdgeWidth = 2.0f;
      Rotation = 0.0f;
    }
    #endregion

    //Gets the name of the type represented by this instance.
    public string TypeName
    {
      get
      {
        return "Symbol Display";
      }
    }

    // Gets a short description of the type represented by this instance.
    public string TypeDescription
    {
      get
      {
        return "Display properties for visual symbols.";
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is valid.
    /// </summary>
    public bool IsValid
    {
      get
      {
        // A positive primary radius is required, but a zero or negative secondary radius is
        // accepted because it means a filled shape.
        if (PrimaryRadius <= 0.0f)
          return false;
        if (float.IsNaN(PrimaryRadius))
          return false;
        if (float.IsInfinity(PrimaryRadius))
          return false;

        if (float.IsNaN(SecondaryRadius))
          return false;
        if (float.IsInfinity(SecondaryRadius))
          return false;

        if (float.IsNaN(Rotation))
          return false;
        if (float.IsInfinity(Rotation))
          return false;

        if (float.IsNaN(EdgeWidth))
          return false;
        if (float.IsInfinity(EdgeWidth))
          return false;

        return true;
      }
    }

    /// <summary>
    /// Gets a value indicating why the instance is invalid.
    /// </summary>
    public string IsValidWhyNot
    {
      get
      {
        // The checks run in the same order as in IsValid, so the first failing rule is the one
        // reported.
        if (PrimaryRadius <= 0.0f)
          return "Primary radius is not a strictly positive number.";
        if (float.IsNaN(PrimaryRadius))
          return "Primary radius is an invalid number.";
        if (float.IsInfinity(PrimaryRadius))
          return "Primary radius is infinite.";

        if (float.IsNaN(SecondaryRadius))
          return "Secondary radius is an invalid number.";
        if (float.IsInfinity(SecondaryRadius))
          return "Secondary radius is infinite.";

        if (float.IsNaN(Rotation))
          return "Rotation angle is an invalid number.";
        if (float.IsInfinity(Rotation))
          return "Rotation angle is infinite.";

        if (float.IsNaN(EdgeWidth))
          return "Edge width is an invalid number.";
        if (float.IsInfinity(EdgeWidth))
          return "Edge width is infinite.";

        return null;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="SymbolDisplay"/> is world space.
    /// </summary>
    public bool WorldSpace { get; set; }

    /// <summary>
    /// Gets or sets the style for this symbol display.
    /// </summary>
    public SymbolStyle Style { get; set; }

    /// <summary>
    /// Gets or sets the primary radius for this SymbolDisplay.
    /// </summary>
    public float PrimaryRadius { get; set; }
    /// <summary>
    /// Gets or sets the secondary radius for this SymbolDisplay class.
    /// </summary>
    /// <remarks>
    /// Secondary radius is  not used by all styles.
    /// If a radius <= 0.0f is provided, then the circle will be filled.
    /// </remarks>
    public float SecondaryRadius { get; set; }
    /// <summary>
    /// Gets or sets the fill colour for this SymbolDisplay class.
    /// </summary>
    /// <remarks>
    /// Fill colour is not used by all styles.
    /// </remarks>
    public System.Drawing.Color FillColour { get; set; }
    /// <summary>
    /// Gets or sets the edge colour for this SymbolDisplay class.
    /// </summary>
    public System.Drawing.Color EdgeColour { get; set; }
    /// <summary>
    /// Gets or sets the edge width for this SymbolDisplay class.
    /// </summary>
    /// <remarks>
    /// Edge width is not used by all styles.
    /// </remarks>
    public float EdgeWidth { get; set; }
    /// <summary>
    /// Gets or sets the rotation angle for this SymbolDisplay class.
    /// </summary>
    public float Rotation { get; set; }

    /// <summary>
    /// An underscore in an enum name becomes a bracketed suffix, so Circle_open is shown as "Circle
    /// (open)".
    /// </summary>
    public static string GrasshopperStyleName(SymbolStyle style)
    {
      var ret = style.ToString();
      if (ret.Contains("_"))
      {
        ret = ret.Replace("_", " (");
        ret += ")";
      }
      return ret;
    }

    /// <summary>
    /// Parse a formatted text, such as those created by ToString(), and create a SymbolDisplay object.
    /// </summary>
    /// <param name="text">Text to parse.</param>
    /// <param name="symbol">Symbol display object that was extracted. 
    /// If the method succeeded, this will not be null, but will not return all the expected values.</param>
    /// <returns>
    /// True if the text was parsed successfully.
    /// False if the text was not recognized, or if the text was mangled.
    /// </returns>
    public static bool ParseString(string text, out SymbolDisplay symbol)
    {
      // The output symbol always starts from the defaults, so properties absent from the text keep
      // their default values even when parsing fails.
      symbol = new SymbolDisplay();

      if (string.IsNullOrWhiteSpace(text))
        return false;

      bool success = true;
      var parts = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      foreach(var part in parts)
      {
        // Any part containing WORLDSPACE sets the flag; the match is a substring test, so it must
        // run before the key-value split.
        if (part.ToUpperInvariant().Contains("WORLDSPACE"))
        {
          // World space flag.
          symbol.WorldSpace = true;
          continue;
        }

        // Properties are key-value pairs.
        var pair = part.Split(':');
        // A part with zero or several colons is counted as a failure but the remaining parts are
        // still applied.
        if (pair.Length != 2)
        {
          success = false;
          continue;
        }

        var key = pair[0].Trim().ToUpperInvariant();
        // Values are upper-cased, so style names are compared without regard to case and HTML
        // colour names still parse.
        var value = pair[1].Trim().ToUpperInvariant();

        switch (key)
        {
          case "STYLE":

            bool found_style = false;
            // Try to find by name.
            foreach (var style in Enum.GetValues(typeof(SymbolStyle)).Cast<SymbolStyle>())
            {
              // Both the display form with brackets and the raw enum name are accepted, so the
              // output of ToString parses back.
              if (string.Equals(GrasshopperStyleName(style), value, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(style.ToString(), value, StringComparison.OrdinalIgnoreCase))
              {
                symbol.Style = style;
                found_style = true;
                break;
              }
            }
            if (found_style)
              continue;

            success = false;
            break;

          case "SIZE":
            float size;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out size))
            {
              symbol.PrimaryRadius = size;
              break;
            }

            success = false;
            break;

          case "HOLE":
            float hole;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out hole))
            {
              symbol.SecondaryRadius = hole;
              break;
            }

            success = false;
            break;

          case "STROKE":
            float stroke;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out stroke))
            {
              symbol.EdgeWidth = stroke;
              break;
            }

            success = false;
            break;

          case "ANGLE":
            float angle;
            if (float.TryParse(value.Replace("°", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out angle))
            {
              // Text gives the angle in degrees with an optional degree sign, while Rotation is
              // stored in radians.
              symbol.Rotation = (float)RhinoMath.ToRadians(angle);
              break;
            }

            success = false;
            break;

          case "FILL":
            try
            {
              // FromHtml throws on text it cannot read, and that is treated as a parse failure
              // rather than propagated.
              symbol.FillColour = System.Drawing.ColorTranslator.FromHtml(value);
            }
            catch(Exception)
            {
              success = false;
            }
            break;

          case "EDGE":
            try
            {
              symbol.EdgeColour = System.Drawing.ColorTranslator.FromHtml(value);
            }
            catch (Exception)
            {
              success = false;
            }
            break;

          default:
            success = false;
            break;
        }
      }

      return success;
    }

    /// <summary>
    /// Utility routine to nicely print Symbol values.
    /// </summary>
    /// <returns>A human readable string representation of this SymbolDisplay class.</returns>
    public override string ToString()
    {
      var props = new List<string>();

      props.Add("Style:" + GrasshopperStyleName(Style));

      // World-space sizes keep three decimals, while screen-space sizes keep one.
      if (WorldSpace)
      {
        props.Add(IoSpaceKey);
        props.Add(string.Format(CultureInfo.InvariantCulture, "Size:{0:0.###}", PrimaryRadius));
        // The hole is always written, so a zero hole (filled shape) survives the round trip.
        props.Add(string.Format(CultureInfo.InvariantCulture, "Hole:{0:0.###}", SecondaryRadius));
        props.Add(string.Format(CultureInfo.InvariantCulture, "Stroke:{0:0.###}", EdgeWidth));
      }
      else
      {
        props.Add(string.Format(CultureInfo.InvariantCulture, "Size:{0:0.#}", PrimaryRadius));
        props.Add(string.Format(CultureInfo.InvariantCulture, "Hole:{0:0.#}", SecondaryRadius));
        props.Add(string.Format(CultureInfo.InvariantCulture, "Stroke:{0:0.#}", EdgeWidth));
      }

      // The angle is printed in degrees with one decimal, so a round trip can change the rotation
      // slightly.
      if (!Rotation.Equals(0.0f))
        props.Add(string.Format(CultureInfo.InvariantCulture, "Angle:{0:0.#}°", RhinoMath.ToDegrees(Rotation)));

      props.Add(string.Format("Fill:{0}", System.Drawing.ColorTranslator.ToHtml(FillColour)));
      props.Add(string.Format("Edge:{0}", System.Drawing.ColorTranslator.ToHtml(EdgeColour)));

      return string.Join(", ", props);
    }

    /// <summary>
    /// Create and return a duplicate of this SymbolDisplay.
    /// </summary>
    public IGH_Goo Duplicate()
    {
      return new SymbolDisplay
      {
        Style = this.Style,
        WorldSpace = this.WorldSpace,
        PrimaryRadius = this.PrimaryRadius,
        SecondaryRadius = this.SecondaryRadius,
        FillColour = this.FillColour,
        EdgeColour = this.EdgeColour,
        EdgeWidth = this.EdgeWidth,
        Rotation = this.Rotation
      };
    }

    /// <summary>
    /// Implementation of IGH_Goo.CastFrom
    /// </summary>
    public bool CastFrom(object source)
    {
      // A null source throws here instead of returning false.
      var source_type = source.GetType();

      // Accept casting from string type.
      if ((source_type == GH_TypeLib.t_string) || (source_type == GH_TypeLib.t_gh_string))
      {
        SymbolDisplay SD;
        // Only a complete parse is accepted; on any failure this instance is left unchanged.
        if (ParseString(source.ToString(), out SD))
        {
          this.Style = SD.Style;
          this.WorldSpace = SD.WorldSpace;
          this.PrimaryRadius = SD.PrimaryRadius;
          this.SecondaryRadius = SD.SecondaryRadius;
          this.EdgeWidth = SD.EdgeWidth;
          this.EdgeColour = SD.EdgeColour;
          this.FillColour = SD.FillColour;
          this.Rotation = SD.Rotation;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Implementation of IGH_Goo.CastTo
    /// </summary>
    public bool CastTo<T>(out T target)
    {
      var target_type = typeof(T);

      // We can cast to string by creating a human readable string representation.
      if (target_type == GH_TypeLib.t_string)
      {
        target = (T)(object)this.ToString();
        return true;
      }

      // We can cast to string by creating a human readable string representation.
      if (target_type == GH_TypeLib.t_gh_string)
      {
        target = (T)(object)new GH_String(this.ToString());
        return true;
      }

      target = default(T);
      return false;
    }

    public object ScriptVariable()
    {
      return this.ToString();
    }

    public IGH_GooProxy EmitProxy()
    {
      return null;
    }

    // implement IComparable<>
    public int CompareTo(SymbolDisplay other)
    {
      // The order of comparison is WorldSpace, Rotation, radii, colours, width, then Style;
      // changing it changes how sorted lists are ordered.
      int ret = WorldSpace.CompareTo(other.WorldSpace);
      if (ret != 0) return ret;
      ret = Rotation.CompareTo(other.Rotation);
      if (ret != 0) return ret;
      ret = PrimaryRadius.CompareTo(other.PrimaryRadius);
      if (ret != 0) return ret;
      ret = SecondaryRadius.CompareTo(other.SecondaryRadius);
      if (ret != 0) return ret;
      // Colours are compared by packed ARGB value, so two colours that are the same but named
      // differently compare equal.
      ret = FillColour.ToArgb().CompareTo(other.FillColour.ToArgb());
      if (ret != 0) return ret;
      ret = EdgeColour.ToArgb().CompareTo(other.EdgeColour.ToArgb());
      if (ret != 0) return ret;
      ret = EdgeWidth.CompareTo(other.EdgeWidth);
      if (ret != 0) return ret;
      ret = Style.CompareTo(other.Style);
      if (ret != 0) return ret;
      return 0;
    }

    // implement ISerializable
    public bool Write(GH_IWriter writer)
    {
      writer.SetBoolean(IoSpaceKey, WorldSpace);
      // Style is stored as its integer value, so reordering or renumbering SymbolStyle alters
      // saved files.
      writer.SetInt32(IoStyleKey, (int)Style);
      writer.SetSingle(IoRotationKey, Rotation);
      writer.SetSingle(IoRadius0Key, PrimaryRadius);
      writer.SetSingle(IoRadius1Key, SecondaryRadius);
      writer.SetSingle(IoWidthKey, EdgeWidth);
      writer.SetDrawingColor(IoEdgeKey, EdgeColour);
      writer.SetDrawingColor(IoFillKey, FillColour);
      return true;
    }
    // implement ISerializable
    public bool Read(GH_IReader reader)
    {
      // A missing key makes the whole read fail, but fields already read stay assigned.
      try
      {
        WorldSpace = reader.GetBoolean(IoSpaceKey);
        Style = (SymbolStyle)reader.GetInt32(IoStyleKey);
        PrimaryRadius = reader.GetSingle(IoRadius0Key);
        SecondaryRadius = reader.GetSingle(IoRadius1Key);
        Rotation = reader.GetSingle(IoRotationKey);
        EdgeWidth = reader.GetSingle(IoWidthKey);
        EdgeColour = reader.GetDrawingColor(IoEdgeKey);
        FillColour = reader.GetDrawingColor(IoFillKey);
      }
      catch(Exception)
      {
        return false;
      }

      return true;
    }
  }
}
