/*
 * Shows a modal dialog with a generated C# or C++ snippet that registers an update callback
 * enabling one menu item of a RUI file. Edit checks its arguments, builds the form, calls
 * InitializeEditor, shows the dialog and disposes it. InitializeEditor stores the file and item,
 * works out the file, menu and item GUIDs and two variable-name suffixes, and passes them to
 * SetSharpText or SetCPPText to fill the text box. The clipboard button copies whatever text the
 * box holds.
 */
using System;
using System.Windows.Forms;
using Rhino.UI.Controls.Internal;

namespace Toolbars.MenuEditor
{
  internal sealed partial class MenuItemUpdateCodeForm : Form
  {
    /// <summary>
    /// AttachToForm is called on this helper in the constructor after InitializeComponent, so the
    /// form's controls already exist when it is attached.
    /// </summary>
    readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent =
      new Rhino.UI.InitializeFormOrUserControlComponent();

    /// <summary>
    /// Private, so instances are only created through Edit.
    /// </summary>
    MenuItemUpdateCodeForm()
    {
      InitializeComponent();
      // handle misc. Rhino form setup things
      m_InitializeFormOrUserControlComponent.AttachToForm(
        this,
        Toolbars.ToolbarsPlugIn.ThePlugIn
        );

      if (components == null)
        components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Show the plug-in code needed to update the given menu item.
    /// </summary>
    /// <param name="owner">Owner window, the Rhino main window is used when null.</param>
    /// <param name="rui_file">File containing the menu item.</param>
    /// <param name="item">Menu item to show the code for.</param>
    /// <param name="bCPP">true for C++ code, false for C# code.</param>
    /// <returns>The result of the dialog, DialogResult.Abort if an exception occurred.
    /// </returns>
    internal static DialogResult Edit(IWin32Window owner, RuiFile rui_file, EditMenuItem item, bool bCPP)
    {
      // These null checks sit outside the try, so they reach the caller as exceptions instead of
      // being reported and turned into Abort.
      if (rui_file == null)
        throw new ArgumentNullException("rui_file");
      if (item == null)
        throw new ArgumentNullException("item");
      try
      {
        MenuItemUpdateCodeForm form = new MenuItemUpdateCodeForm();
        form.InitializeEditor(rui_file, ref item, bCPP);
        // A null owner falls back to Rhino's main window.
        if (owner == null) owner = RhinoWindows.RhinoWinApp.MainWindow;
        DialogResult rc = form.ShowDialog(owner);
        form.Dispose();
        return rc;
      }
      catch (Exception ex)
      {
        // Any failure while building, filling or showing the form is reported to Rhino, and the
        // method then returns Abort.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return DialogResult.Abort;
    }

    void InitializeEditor(RuiFile ruiFile, ref EditMenuItem item, bool bCPP)
    {
      // The designer defaults are for C#, so only the C++ case replaces the icon, picture, caption
      // and label.
      if (bCPP)
      {
        this.Icon = Toolbars.Properties.Resources.CPlusPlusIcon;
        this.pictureBox1.Image = Toolbars.Properties.Resources.CPlusPlus;
        this.Text = Rhino.UI.Localization.LocalizeString("C++ Plug-in Code", 302);
        this.labelCodeType.Text = Rhino.UI.Localization.LocalizeString("C++ Menu item update code", 303);
      }

      m_rui_file = ruiFile;
      m_edit_menu_item = item;

      // With no file the file id is Guid.Empty.
      Guid fileId = File == null ? Guid.Empty : File.ID;

      SubMenuEditorUserControl menuOwner = m_edit_menu_item.Owner as SubMenuEditorUserControl;
      // The menu id is empty when the item's owner is not a SubMenuEditorUserControl or has no
      // RhinoMenus.
      Guid menuId = menuOwner == null || menuOwner.RhinoMenus == null ? Guid.Empty : menuOwner.RhinoMenus.m_idMenu;
      // An empty menu id whose file id is also empty is taken as the top-level menu, and the
      // file's top-menu ID is used instead.
      if (menuId == Guid.Empty && menuOwner != null && menuOwner.RhinoMenus != null && menuOwner.RhinoMenus.m_idFile == Guid.Empty)
      {
        // editing top level menu
        if (File != null)
          menuId = File.ExtendRhinoMenus.ExtendRhinoMenusTopMenu.ID;
      }

      // The menu and item strings become suffixes on the generated member and method names.
      string sVarMenu = menuOwner == null || menuOwner.RhinoMenus == null
        ? ""
        : menuOwner.RhinoMenus.m_sMenuString;
      sVarMenu = ConvertToVariableName(sVarMenu);
      string sVarItem = m_edit_menu_item.RuiCreateMenu == null ? "" : m_edit_menu_item.RuiCreateMenu.m_sMenuString;
      sVarItem = ConvertToVariableName(sVarItem);

      // The RuiCreateMenu item id is preferred, and the item's own ID is used when there is no
      // RuiCreateMenu or its id is empty.
      Guid itemId =
        m_edit_menu_item.RuiCreateMenu == null || Guid.Empty == m_edit_menu_item.RuiCreateMenu.m_idMenuItem
          ? m_edit_menu_item.ID
          : m_edit_menu_item.RuiCreateMenu.m_idMenuItem;

      if (bCPP)
        SetCPPText(fileId, menuId, itemId, sVarMenu, sVarItem);
      else
        SetSharpText(fileId, menuId, itemId, sVarMenu, sVarItem);

      // select first character like Grasshopper user text edit does
      this.textBoxCode.SelectionStart = 0;
      this.textBoxCode.SelectionLength = 0;
    }

    /// <summary>
    /// Keeps ASCII letters and digits and turns every other character into an underscore, so the
    /// length is unchanged: "&amp;File Open" gives "_File_Open", and accented letters also become
    /// underscores. An empty string returns empty.
    /// </summary>
    string ConvertToVariableName(string sSource)
    {
      string rc = string.Empty;
      for (int i = 0; i < sSource.Length; i++)
      {
        char c = sSource[i];
        if ((c >= 'A' && c <= 'Z') ||
            (c >= 'a' && c <= 'z') ||
            (c >= '0' && c <= '9'))
        {
          rc += c.ToString();
        }
        else
        {
          rc += "_";
        }
      }
      return rc;
    }

    /// <summary>
    /// GUIDs are inserted with their default hyphenated ToString form. Lines end in \r\n because a
    /// multiline WinForms TextBox only breaks lines on CRLF.
    /// </summary>
    void SetSharpText(Guid idFile, Guid idMenu, Guid idItem, string sMenu, string sMenuItem)
    {
      this.textBoxCode.Text =
        "public class MyPlugIn : MIROZO.Rhino.MRhinoUtilityPlugIn\r\n" +
        "{\r\n" +
        "  public override int OnLoadPlugIn()\r\n" +
        "  {\r\n" +
        "    //Add this member to your derived MRhinoPlugIn classes OnLoad()\r\n" +
        "    Rhino.UI.MRuiUpdateUi.RegisterMenuItem(m_idFile, m_idMenu" + sMenu + ", m_idItem" + sMenuItem + ", OnUpdateMenuItem" + sMenuItem + ")\r\n" +
        "    // Your code....\r\n" +
        "    return 1;\r\n" +
        "  }\r\n" +
        "\r\n" +
        "  //Add these members to your derived MRhinoPlugIn class\r\n" +
        "  Guid m_idFile = new Guid(\"" + idFile + "\");\r\n" +
        "  Guid m_idMenu" + sMenu + " = new Guid(\"" + idMenu + "\");\r\n" +
        "  Guid m_idItem" + sMenuItem + " = new Guid(\"" + idItem + "\");\r\n" +
        "\r\n" +
        "  //Add this method to your derived MRhinoPlugIn class\r\n" +
        "  public void OnUpdateMenuItem" + sMenuItem + "(object sender, Rhino.UI.MRuiUpdateUi cmdui)\r\n" +
        "  {\r\n" +
        "    // Enable menu item\r\n" +
        "    if (cmdui.MenuItemID == m_idItem" + sMenuItem + ")\r\n" +
        "      cmdui.Enabled = true;\r\n" +
        "  }\r\n" +
        "}\r\n";
    }

    /// <summary>
    /// Each GUID is written twice: in hyphenated form as a comment, and as the initializer string
    /// returned by Utilities.GuidToCppStructString.
    /// </summary>
    void SetCPPText(Guid idFile, Guid idMenu, Guid idItem, string sMenu, string sMenuItem)
    {
      this.textBoxCode.Text =
        "public class MyPlugIn : CRhinoUtilityPlugIn\r\n" +
        "{\r\n" +
        "  //Add these members to your derived CRhinoPlugIn class\r\n" +
        "  // " + idFile + "\r\n" +
        "  static const UUID m_idFile = " + Utilities.GuidToCppStructString(idFile) + ";\r\n" +
        "  // " + idMenu + "\r\n" +
        "  static const UUID m_idMenu" + sMenu + " = " + Utilities.GuidToCppStructString(idMenu) + ";\r\n" +
        "  // " + idItem + "\r\n" +
        "  static const UUID m_idMenuItem" + sMenuItem + " = " + Utilities.GuidToCppStructString(idItem) + ";\r\n" +
        "\r\n" +
        "  CMyRuiOnUpdateMenuItems m_MyUpdateMenuItems;\r\n" +
        "};\r\n" +
        "\r\n" +
        "class CMyRuiOnUpdateMenuItems : public CRuiOnUpdateMenuItems\r\n" +
        "{\r\n" +
        "public:\r\n" +
        "  CMyRuiOnUpdateMenuItems()\r\n" +
        "  {\r\n" +
        "    //Register OnUpdateMenuItem callback for this item\r\n" +
        "    RegisterMenuItem(idFile, idMenu, idMenuItem);\r\n" +
        "  };\r\n" +
        "  void OnUpdateMenuItem(CRuiUpdateUi& cmdui)\r\n" +
        "  {\r\n" +
        "    // Enable menu item\r\n" +
        "    if (idMenuItem" + sMenuItem + " == cmdui.MenuItemUUID())\r\n" +
        "      cmdui.Enable(true);\r\n" +
        "  };\r\n" +
        "};\r\n";
    }

    private void buttonClipboard_Click(object sender, EventArgs e)
    {
      // The text is always filled by InitializeEditor before the dialog is shown, so the text
      // passed here is not empty.
      Clipboard.SetText(textBoxCode.Text);
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      // Note, update merger if RhinoHelp relative path changes.
      Rhino.UI.RhinoHelp.Show("ToolbarsAndMenus/Workspace_Editor.htm");
    }

    /// <summary>
    /// Read-only view of m_rui_file, which is null until InitializeEditor assigns it.
    /// </summary>
    private RuiFile File
    {
      get { return m_rui_file; }
    }

    // Private member data
    RuiFile m_rui_file;
    EditMenuItem m_edit_menu_item;
  }
}
