/*
 * A dialog that links entries of Rhino's menus, described in an XML file, to macros so that the
 * menus show those macros' bitmaps. On load it builds placeholder images. It lists library and
 * open RUI files in a file combo and loads the <rhino_menus> tree into a TreeView whose nodes
 * carry their XmlNode in Tag. Selecting a tree node syncs the macro combo to the node's macro.
 * Picking a macro writes macro_file and macro attributes into the in-memory XML and refreshes the
 * node's icon. Closing with OK saves the XML and applies it to the menus. m_bEnableComboBoxCnaged
 * blocks XML writes during programmatic combo changes, and m_writer collects a log shown by the
 * Log button.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Rhino.UI.XML;
using Rhino.UI.Controls;

namespace Toolbars
{
  internal sealed class AssignRhinoMenuBitmaps : System.Windows.Forms.Form
  {
    public AssignRhinoMenuBitmaps()
    {
      InitializeComponent();
      m_InitializeFormOrUserControlComponent.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    /// <summary>
    /// Order matters here. Initialization fills the tree and selects the first node while the write
    /// flag is still false, so that selection only syncs the combo. The combo's enabled state is
    /// computed next. Only after that do user picks in the macro combo write to the XML.
    /// </summary>
    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);

      if (!((DesignMode)))
        InitializeOutsideDesigner();

      EnableMacrosComboBox();
      m_bEnableComboBoxCnaged = true;
    }

    private string FileName { get { return RhinoXmlUiRuiManager.RhinoMenuBitmapsFromMacroFileName; } }

    /// <summary>
    /// These strings serve only as image list keys for the menu icon and the two separator images.
    /// </summary>
    private string MenuKey { get { return "{204EB572-80F5-41ff-84AF-F59B3B1C0831}"; } }
    private string SeparatorKey { get { return "{C9D67E6C-1235-4c65-8A32-432BDB798F4C}"; } }
    private string SeparatorLongKey { get { return "{C9D67E6C-1235-4c65-8A32-432BDB798F4C_LONG}"; } }

    private readonly Rhino.UI.InitializeFormOrUserControlComponent m_InitializeFormOrUserControlComponent = new Rhino.UI.InitializeFormOrUserControlComponent();

    /// <summary>
    /// The log accumulates for the whole life of the dialog and is never cleared.
    /// </summary>
    readonly StringWriter m_writer = new StringWriter();

    private void InitializeOutsideDesigner()
    {
      m_writer.WriteLine("Initialization log:");

      if( !((DesignMode)))
      {
        ImageList.ImageCollection images = imageList1.Images;
        // The blank image is keyed by the empty GUID string, which AssignTreeNodeBitmap uses as
        // its default key. Nodes with a runtime_id of 1 or more and no macro bitmap therefore show
        // a blank icon.
        images.Add(System.Guid.Empty.ToString(), Toolbars.Properties.Resources.blank_16x16);

        imageList1.Images.Add(MenuKey, Toolbars.Properties.Resources.menu_toolbar);

        // A clone is drawn on so the shared resource bitmap stays unchanged.
        Bitmap bmp = Toolbars.Properties.Resources.blank_16x16.Clone() as Bitmap;
        if (null != bmp)
        {
          using (Graphics dc = Graphics.FromImage(bmp))
          {
            // When the current theme defines a menu separator, it is drawn. Otherwise a dark line
            // sits over a light line at mid height; for 16 pixels that is rows 7 and 8.
            if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.MenuBand.Separator.Normal))
            {
              VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.MenuBand.Separator.Normal);
              renderer.DrawBackground(dc,new Rectangle(0, 0, bmp.Width, bmp.Height));
            }
            else
            {
              int h = bmp.Height / 2 - 1;
              dc.DrawLine(Pens.DarkGray, 0, h, bmp.Width - 1, h);
              dc.DrawLine(Pens.LightGray, 0, h + 1, bmp.Width - 1, h + 1);
            }
          }
          imageList1.Images.Add(SeparatorKey, bmp);
          bmp.Dispose();
        }


        bmp = new Bitmap(100, 16, PixelFormat.Format32bppArgb);
        using (Graphics dc = Graphics.FromImage(bmp))
        {
          if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.MenuBand.Separator.Normal))
          {
            VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.MenuBand.Separator.Normal);
            renderer.DrawBackground(dc,new Rectangle(0, 0, bmp.Width, bmp.Height));
          }
          else
          {
            int h = bmp.Height / 2 - 1;
            dc.DrawLine(Pens.DarkGray, 0, h, bmp.Width - 1, h);
            dc.DrawLine(Pens.LightGray, 0, h + 1, bmp.Width - 1, h + 1);
          }
        }
        imageList1.Images.Add(SeparatorLongKey, bmp);
        bmp.Dispose();

        m_combo_box_searcher = new ComboBoxKeySearchHelper(components);
        m_combo_box_searcher.ComboBox = comboBoxMacros;

        // Library files are listed before the other file collection. Selecting index 0 raises
        // comboBoxFiles_SelectedIndexChanged, which fills the macro combo.
        for (int i = 0; i < RuiEnvironment.LibraryFileCollection.Count; i++)
        {
          comboBoxFiles.Items.Add(RuiEnvironment.LibraryFileCollection.File(i));
        }

        for (int i = 0; i < RuiEnvironment.FileCollection.Count; i++)
        {
          comboBoxFiles.Items.Add(RuiEnvironment.FileCollection.File(i));
        }

        if (0 < comboBoxFiles.Items.Count)
          comboBoxFiles.SelectedIndex = 0;

        // A missing file is only logged. The tree then stays empty, no node gets selected, and the
        // macro combo is disabled.
        if (File.Exists(FileName))
        {
          LoadXmlFile(m_writer);
        }
        else
        {
          m_writer.WriteLine("File not found: "+FileName);
        }

        // Selecting the first node raises treeViewMenus_AfterSelect for it.
        if(0 < treeViewMenus.Nodes.Count)
        {
          foreach (TreeNode node in treeViewMenus.Nodes)
          {
            node.Expand();
          }
          treeViewMenus.SelectedNode = treeViewMenus.Nodes[0];
        }
      }
    }

    readonly XmlDocument m_XmlDoc = new XmlDocument();

    private void LoadXmlFile(StringWriter writer)
    {
      try
      {
        writer.WriteLine("Loading file: "+FileName);
        // With no resolver, Load does not fetch external DTDs or entities.
        m_XmlDoc.XmlResolver = null;
        m_XmlDoc.Load(FileName);

        // Only children of the <rhino_menus> root become top-level nodes. Any exception is logged
        // and reported, which can leave the tree partly filled.
        XmlNode top_node = m_XmlDoc.SelectSingleNode("rhino_menus");
        if(null != top_node)
        {
          foreach (XmlNode child in top_node)
          {
            LoadMenuItems(treeViewMenus.Nodes, child, writer);
          }
          return;
        }
        writer.WriteLine("<rhino_menus> Main node is missing");
      }
      catch (Exception ex)
      {
        writer.WriteLine(ex.Message+"\n"+ex.StackTrace);
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Builds the tree recursively, one TreeNode per XML child. A node without text shows a row of
    /// '=' when it is a separator, or a localized empty-item string otherwise. Tag holds the
    /// XmlNode itself, so later edits change the loaded document directly.
    /// </summary>
    private void LoadMenuItems(TreeNodeCollection coll, XmlNode nodes, StringWriter writer)
    {
      string nodeText = string.Empty;
      StringParse.GetNodeAttributeString(nodes, "text", ref nodeText);
      if (string.IsNullOrEmpty(nodeText))
      {
        bool bSeparator = false;
        StringParse.GetNodeAttributeBool(nodes, "separator", ref bSeparator);
        nodeText = bSeparator ? "===========================" : Rhino.UI.Localization.LocalizeString("empty menu item string", 1);
      }

      TreeNode item = coll.Add(nodeText);
      item.Tag = nodes;

      Guid fileId = Guid.Empty, macroId = Guid.Empty;
      StringParse.GetNodeAttributeGuid(nodes, "macro_file", ref fileId);
      StringParse.GetNodeAttributeGuid(nodes, "macro", ref macroId);

      AssignTreeNodeBitmap(item,nodes,fileId,macroId,writer);

      if (null != nodes.FirstChild)
      {
        foreach (XmlNode child in nodes)
        {
          LoadMenuItems(item.Nodes, child, writer);
        }
      }
    }

    /// <summary>
    /// The image key starts as the blank key. When runtime_id is below 1, it becomes the separator
    /// or menu icon. When the file and macro resolve and the macro has a bitmap, the key is the
    /// file GUID string followed by the bitmap GUID string. That key is reused if already in the
    /// list; otherwise the small bitmap is extracted and added, so nodes sharing a macro share one
    /// image. Non-empty IDs that cannot be found are logged as errors.
    /// </summary>
    private void AssignTreeNodeBitmap(TreeNode node, XmlNode xmlNode, Guid guidFile, Guid guidMacro, StringWriter writer)
    {
      if (null != node)
      {
        string imageId = Guid.Empty.ToString();
        bool bSeparator = false;
        int runtimeId = 0;
        StringParse.GetNodeAttributeBool(xmlNode, "separator", ref bSeparator);
        StringParse.GetNodeAttributeInt(xmlNode, "runtime_id", ref runtimeId);
        if (runtimeId < 1)
        {
          imageId = bSeparator ? SeparatorKey : MenuKey;
        }

        string strText = string.Empty;
        StringParse.GetNodeAttributeString(xmlNode, "text", ref strText);
        writer.WriteLine("Attempting to assign node(" + strText + ") File ID(" + guidFile + ")  Macro ID(" + guidMacro + ")");
        RuiFile xmlFile = RuiEnvironment.GetRuiFile(guidFile);
        if (null == xmlFile && Guid.Empty != guidFile)
        {
          writer.WriteLine("\t*error* File " + guidFile.ToString().ToUpper() + " not found");
        }
        if (null != xmlFile)
        {
          Macro xmMacro = xmlFile.Macros.ItemFrom(guidMacro);
          if (null == xmMacro && guidMacro != Guid.Empty)
          {
            writer.WriteLine("\t*error* Macro " + guidMacro.ToString().ToUpper() + " not found");
          }
          if (null != xmMacro && xmMacro.BitmapId != System.Guid.Empty)
          {

            if (imageList1.Images.ContainsKey(guidFile.ToString() + xmMacro.BitmapId.ToString()))
            {
              imageId = guidFile.ToString() + xmMacro.BitmapId.ToString();
            }
            else
            {
              Bitmap bmp = xmlFile.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, xmMacro.BitmapId);
              if (null != bmp)
              {
                // The copy is cleared to the Control colour and the original is drawn over it, so
                // transparent pixels take on the dialog background.
                using (Bitmap bmpCompatible = new Bitmap(bmp))
                {
                  Graphics graphics = Graphics.FromImage(bmpCompatible);
                  graphics.Clear(SystemColors.Control);
                  graphics.DrawImageUnscaled(bmp, 0, 0);
                  graphics.Dispose();

                  imageId = guidFile.ToString() + xmMacro.BitmapId.ToString();
                  imageList1.Images.Add(imageId, bmpCompatible);
                }
              }
            }
          }
        }

        node.ImageKey = imageId;
        node.SelectedImageKey = imageId;
      }
    }

    /// <summary>
    /// The macro combo is enabled only for a selected node that has a runtime_id above 0 and no
    /// non-empty menu_guid or menu_item_guid.
    /// </summary>
    private void EnableMacrosComboBox()
    {
      XmlNode selectedNode = treeViewMenus.SelectedNode == null ? null : treeViewMenus.SelectedNode.Tag as XmlNode;
      bool bEnable = null != selectedNode;
      if (bEnable)
      {
        int runtimeId = 0;
        bEnable = StringParse.GetNodeAttributeInt(selectedNode, "runtime_id", ref runtimeId) && runtimeId > 0;
        if (bEnable)
        {
          Guid menuId = Guid.Empty, menuItemId = Guid.Empty;
          StringParse.GetNodeAttributeGuid(selectedNode, "menu_guid", ref menuId);
          StringParse.GetNodeAttributeGuid(selectedNode, "menu_item_guid", ref menuItemId);
          bEnable = Guid.Empty == menuId && Guid.Empty == menuItemId;
        }
      }
      labelMacro.Enabled = bEnable;
      comboBoxMacros.Enabled = bEnable;
    }

    /// <summary>
    /// Also called directly with a null event argument from comboBoxFiles_SelectedIndexChanged; e
    /// is not used. The write flag is cleared around SelectMacro so that syncing the combo never
    /// writes back to the XML.
    /// </summary>
    private void treeViewMenus_AfterSelect(object sender, TreeViewEventArgs e)
    {
      XmlNode selectedNode = treeViewMenus.SelectedNode == null ? null : treeViewMenus.SelectedNode.Tag as XmlNode;
      Guid fileId = Guid.Empty, macroId = Guid.Empty;
      if(null != selectedNode)
      {
        StringParse.GetNodeAttributeGuid(selectedNode, "macro_file", ref fileId);
        StringParse.GetNodeAttributeGuid(selectedNode, "macro", ref macroId);
      }

      m_bEnableComboBoxCnaged = false;
      // If the combo lists another file's macros, it is set to no selection instead of the node's
      // macro.
      if (null != comboBoxMacros.Macros && comboBoxMacros.Macros.File.ID == fileId)
        comboBoxMacros.SelectMacro(fileId, macroId);
      else
        comboBoxMacros.SelectMacro(System.Guid.Empty, System.Guid.Empty);

      m_bEnableComboBoxCnaged = true;

      EnableMacrosComboBox();
    }

    /// <summary>
    /// When a macro is chosen, both attributes are written; with no macro, or a macro without a
    /// file, both are set to empty strings. The icon is then recomputed, and a null selected
    /// TreeNode makes that call do nothing.
    /// </summary>
    private void comboBoxMacros_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_bEnableComboBoxCnaged)
      {
        XmlNode selectedNode = treeViewMenus.SelectedNode == null ? null : treeViewMenus.SelectedNode.Tag as XmlNode;
        Guid fileId = Guid.Empty, macroId = Guid.Empty;
        if (null != selectedNode)
        {
          Macro macro = comboBoxMacros.SelectedMacro;
          SetNodeAttribute(selectedNode, "macro_file", null == macro || null == macro.File ? string.Empty : macro.File.ID.ToString());
          SetNodeAttribute(selectedNode, "macro", null == macro || null == macro.File ? string.Empty : macro.ID.ToString());

          if(null != macro)
          {
            fileId = null == macro.File ? Guid.Empty : macro.File.ID;
            macroId = macro.ID;
          }
        }
        AssignTreeNodeBitmap(treeViewMenus.SelectedNode, selectedNode, fileId, macroId, m_writer);
      }
    }

    /// <summary>
    /// An existing attribute is overwritten, even with an empty string. A missing attribute is
    /// created only for a non-empty value. Example: a node with no macro attribute and a value of
    /// "" is left unchanged.
    /// </summary>
    private void SetNodeAttribute(XmlNode node, string sAttr, string sValue)
    {
      XmlNode namedItem = null == node.Attributes ? null : node.Attributes.GetNamedItem(sAttr);
      if (null == namedItem && !string.IsNullOrEmpty(sValue) && node.Attributes != null)
      {
        XmlAttribute newAttribute = m_XmlDoc.CreateAttribute(sAttr);
        namedItem = node.Attributes.Append(newAttribute);
      }
      if (null != namedItem)
        namedItem.Value = sValue;
    }

    /// <summary>
    /// Only OK saves. Cancel drops the in-memory edits. Save or apply errors are reported and not
    /// rethrown, so the dialog still closes.
    /// </summary>
    private void AssignRhinoMenuBitmaps_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this.DialogResult == DialogResult.OK && null != m_XmlDoc)
      {
        try
        {
          m_XmlDoc.Save(FileName);
          RhinoXmlUiRuiManager.AssignMacroBitmapsToRhinoMenus(FileName);
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }

    private ComboBoxKeySearchHelper m_combo_box_searcher;
    private RuiFile m_file;
    /// <summary>
    /// Starts false so that combo events raised during loading make no XML writes.
    /// </summary>
    private bool m_bEnableComboBoxCnaged=false;

    private void comboBoxFiles_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Initialize gets null when the selected item is not an RuiFile, and an "Empty" entry is put
      // at index 0. Writes stay off while the combo then follows the selected node, as on a tree
      // selection, so browsing another file's macros leaves the selected node's macro as it is.
      m_file = comboBoxFiles.SelectedItem as RuiFile;
      bool bEnabled = m_bEnableComboBoxCnaged;
      m_bEnableComboBoxCnaged = false;
      comboBoxMacros.Initialize(null == m_file ? null : m_file.Macros, false, Guid.Empty, Guid.Empty);
      comboBoxMacros.Items.Insert(0, Rhino.UI.Localization.LocalizeString("Empty",2));
      treeViewMenus_AfterSelect(treeViewMenus, null);
      // The previous flag is restored, so during OnLoad it stays false.
      m_bEnableComboBoxCnaged = bEnabled;
    }

    private void buttonLog_Click(object sender, EventArgs e)
    {
      RichTextBoxForm.DisplayText(this, "Log File",m_writer.ToString());
    }

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TreeView treeViewMenus;
    private MIROZO.WinForms.RMAUISeparatorLabel labelMenus;
    private MIROZO.WinForms.RMAUISeparatorLabel labelMacro;
    private Rhino.UI.Controls.MacroComboBox comboBoxMacros;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private MIROZO.WinForms.RMAUISeparatorLabel labelFiles;
    private System.Windows.Forms.ComboBox comboBoxFiles;
    private System.Windows.Forms.Button buttonLog;

    /// <summary>
    /// Disposing the container also disposes imageList1, which InitializeComponent creates inside
    /// it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignRhinoMenuBitmaps));
      this.treeViewMenus = new System.Windows.Forms.TreeView();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.comboBoxMacros = new Rhino.UI.Controls.MacroComboBox();
      this.labelMacro = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelMenus = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.labelFiles = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.comboBoxFiles = new System.Windows.Forms.ComboBox();
      this.buttonLog = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // treeViewMenus
      // 
      resources.ApplyResources(this.treeViewMenus, "treeViewMenus");
      this.treeViewMenus.HideSelection = false;
      this.treeViewMenus.ImageList = this.imageList1;
      this.treeViewMenus.Name = "treeViewMenus";
      this.treeViewMenus.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMenus_AfterSelect);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList1, "imageList1");
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // comboBoxMacros
      // 
      resources.ApplyResources(this.comboBoxMacros, "comboBoxMacros");
      this.comboBoxMacros.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.comboBoxMacros.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMacros.FormattingEnabled = true;
      this.comboBoxMacros.Name = "comboBoxMacros";
      this.comboBoxMacros.SelectedIndexChanged += new System.EventHandler(this.comboBoxMacros_SelectedIndexChanged);
      // 
      // labelMacro
      // 
      resources.ApplyResources(this.labelMacro, "labelMacro");
      this.labelMacro.Name = "labelMacro";
      this.labelMacro.RMAUI_UseSpecialColor = false;
      // 
      // labelMenus
      // 
      resources.ApplyResources(this.labelMenus, "labelMenus");
      this.labelMenus.Name = "labelMenus";
      this.labelMenus.RMAUI_UseSpecialColor = false;
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // labelFiles
      // 
      resources.ApplyResources(this.labelFiles, "labelFiles");
      this.labelFiles.Name = "labelFiles";
      this.labelFiles.RMAUI_UseSpecialColor = false;
      // 
      // comboBoxFiles
      // 
      resources.ApplyResources(this.comboBoxFiles, "comboBoxFiles");
      this.comboBoxFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxFiles.FormattingEnabled = true;
      this.comboBoxFiles.Name = "comboBoxFiles";
      this.comboBoxFiles.SelectedIndexChanged += new System.EventHandler(this.comboBoxFiles_SelectedIndexChanged);
      // 
      // buttonLog
      // 
      resources.ApplyResources(this.buttonLog, "buttonLog");
      this.buttonLog.Name = "buttonLog";
      this.buttonLog.UseVisualStyleBackColor = true;
      this.buttonLog.Click += new System.EventHandler(this.buttonLog_Click);
      // 
      // AssignRhinoMenuBitmaps
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.buttonLog);
      this.Controls.Add(this.comboBoxFiles);
      this.Controls.Add(this.labelFiles);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.comboBoxMacros);
      this.Controls.Add(this.labelMacro);
      this.Controls.Add(this.treeViewMenus);
      this.Controls.Add(this.labelMenus);
      this.MinimizeBox = false;
      this.Name = "AssignRhinoMenuBitmaps";
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AssignRhinoMenuBitmaps_FormClosing);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
