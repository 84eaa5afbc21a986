/*
 * Shows a borderless window holding one numeric entry box for typing a number in place. The window
 * closes itself when Enter is released or when it loses focus, and it can also be closed from
 * outside with Terminate. The m_closing flag stops the key and focus handlers from closing it a
 * second time. While text is typed, TextChanging records the decimal places and value of the
 * latest entry that has a fractional part, exposed through Decimals and NewDecimalsValue; Value
 * reads the box itself.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using System.ComponentModel;
using System.Globalization;

namespace RDK.Controls
{
  internal class TextEditBox : Eto.Forms.Form
  {
    private readonly TableLayout m_layout;
    private readonly NumericUpDownWithUnitParsing m_text_box;
    private bool m_closing;
    /// <summary>
    /// Digits after the decimal point of the last parsed entry with a fractional part, with
    /// newDecimalsValue holding that number. Both stay 0 until such text is typed.
    /// </summary>
    private int decimals = 0;
    private double newDecimalsValue = 0.0;
    /// <summary>
    /// Once Enter is pressed, TextChanging stops updating decimals and newDecimalsValue.
    /// </summary>
    private bool EnterPressed = false;

    public int Decimals { get { return decimals; } }
    public double NewDecimalsValue { get { return newDecimalsValue; } }
    public Eto.Drawing.Font Font { set { m_text_box.Font = value; } }
    public double Value
    {
      get { return m_text_box.Value; }
      set
      {
        // Only a different value is written, and writing one hides the alternate text so that the
        // number shows instead.
        if (!value.Equals(m_text_box.Value))
        {
          m_text_box.Value = value;
          m_text_box.IsAlternateTextVisible = false;
        }
      }
    }
    public bool ShowAlternateText
    {
      get
      {
        return m_text_box.IsAlternateTextVisible;
      }

      set { m_text_box.IsAlternateTextVisible = value; }
    }
    public TextEditBox(double value, int decimals, string suffix = "")
    {
      m_closing = false;
      WindowStyle = Eto.Forms.WindowStyle.None;
      Maximizable = false;
      Resizable = false;
      BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;

      double increment = 0.0;

      // The step size matches the decimal places for 0 to 4; for example, 2 decimals step by 0.01.
      if (decimals == 0)
        increment = 1.0;
      else if (decimals == 1)
        increment = 0.1;
      else if (decimals == 2)
        increment = 0.01;
      else if (decimals == 3)
        increment = 0.001;
      else if (decimals == 4)
        increment = 0.0001;
      else if (decimals == 5)
        increment = 0.0001;
      else if (decimals == 6)
        increment = 0.0001;
      else if (decimals == 7)
        increment = 0.0001;
      else if (decimals == 8)
        increment = 0.0001;
      else if (decimals == 9)
        increment = 0.0001;
      else if (decimals == 10)
        increment = 0.0001;

      // Uses the NumericUpDownWithUnitParsing to get special cut and paste behavior from
      // Rhino
      m_text_box = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = Localization.LocalizeString("varies", 770),
      
        DecimalPlaces = decimals,
        Increment = increment,
        Value = value
      };

      m_text_box.ShowStepper = false;
      m_text_box.EscKeyDeletesValue = false;
      m_text_box.TextAlignment = TextAlignment.Center;

      if (!suffix.Equals(""))
      {
        m_text_box.Suffix = suffix;
      }

      m_layout = new TableLayout(new Eto.Forms.TableRow(m_text_box));
      Content = m_layout;

      this.UseRhinoStyle();
    }

    /// <summary>
    /// m_closing is set first so the focus-loss handler does not try to close again. Any exception
    /// from Close is swallowed.
    /// </summary>
    public void Terminate()
    {
      try
      {
        m_closing = true;
        this.Close();
      }
      catch
      {
      }
    }
    void RegisterControlEvents()
    {
      m_text_box.KeyUp += OnTextKeyUp;
      m_text_box.KeyDown += OnTextKeyDown;
      m_text_box.ValueChanged += ValueChanged;
      m_text_box.TextChanging += TextChanging;
    }

    void UnRegisterControlEvents()
    {
      m_text_box.KeyUp -= OnTextKeyUp;
      m_text_box.KeyDown -= OnTextKeyDown;
      m_text_box.ValueChanged -= ValueChanged;
      m_text_box.TextChanging -= TextChanging;
    }

    void TextChanging(object sender, Eto.Forms.TextChangingEventArgs e)
    {
      if (EnterPressed == false)
      {
        try
        {
          // Parsing uses the invariant culture, so a dot is the decimal separator. Text that fails
          // to parse is ignored by the catch.
          decimal test = decimal.Parse(e.NewText, System.Globalization.CultureInfo.InvariantCulture);

          int[] bits = decimal.GetBits(test);

          // On a little-endian host, byte 2 of the flags word from decimal.GetBits holds the
          // scale, which is the count of digits after the point. Example: "1.250" has scale 3,
          // giving decimals 3 and newDecimalsValue 1.25, while "5" has scale 0 and changes
          // nothing.
          byte B3 = System.BitConverter.GetBytes(bits[3])[2];

          if (B3 > 0)
          {
            decimals = Convert.ToInt32(B3);
            newDecimalsValue = Convert.ToDouble(test);
          }
        }
        catch
        {
        }
      }
    }

    private void OnTextKeyDown(object sender, Eto.Forms.KeyEventArgs e)
    {
      if (e.Key == Eto.Forms.Keys.Enter)
      {
        EnterPressed = true;
      }
    }

    void OnTextKeyUp(object sender, Eto.Forms.KeyEventArgs e)
    {
      // The form closes on key up rather than key down, and m_closing keeps it from closing twice.
      if (e.Key == Eto.Forms.Keys.Enter && !m_closing)
      {
        m_closing = true;
        Close();
      }
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (Visible)
      {
        m_text_box.Focus();
        m_text_box.SelectAll();

        // Moves the insertion point to the end of the text.
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
          m_text_box.CaretIndex = m_text_box.Text.Length;
      }
    }

    /// <summary>
    /// Control events are hooked only once the form has loaded and are unhooked on unload.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      RegisterControlEvents();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnRegisterControlEvents();
    }

    void ValueChanged(object sender, EventArgs e)
    {
      m_text_box.IsAlternateTextVisible = false;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      m_closing = true;
      base.OnClosing(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      // Clicking away closes the editor, unless a close is already under way.
      if (!m_closing)
      {
        m_closing = true;
        Close();
      }
    }
  }
}
