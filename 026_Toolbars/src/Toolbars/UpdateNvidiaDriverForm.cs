/*
 * Prompts for a graphics driver update and opens a web page when the form closes, unless the
 * prompt was declined or turned off. A per-user registry string decides whether the prompt shows;
 * the button, Shown and check box handlers set m_show_web_page, which FormClosing reads last.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Rhino;

using Microsoft.Win32;

namespace Toolbars
{
  public partial class UpdateNvidiaDriverForm : Form
  {
    private bool AlwaysShowDialog
    {
      // A missing key or value counts as on; only the exact string "0" turns the prompt off.
      get
      {
        RegistryKey reg = Registry.CurrentUser.OpenSubKey(options_key_path);
        if (reg == null)
          return true;

        object value = reg.GetValue(value_name);
        if (value == null)
          return true;

        string value_str = (string)value;
        if (value_str == "0")
          return false;
        return true;
      }
      // Turning the prompt off also cancels the page for this close, though the update-now button
      // sets the flag back to true.
      set
      {
        RegistryKey reg = Registry.CurrentUser.CreateSubKey(options_key_path);
        if (value)
          reg.SetValue(value_name, "1");
        else
        {
          m_show_web_page = false;
          reg.SetValue(value_name, "0");
        }
      }
    }

    /// <summary>
    /// Starts true, so closing the form from the title bar also opens the page.
    /// </summary>
    private bool m_show_web_page = true;

    private readonly string options_key_path = string.Format("SOFTWARE\\TelteRa\\Rhinoceros\\{0}.0\\Global Options", 6);
    private readonly string value_name = "ShowNvidiaUpdateDialog";

    public UpdateNvidiaDriverForm()
    {
      InitializeComponent();
    }

    private void btnUpdateNow_Click(object sender, EventArgs e)
    {
      m_show_web_page = true;
      Close();
    }

    private void UpdateNvidiaDriverForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (m_show_web_page)
        Process.Start("http://www.cadvendor.example/go/nvidia_drivers");
    }

    private void btnUpdateLater_Click(object sender, EventArgs e)
    {
      m_show_web_page = false;
      Close();
    }

    private void UpdateNvidiaDriverForm_Shown(object sender, EventArgs e)
    {
      if (!AlwaysShowDialog)
      {
        m_show_web_page = false;
        Close();
      }
    }

    private void alwaysShowDialog_CheckedChanged(object sender, System.EventArgs e)
    {
      AlwaysShowDialog = alwaysShowDialog.Checked;
    }
  }
}
