/*
 * A numeric spinner that can also show a varies (mixed) state. An Eto NumericStepper sits in a
 * PixelLayout. When Varies is true the stepper is disabled, the nullable Value becomes null, and a
 * TextBox is laid over it. Pressing Enter in that box parses the typed number with the invariant
 * culture and assigns it to Value, which ends the varies state. Stepper changes reach Value
 * through NumericValueChanged, and each Value assignment raises PropertyChanged. Bounds, increment
 * and decimal places pass straight through to the stepper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eto.Forms;
using Eto.Drawing;
using RDK.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Controls
{
    /// <summary>
    /// Controls that holds values while displaying the variable state.
    /// </summary>
    class VariesNumericUpDown : PixelLayout, INotifyPropertyChanged
    {
        private NumericStepper m_up;
        private TextBox m_text;
        private bool m_varies;
        private double? m_value;
        /// <summary>
        /// Width in pixels left uncovered at the stepper's right edge, so the overlaid text box
        /// does not hide the arrows.
        /// </summary>
        private int m_arrow_width;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Varies
        {
            get { return m_varies; }
            set
            {
                // SetVaries runs on every assignment, even when the flag is unchanged.
                m_varies = value;
                SetVaries();
            }
        }

        public double? Value
        {
            get {   return m_value; }
            set
            {
                m_value = value;
                // The handler is detached while the stepper is updated, so NumericValueChanged
                // cannot re-enter this setter. A null value leaves the stepper and the flag alone
                // but is still stored and reported.
                m_up.ValueChanged -= NumericValueChanged;
                if (m_value != null)
                {
                    m_up.Value = m_value.Value;
                    // Leaving the varies state makes SetVaries reload m_value from the stepper.
                    Varies = false;
                }
                m_up.ValueChanged += NumericValueChanged;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Representes the maximum value for the numeric updown control
        /// </summary>
        public double MaxValue
        {
            get {   return m_up.MaxValue;  }
            set
            {
                // The bound is only written when Equals4DigitPrecision reports a difference.
                if (RdkUtilities.Equals4DigitPrecision(value, m_up.MaxValue) == false)
                {
                    m_up.MaxValue = value;
                }
            }
        }

        /// <summary>
        /// Representes the minimum value for the numeric updown control
        /// </summary>
        public double MinValue
        {
            get { return m_up.MinValue; }
            set
            {
                if (RdkUtilities.Equals4DigitPrecision(value, m_up.MinValue) == false)
                {
                    m_up.MinValue = value;
                }
            }
        }

        /// <summary>
        /// Representes a value between the max and min values that the NumericStepper control increments its value with.
        /// </summary>
        public double Increment
        {
            get { return m_up.Increment; }
            set
            {
                if (RdkUtilities.Equals4DigitPrecision(value, m_up.Increment) == false)
                {
                    m_up.Increment = value;
                }
            }
        }

        /// <summary>
        /// Representes how many decimal places the numeric updown will show in the UI for its value
        /// </summary>
        public int DecimalPlaces
        {
            get { return m_up.DecimalPlaces; }
            set
            {
                if (m_up.DecimalPlaces != value)
                {
                    m_up.DecimalPlaces = value;
                }
            }
        }

        public VariesNumericUpDown()
        {
            m_text = new TextBox();
            m_up = new NumericStepper();
            m_arrow_width = 18;
            m_varies = false;
            // Starting at 0.0 rather than null means the control opens outside the varies state.
            m_value = 0.0;

            // Only the stepper is added here. The text box joins the layout only while varying.
            this.Add(m_up, 0, 0);
            
            // KeyDown is used so that only Enter commits typed text.
            m_text.KeyDown += OnTextChanged;

            m_up.ValueChanged += NumericValueChanged;
        }

        private void NumericValueChanged(object sender, EventArgs e)
        {
            this.Value = m_up.Value;
        }

        public void SetVaries()
        {
            if (m_varies)
            {
                m_up.Enabled = false;
                // A null value marks the mixed state. No PropertyChanged is raised for it.
                m_value = null;
                // Removing before adding keeps the box from being added twice and places it on top
                // of the stepper.
                this.Remove(m_text);
                this.Add(m_text, 0, 0);
            }
            else
            {
                m_up.Enabled = true;
                m_value = m_up.Value;
                this.Remove(m_text);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // With a width of 100, the stepper becomes 100 wide and the text box 82. At a width of
            // 18 or less, both widths are left unchanged.
            if (this.Width - m_arrow_width > 0)
            {
                if (m_up.Width != this.Width)
                    m_up.Width = this.Width;

                if (m_text.Width != m_up.Width - m_arrow_width)
                    m_text.Width = m_up.Width - m_arrow_width;
            }

            if (m_up.Height != this.Height)
                m_up.Height = this.Height;

            if (m_text.Height != this.Height)
                m_text.Height = this.Height;
        }

        private void OnTextChanged(object sender, KeyEventArgs e)
        {
            if (e.Key != Keys.Enter) 
                return;
            
            var s = m_text.Text;

            try
            {
                this.Value = Double.Parse(s, CultureInfo.InvariantCulture.NumberFormat);

                // Out of range, Value keeps the parsed number while the stepper is moved to the
                // bound.
                if (this.Value > this.MaxValue)
                    m_up.Value = m_up.MaxValue;

                if (this.Value < this.MinValue)
                    m_up.Value = m_up.MinValue;

                // The box is removed here, so the SetVaries call below removes it a second time.
                this.Remove(m_text);
                m_text.Text = "";

                this.Varies = false;
                return;
            }
            catch (Exception)
            {
                // Unparseable text, including empty input, is cleared and the varies state is
                // kept.
                m_text.Text = "";
            }
        }

        /// <summary>
        /// Called when value changed on a property.
        /// </summary>
        /// <param name="memberName">The name of the property.</param>
        private void OnPropertyChanged([CallerMemberName] string memberName = null)
        {
            // CallerMemberName fills in the caller, so calls from the Value setter report "Value".
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(memberName));
        }
    }
}
