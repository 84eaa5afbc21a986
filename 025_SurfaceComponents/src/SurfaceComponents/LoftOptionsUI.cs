/*
 * Eto panel that edits a LoftOptions object kept in m_args. SetArgs replaces m_args with one built
 * from the given options and then sets every control; the controls' change handlers write their
 * values back into m_args, and GetArgs returns that same object. Each control property's setter
 * moves the change and focus handlers from the old control to the new one, so assigning a control
 * is what wires it. The drop-down indices used in SetArgs and in the handlers must match the order
 * of the items in each list.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.CompilerServices;
using Rhino.Geometry;

namespace SurfaceComponents.SurfaceComponents
{
    public partial class LoftOptionsUI : Panel
    {
        internal virtual CheckBox chkClosed
        {
            get
            {
                return _chkClosed;
            }

            // Synchronized makes the setter lock on the panel instance, so swaps of the control
            // and its handlers do not interleave across threads.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Detaching from the old control first means a replaced checkbox stops writing
                // into m_args and no handler gets attached twice.
                EventHandler<EventArgs> eventHandler = chkClosed_CheckedChanged;
                EventHandler<EventArgs> eventHandler1 = chkClosed_GotFocus;
                if (_chkClosed is not null)
                {
                    _chkClosed.CheckedChanged -= eventHandler;
                    _chkClosed.GotFocus -= eventHandler1;
                }

                _chkClosed = value;
                if (_chkClosed is not null)
                {
                    _chkClosed.CheckedChanged += eventHandler;
                    _chkClosed.GotFocus += eventHandler1;
                }
            }
        }

        private CheckBox _chkClosed;

        internal virtual CheckBox chkAlign
        {
            get
            {
                return _chkAlign;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler<EventArgs> eventHandler = chkAlign_CheckedChanged;
                EventHandler<EventArgs> eventHandler1 = chkAlign_GotFocus;
                if (_chkAlign is not null)
                {
                    _chkAlign.CheckedChanged -= eventHandler;
                    _chkAlign.GotFocus -= eventHandler1;
                }

                _chkAlign = value;
                if (_chkAlign is not null)
                {
                    _chkAlign.CheckedChanged += eventHandler;
                    _chkAlign.GotFocus += eventHandler1;
                }
            }
        }

        private CheckBox _chkAlign;

        internal virtual DropDown cmbType
        {
            get
            {
                return _cmbType;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // This is the same swap as for chkClosed. SelectedIndexChanged is the event that
                // maps the index to a LoftType.
                EventHandler<EventArgs> eventHandler = cmbType_SelectedIndexChanged;
                EventHandler<EventArgs> eventHandler1 = cmbType_GotFocus;
                if (_cmbType is not null)
                {
                    _cmbType.SelectedIndexChanged -= eventHandler;
                    _cmbType.GotFocus -= eventHandler1;
                }

                _cmbType = value;
                if (_cmbType is not null)
                {
                    _cmbType.SelectedIndexChanged += eventHandler;
                    _cmbType.GotFocus += eventHandler1;
                }
            }
        }

        private DropDown _cmbType;

        internal virtual DropDown cmbSimplify
        {
            get
            {
                return _cmbSimplify;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler<EventArgs> eventHandler = cmbSimplify_SelectedIndexChanged;
                EventHandler<EventArgs> eventHandler1 = cmbSimplify_GotFocus;
                if (_cmbSimplify is not null)
                {
                    _cmbSimplify.SelectedIndexChanged -= eventHandler;
                    _cmbSimplify.GotFocus -= eventHandler1;
                }

                _cmbSimplify = value;
                if (_cmbSimplify is not null)
                {
                    _cmbSimplify.SelectedIndexChanged += eventHandler;
                    _cmbSimplify.GotFocus += eventHandler1;
                }
            }
        }

        private DropDown _cmbSimplify;

        internal virtual Label lblFit
        {
            get
            {
                return _lblFit;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The label raises no handled events, so the setter only stores it.
                _lblFit = value;
            }
        }

        private Label _lblFit;

        internal virtual NumericStepper numFit
        {
            get
            {
                return _numFit;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // ValueChanged drives numFit_ValueChanged, which writes either the rebuild count
                // or the refit tolerance depending on cmbSimplify.
                EventHandler<EventArgs> eventHandler = numFit_ValueChanged;
                EventHandler<EventArgs> eventHandler1 = numFit_GotFocus;
                if (_numFit is not null)
                {
                    _numFit.ValueChanged -= eventHandler;
                    _numFit.GotFocus -= eventHandler1;
                }

                _numFit = value;
                if (_numFit is not null)
                {
                    _numFit.ValueChanged += eventHandler;
                    _numFit.GotFocus += eventHandler1;
                }
            }
        }

        private NumericStepper _numFit;

        public void SetArgs(LoftOptions args)
        {
            // m_args is replaced before any control changes, because each assignment below can
            // raise a handler that writes into m_args; those writes carry the same values back.
            m_args = new LoftOptions(args);

            chkAlign.Checked = args.AdjustSeams;
            chkClosed.Checked = args.ClosedLoft;
            // Straight maps to index 4 and Developable to 5, the inverse of
            // cmbType_SelectedIndexChanged. A LoftType not listed here leaves the drop-down
            // unchanged.
            switch (args.LoftType)
            {
                case LoftType.Normal:
                    {
                        cmbType.SelectedIndex = 0;
                        break;
                    }

                case LoftType.Loose:
                    {
                        cmbType.SelectedIndex = 1;
                        break;
                    }

                case LoftType.Tight:
                    {
                        cmbType.SelectedIndex = 2;
                        break;
                    }

                case LoftType.Uniform:
                    {
                        cmbType.SelectedIndex = 3;
                        break;
                    }

                case LoftType.Developable:
                    {
                        cmbType.SelectedIndex = 5;
                        break;
                    }

                case LoftType.Straight:
                    {
                        cmbType.SelectedIndex = 4;
                        break;
                    }
            }

            switch (args.LoftFit)
            {
                case LoftSimplify.None:
                    {
                        cmbSimplify.SelectedIndex = 0;
                        lblFit.Text = "Unset";
                        lblFit.Enabled = false;
                        numFit.Enabled = false;
                        break;
                    }

                case LoftSimplify.Rebuild:
                    {
                        // These lines set the same label text, enablement and stepper value as the
                        // Rebuild case of cmbSimplify_SelectedIndexChanged.
                        cmbSimplify.SelectedIndex = 1;
                        lblFit.Text = "Count";
                        lblFit.Enabled = true;
                        numFit.Enabled = true;
                        numFit.DecimalPlaces = 0;
                        numFit.Value = args.RebuildCount;
                        break;
                    }

                case LoftSimplify.Refit:
                    {
                        cmbSimplify.SelectedIndex = 2;
                        lblFit.Text = "Tolerance";
                        lblFit.Enabled = true;
                        numFit.Enabled = true;
                        numFit.DecimalPlaces = 4;
                        // The double passes through decimal before it reaches the stepper. The
                        // same conversion is used when the Refit item is picked in the drop-down.
                        numFit.Value = Convert.ToDouble(Convert.ToDecimal(args.RefitTolerance));
                        break;
                    }
            }
        }

        public LoftOptions GetArgs()
        {
            // Returns the live m_args instance, so changes made in the panel after this call still
            // show up in the returned object.
            return m_args;
        }

        private void chkClosed_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the box's state straight into m_args, so GetArgs reflects it without any
            // separate commit step.
            m_args.ClosedLoft = chkClosed.Checked.HasValue & chkClosed.Checked.Value;
        }

        private void chkAlign_CheckedChanged(object sender, EventArgs e)
        {
            m_args.AdjustSeams = chkAlign.Checked.HasValue & chkAlign.Checked.Value;
        }

        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Maps index to LoftType. Indices outside 0 to 5, such as -1 for no selection, leave
            // LoftType unchanged.
            switch (cmbType.SelectedIndex)
            {
                case 0:
                    {
                        m_args.LoftType = LoftType.Normal;
                        break;
                    }

                case 1:
                    {
                        m_args.LoftType = LoftType.Loose;
                        break;
                    }

                case 2:
                    {
                        m_args.LoftType = LoftType.Tight;
                        break;
                    }

                case 3:
                    {
                        m_args.LoftType = LoftType.Uniform;
                        break;
                    }

                case 4:
                    {
                        m_args.LoftType = LoftType.Straight;
                        break;
                    }

                case 5:
                    {
                        m_args.LoftType = LoftType.Developable;
                        break;
                    }
            }
        }

        private void cmbSimplify_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching modes resets the stepper: None disables and zeroes it, Rebuild loads
            // RebuildCount with no decimals, and Refit loads RefitTolerance with four decimals.
            switch (cmbSimplify.SelectedIndex)
            {
                case 0:
                    {
                        m_args.LoftFit = LoftSimplify.None;
                        numFit.Enabled = false;
                        lblFit.Enabled = false;
                        // Any ValueChanged raised here is ignored by numFit_ValueChanged at index
                        // 0, so zeroing the stepper does not alter RebuildCount or RefitTolerance.
                        numFit.Value = 0.0D;
                        lblFit.Text = "Unset";
                        break;
                    }

                case 1:
                    {
                        m_args.LoftFit = LoftSimplify.Rebuild;
                        numFit.Enabled = true;
                        lblFit.Enabled = true;
                        // The count comes from m_args, so a rebuild count set earlier is restored
                        // when Rebuild is picked again.
                        numFit.Value = m_args.RebuildCount;
                        numFit.DecimalPlaces = 0;
                        lblFit.Text = "Count";
                        break;
                    }

                case 2:
                    {
                        m_args.LoftFit = LoftSimplify.Refit;
                        numFit.Enabled = true;
                        lblFit.Enabled = true;
                        numFit.DecimalPlaces = 4;
                        // RefitTolerance stays in m_args while another mode is selected, so
                        // switching back to Refit restores it.
                        numFit.Value = Convert.ToDouble(Convert.ToDecimal(m_args.RefitTolerance));
                        lblFit.Text = "Tolerance";
                        break;
                    }
            }
        }

        private void numFit_ValueChanged(object sender, EventArgs e)
        {
            // The stepper is shared, so the current simplify mode decides which setting its value
            // means. At None, nothing is stored.
            switch (cmbSimplify.SelectedIndex)
            {
                case 1:
                    {
                        // Rebuild counts below 2 are clamped: entering 1 sets the stepper to 2 and
                        // stores 2.
                        if (numFit.Value < 2.0D)
                        {
                            numFit.Value = 2.0D;
                            m_args.RebuildCount = 2;
                        }
                        else
                        {
                            // Convert.ToInt32 rounds halves to the nearest even integer, so 3.5
                            // stores 4 and 4.5 also stores 4.
                            m_args.RebuildCount = Convert.ToInt32(numFit.Value);
                        }

                        break;
                    }

                case 2:
                    {
                        // The tolerance is stored as entered, with no lower bound checked here.
                        m_args.RefitTolerance = numFit.Value;
                        break;
                    }
            }
        }


        /// <summary>
        /// The options being edited. Every change handler writes into this object, and GetArgs
        /// returns it.
        /// </summary>
        protected LoftOptions m_args;

        /// <summary>
        /// Attached through the chkClosed setter. It does nothing when the box gains focus.
        /// </summary>
        private void chkClosed_GotFocus(object sender, EventArgs e)
        {
        }

        private void chkAlign_GotFocus(object sender, EventArgs e)
        {
        }

        private void cmbType_GotFocus(object sender, EventArgs e)
        {
        }

        private void cmbSimplify_GotFocus(object sender, EventArgs e)
        {
        }

        private void numFit_GotFocus(object sender, EventArgs e)
        {
        }

        public LoftOptionsUI() : base()
        {
            // m_args exists before InitializeComponent runs, so any change handler raised while
            // the controls are created writes into an object instead of a null field.
            m_args = new LoftOptions();

            InitializeComponent();
        }
    }
}
