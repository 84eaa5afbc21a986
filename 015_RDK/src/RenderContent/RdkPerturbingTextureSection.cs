/*
 * An editor section for a perturbing texture, made of two sub-node pickers for the "source" and
 * "perturb" child slots and a numeric amount field. Amount edits flow from the numeric field into
 * the view model. Changes to the view model come back through ViewModelChanged and SetAmount, with
 * the field's handler detached during the update. HolderVisible hooks the view model and control
 * events when the section is shown and detaches them when it is hidden. The constructor must build
 * the controls before the layout, since the layout places them.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
    [Guid("a83f3e12-a416-4560-8fa7-ca391be48619")]
    class RdkPerturbingTextureSection : PerturbingTextureSection
    {
        /// <summary>
        /// Picker for the child slot named "source", shown under the "Texture:" label.
        /// </summary>
        private SubNodeCtrl m_source_subnode;
        private SubNodeCtrl m_perturb_subnode;

        /// <summary>
        /// Amount input. It shows the alternate "Varies" text when the view model's Amount is null.
        /// </summary>
        private NumericUpDownWithUnitParsing m_amount_ud;
        private Label m_amount_lb;

        /// <summary>
        /// Kept so SectionHeight can measure the laid-out table.
        /// </summary>
        private TableLayout m_table;

        /// <summary>
        /// Makes Dispose run its body only once, even if it is called again.
        /// </summary>
        private bool bDisposed;

        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Perturbing Texture", Localization.LocalizeString("Perturbing Texture", 1798)); }
        }

        /// <summary>
        /// Table height plus padding on both sides. On Windows this is multiplied by the parent's
        /// logical pixel size. For example, 200 plus 2×10 at a scale of 1.5 gives 330. Without a
        /// parent window the scale is 1.
        /// </summary>
        public override int SectionHeight
        {
            get
            {
                if (HostUtils.RunningOnWindows)
                {
                    float scaling = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0f;
                    return (int)((m_table.Height + 2 * m_table_padding_int_value) * scaling);
                }
                else
                {
                    return m_table.Height + 2 * m_table_padding_int_value;
                }
            }
        }

        /// <summary>
        /// The view model is identified by the Guid attribute on RdkPerturbingTextureViewModel.
        /// </summary>
        public override Guid ViewModelId
        {
            get
            {
                return typeof(RdkPerturbingTextureViewModel).GUID;
            }
        }

        public RdkPerturbingTextureSection()
        {
            InitializeComponents();
            InitializeLayout();

            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;

            // Subscribes the amount field right away. The m_control_hook guard keeps later calls
            // from HolderVisible from subscribing it twice.
            RegisterControlEvents();
        }

        /// <summary>
        /// Both sub-node controls are disposed and set to null before the base disposes the rest of
        /// the section.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (bDisposed)
                return;

            if (m_source_subnode != null)
            {
                m_source_subnode.Dispose();
                m_source_subnode = null;
            }

            if (m_perturb_subnode != null)
            {
                m_perturb_subnode.Dispose();
                m_perturb_subnode = null;
            }

            bDisposed = true;

            base.Dispose(disposing);
        }

        public override void HolderVisible(bool visible)
        {
            base.HolderVisible(visible);

            // Showing the section reconnects the view model, the sub-node listeners and the amount
            // handler. Hiding it detaches all three, so a hidden section reacts to no changes.
            if (visible)
            {
                HookViewModel();
                RegisterControlEvents();
            }
            else
            {
                UnHookViewModel();
                UnRegisterControlEvents();
            }
        }

        private void InitializeComponents()
        {
            // Both pickers are limited to the perturbing texture type and differ only in the child
            // slot name passed in.
            m_source_subnode = new SubNodeCtrl( string.Empty, ContentUuids.PerturbingTextureType, this, "source", false, false, false, true, false);
            m_perturb_subnode = new SubNodeCtrl( string.Empty, ContentUuids.PerturbingTextureType, this, "perturb", false, false, false, true, false);

            m_amount_lb = new Label
            {
                Text = Localization.LocalizeString("Amount:", 1799),
                TextAlignment = TextAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
            };

            // Minimum 0, two decimals and steps of 0.01. Pressing Esc does not clear the value.
            m_amount_ud = new NumericUpDownWithUnitParsing(true)
            {
                MinValue = 0,
                DecimalPlaces = 2,
                Increment = 0.01,
                AlternateText = Localization.LocalizeString("Varies",1800),
                TextAlignment = TextAlignment.Left,
                EscKeyDeletesValue = false
            };
        }

        private void InitializeLayout()
        {
            Label lb_source = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Texture:",1801), WrapMode.None);
            Label lb_perturb = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Perturb:",1802), WrapMode.None);

            // Label and field sit side by side with 5 pixels between them. The null row keeps them
            // at the top of this inner table.
            TableLayout tlt_amount = new TableLayout
            {
                Spacing = new Size(5, 0),

                Rows =
                    {
                        new TableRow(new TableCell(m_amount_lb), new TableCell(m_amount_ud)),
                        null
                    },
            };

            m_table = new TableLayout
            {
                Padding = m_table_padding,
                Spacing = new Size(5, 5),

                Rows =
                {
                    new TableRow(lb_source),
                    new TableRow(m_source_subnode),

                    new TableRow(lb_perturb),
                    new TableRow(m_perturb_subnode),

                    new TableRow(tlt_amount),
                    null
                },
            };

            Content = m_table;
        }

        private void OnLoadComplete(object sender, EventArgs e)
        {

        }

        private void OnUnLoad(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The base hooks first, and then both sub-nodes start listening. The null checks cover
        /// calls made after Dispose has cleared the sub-nodes.
        /// </summary>
        public override void HookViewModel()
        {
            base.HookViewModel();

            m_source_subnode?.HookListeners();
            m_perturb_subnode?.HookListeners();
        }

        public override void UnHookViewModel()
        {
            base.UnHookViewModel();

            m_source_subnode?.UnHookListeners();
            m_perturb_subnode?.UnHookListeners();
        }

        /// <summary>
        /// The m_control_hook flag pairs this with UnRegisterControlEvents, so ValueChanged is
        /// subscribed at most once.
        /// </summary>
        public override void RegisterControlEvents()
        {
            if (!m_control_hook)
            {
                m_amount_ud.ValueChanged += AmountValueChanged;

                m_control_hook = true;
            }
        }

        public override void UnRegisterControlEvents()
        {
            if (m_control_hook)
            {
                m_amount_ud.ValueChanged -= AmountValueChanged;

                m_control_hook = false;
            }
        }

        /// <summary>
        /// Copies the section's CanVary property to both sub-node controls.
        /// </summary>
        public override void CanVaries(bool can)
        {
            m_source_subnode.CanVary = CanVary;
            m_perturb_subnode.CanVary = CanVary;
        }

        /// <summary>
        /// The view model refreshes Amount first, then each picker refreshes, and finally the field
        /// is filled from the refreshed Amount.
        /// </summary>
        public override void DisplayData()
        {
            ViewModel.DisplayData();
            m_source_subnode.DisplayData();
            m_perturb_subnode.DisplayData();

            SetAmount();
        }

        /// <summary>
        /// The pickers initialize their own view models before the base activation, and then
        /// everything is displayed.
        /// </summary>
        public override void OnViewModelActivated(object sender, EventArgs e)
        {
            m_source_subnode.InitializeViewModel();
            m_perturb_subnode.InitializeViewModel();

            base.OnViewModelActivated(sender, e);

            DisplayData();
        }

        /// <summary>
        /// The amount handler is detached while the field is set. Otherwise, setting Value would
        /// raise ValueChanged and write the same value back into the view model.
        /// </summary>
        private void SetAmount()
        {
            UnRegisterControlEvents();

            if (ViewModel.Amount==null)
            {
                m_amount_ud.IsAlternateTextVisible = true;
            }
            else
            {
                m_amount_ud.IsAlternateTextVisible = false;
                m_amount_ud.Value = (double)ViewModel.Amount;
            }

            RegisterControlEvents();
        }

        private void AmountValueChanged(object sender, EventArgs e)
        {
            // Writes the field's value straight into the view model. The view model's setter
            // decides whether this counts as a change.
            ViewModel.Amount = m_amount_ud.Value;
        }

        /// <summary>
        /// Only an "Amount" property change refreshes the field. Every other property is left to
        /// the base.
        /// </summary>
        public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);

            if (e.PropertyName.CompareTo("Amount") == 0)
            {
                SetAmount();
            }
        }
    }
}
