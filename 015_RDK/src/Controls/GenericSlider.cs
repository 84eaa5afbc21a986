using System;
using Eto.Forms;
using Eto.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Controls
{
  /// <summary>
  /// Its a slider with a minimum of 2 thumbs and has the properties MarkerPointColor1, MarkerPointColor2
  /// MinMarker, MaxMarker, MinRange and MaxRange allowing the user to set and use the values in code
  /// </summary>
  class GenericSlider : Eto.Forms.PixelLayout, INotifyPropertyChanged
  {
    /// <summary>
    /// This child draws and drags the thumbs; the layout forwards settings and notifications to it.
    /// </summary>
    GenericSliderDraw m_slider;
    Font m_font;
    double m_min = 0;
    double m_max = 1;
    /// <summary>
    /// The first SetMinMax call fixes the initial range. Later calls can widen the range but never
    /// make it narrower than that.
    /// </summary>
    bool m_bInitialRangeSet = false;
    double m_initial_min = 0;
    double m_initial_max = 1;

    /// <summary>
    /// Switched by the "UpdateRange" and "DoNotUpdateRange" notifications from the drawing control.
    /// It gates range growth in the Value setters.
    /// </summary>
    bool m_bUpdateRange = true;
    bool m_bMultipleValues = false;
    bool m_bAllowValuesToCross = true;
    bool m_bAllowValuesToCrossRange = false; 

    public event PropertyChangedEventHandler PropertyChanged;

    public Eto.Drawing.Color MarkerPointColor1
    {
      set
      {
        m_slider.MarkerPointColor1 = value;
        m_slider.Invalidate(); // Redraw the slider
      }
    }
    public Eto.Drawing.Color MarkerPointColor2
    {
      set
      {
        m_slider.MarkerPointColor2 = value;
        m_slider.Invalidate(); // Redraw the slider
      }
    }

    public bool MultipleValues
    {
      get
      {
        return m_bMultipleValues;
      }
      set
      {
        m_bMultipleValues = value;
        m_slider.MultipleValues = value;
      }
    }

    public bool AllowValuesToCrossRange
    {
      get
      {
        return m_bAllowValuesToCrossRange;
      }
      set
      {
        m_bAllowValuesToCrossRange = value;
        m_slider.AllowValuesToCrossRange = value;
      }
    }

    public bool AllowValuesToCross
    {
      get
      {
        return m_bAllowValuesToCross;
      }
      set
      {
        m_bAllowValuesToCross = value;
        m_slider.AllowValuesToCross = value;
      }
    }

    public double? Value
    {
      get
      {
        return m_slider.Value;
      }
      set
      {
        if (value.HasValue) 
        {
          if (!AllowValuesToCross)
          {
            // A rejected value is not stored, but the change is still raised, so listeners reread
            // the unchanged value.
            if (m_slider.Value2 < value)
            {
              OnPropertyChanged("Value");  // Values cannot cross but have done so. Reset
              return;
            }
          }
          // Widens the range to contain both values. With an initial range of 0 to 1, Value -0.5
          // and Value2 0.8 give a range of -0.5 to 1.
          if(AllowValuesToCrossRange && m_bUpdateRange)
          {
            SetMinMax((double)value,(double)Value2);
          }
          m_slider.Value = (float)value;
          SetVaries(false, (float)value);
          OnPropertyChanged("Value");
        }
        else
        {
          SetVaries(true);
        }
      }
    }
    public double? Value2
    {
      get
      {
        return m_slider.Value2;
      }
      set
      { 
        if (value.HasValue)
        {
          if (!AllowValuesToCross)
          {
            if (m_slider.Value > value)
            {
              OnPropertyChanged("Value2"); // Values cannot cross but have done so. Reset
              return;
            }
          }
          if (AllowValuesToCrossRange && m_bUpdateRange)
          {
            SetMinMax((double)Value, (double)value);
          }
          m_slider.Value2 = (float)value;
          SetVaries(false, (float)value);
          OnPropertyChanged("Value2");
        }
        else
        {
          SetVaries(true);
        }
      }
    }

    // Constructors
    public GenericSlider(Eto.Forms.Control parent, bool usePercentage = true)
    {
      m_slider = new GenericSliderDraw(parent, this, usePercentage);

      m_slider.MultipleValues = m_bMultipleValues;
      m_slider.AllowValuesToCross = m_bAllowValuesToCross;

      // Font used form the strings
      if (Rhino.Runtime.HostUtils.RunningOnWindows) // Windows has larger fonts that Mac so adjust for it
      {
        m_font = Rhino.Resources.EtoFonts.NormalFont;
      }
      else
      {
        m_font = Rhino.Resources.EtoFonts.SmallFont;
      }
      
      m_slider.Size = new Eto.Drawing.Size(50, 25); // Default size

      this.Add(m_slider, 0, 0);

      m_slider.PropertyChanged += ValueChanged;
    }

    public GenericSlider(int width, int heigth, Eto.Forms.Control parent, bool usePercentage = true):this(parent, usePercentage)
    {
      this.Size = new Eto.Drawing.Size(width, heigth);
      m_slider.Size = new Eto.Drawing.Size(width, heigth);
    }

    public GenericSlider(string text1, string text2, Eto.Forms.Control parent, bool usePercentage = true):this(parent, usePercentage)
    {
      m_slider.Text1 = text1;
      m_slider.Text2 = text2;
    }

    /// <summary>
    /// The initial range is recorded on the first call even when max &lt;= min. After that, such
    /// calls change nothing. Each call is measured against the initial range, not the current one.
    /// Example: with an initial range of 0 to 1, a call with -0.5 and 0.8 gives -0.5 to 1. A
    /// following call with 0.2 and 3 gives 0 to 3.
    /// </summary>
    public void SetMinMax(double min, double max)
    {
      if(!m_bInitialRangeSet)
      {
        m_initial_max = max;
        m_initial_min = min;
        m_bInitialRangeSet = true;
      }

      if(max > min) 
      {
        if(min <= m_initial_min)
        {
          m_min = min; // Expand range downwards
        }
        else
        {
          m_min = m_initial_min; // Limit to intial min
        }

        if(max >= m_initial_max)
        {
          m_max = max; // Expand range upwards
        }
        else
        {
          m_max = m_initial_max; // Limit to intial max
        }

        m_slider.SetMinMax(m_min, m_max); // Thumb controller needs to change prior to redraw

        m_slider.Invalidate(); // Redraw the slider
      }
    }

    public void SetVaries(bool varies, float value = 0.0f)
    {
      m_slider.SetVaries(varies, value);
    }

    // Our controls needs this to display correctly. 
    protected override void OnSizeChanged(EventArgs e)
    {
      // The base handler, and with it SizeChanged, runs only when the widths differ.
      if (m_slider.Width != this.Width)
      {
        base.OnSizeChanged(e);
        m_slider.Width = this.Width; // Want the slider to match the pixel layout width
      }
    }

    /// <summary>
    /// Get change notification from internal PixelLayout paint so can get change without using an event on the control
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void ValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // Begin, changing and end notifications are passed on unchanged. Value notifications go back
      // through the setters so the crossing and range rules apply. The enter key applies both
      // values.
      if (e.PropertyName.CompareTo("OnEndChanged") == 0)
      {
        OnPropertyChanged("OnEndChanged");
      }
      if (e.PropertyName.CompareTo("OnBeginChange") == 0)
      {
        OnPropertyChanged("OnBeginChange");
      }
      if (e.PropertyName.CompareTo("OnChanging") == 0)
      {
        OnPropertyChanged("OnChanging");
      }
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        Value = m_slider.Value;
      }
      if (e.PropertyName.CompareTo("Value2") == 0)
      {
        Value2 = m_slider.Value2;
      }
      if (e.PropertyName.CompareTo("ValueEnterKey") == 0)
      {
        Value = m_slider.Value;
        Value2 = m_slider.Value2;
      }

      if (e.PropertyName.CompareTo("UpdateRange") == 0)
      {
        m_bUpdateRange = true; // Enable development
      }
      if (e.PropertyName.CompareTo("DoNotUpdateRange") == 0)
      {
        m_bUpdateRange = false; // No development
      }
    }

    void OnPropertyChanged([CallerMemberName]string memberName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
