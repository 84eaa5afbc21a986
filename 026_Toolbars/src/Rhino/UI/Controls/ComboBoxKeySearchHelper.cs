/*
 * Adds type-ahead search to a ComboBox. Once a combo box is assigned through the ComboBox
 * property, each key it receives is added to a search prefix, and the first item starting with
 * that prefix is selected. Keys typed more than 750 milliseconds apart start a new prefix, so the
 * tick count and search string fields carry state from one key press to the next. Disposing the
 * component detaches the handler from the combo box.
 */
using System;
using System.Windows.Forms;

namespace Rhino.UI.Controls;

sealed class ComboBoxKeySearchHelper : System.ComponentModel.Component
{
    #region fields
    private int m_key_tick_count = 0;
    string m_key_search_string = string.Empty;
    ComboBox m_combo_box;
    #endregion

    #region constructors
    public ComboBoxKeySearchHelper()
    {
        // This call is required by the Windows.Forms Component Designer.
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
        // Detaching here means a disposed helper no longer receives KeyPress events from a combo
        // box that outlives it.
        UnhookComboBox();
    }
    #endregion

    #region properties
    public ComboBox ComboBox
    {
        get { return m_combo_box; }
        set
        {
            if (value != m_combo_box)
            {
                // The previous combo box is detached before the switch, so one helper never
                // handles keys for two boxes. Assigning null only detaches.
                UnhookComboBox();
                m_combo_box = value;
                if (m_combo_box != null)
                {
                    m_combo_box.KeyPress += ComboBox_KeyPress;
                }
            }
        }
    }
    private void UnhookComboBox()
    {
        if (m_combo_box != null)
        {
            m_combo_box.KeyPress -= ComboBox_KeyPress;
        }
        m_combo_box = null;
    }
    #endregion

    #region constructors
    public ComboBoxKeySearchHelper(System.ComponentModel.IContainer container)
    {
        ///
        /// Required for Windows.Forms Class Composition Designer support
        ///
        container.Add(this);

        //
        // This call is required by the Windows.Forms Component Designer.
        //
        InitializeComponent();
    }
    #endregion

    #region event handlers
    void ComboBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (ComboBox != null)
        {
            // Marking the key handled keeps the ComboBox's own key handling from changing the
            // selection as well.
            e.Handled = true;

            int previous_tick_count = m_key_tick_count;
            m_key_tick_count = Environment.TickCount;
            string key_char = new string(e.KeyChar, 1);
            if (String.IsNullOrEmpty(key_char))
            {
                m_key_tick_count = 0;
                m_key_search_string = string.Empty;
                return;
            }

            // A zero tick count means there was no earlier key; otherwise a gap over 750 ms starts
            // a new search. For example, typing "a" and then "b" 300 ms later searches for "ab",
            // but typing "b" a full second later searches for "b".
            if (0 == previous_tick_count || (m_key_tick_count - previous_tick_count) > 750)
                m_key_search_string = string.Empty;

            if (String.IsNullOrEmpty(m_key_search_string))
                m_key_search_string = key_char;
            else
                m_key_search_string += key_char;

            // FindString matches by prefix. When nothing matches, the selection stays as it is,
            // but the longer prefix is still kept for the next key.
            int index = ComboBox.FindString(m_key_search_string);
            if (index >= 0)
                ComboBox.SelectedIndex = index;
        }
    }
    #endregion

    #region component designer fields

    private System.ComponentModel.IContainer components;

    #endregion

    #region component designer methods

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
    }

    #endregion
}
