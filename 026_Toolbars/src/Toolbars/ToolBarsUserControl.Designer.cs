namespace Toolbars
{
  partial class ToolBarsUserControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarsUserControl));
      this.textBoxFullPathToFile = new System.Windows.Forms.TextBox();
      this.listBoxFiles = new System.Windows.Forms.ListBox();
      this.contextMenuStripFile = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ToolStripMenuItemCFileNew = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemCFileOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemCFileClose = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemCFileCloseAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.ToolStripMenuItemCFileSave = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemCFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemCFileSaveAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemMacroEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemMenuEditor = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.ToolStripMenuItemCFileProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripGroup = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ToolStripMenuItemNewGroup = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemNewToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
      this.ToolStripMenuItemDeleteGroup = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripMenuItemGroupProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.toolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileNew = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileClose = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileCloseAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemFileSave = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemFileSaveAll = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemFileProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemImportToolBars = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemExportGroups = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolbarNew = new System.Windows.Forms.ToolStripMenuItem();
      this.toolbarToolStripMenuItemNewToolbar = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemToolbarDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemToolbarProperties = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemTools = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemEditCollection = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemMacroLibrary = new System.Windows.Forms.ToolStripMenuItem();
      this.labelCollection = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.listViewToolBars = new Toolbars.ToolBarsAndGroupsListView();
      this.labelToolBarGroups = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.contextMenuStripFile.SuspendLayout();
      this.contextMenuStripGroup.SuspendLayout();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxFullPathToFile
      // 
      resources.ApplyResources(this.textBoxFullPathToFile, "textBoxFullPathToFile");
      this.textBoxFullPathToFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.textBoxFullPathToFile.Name = "textBoxFullPathToFile";
      this.textBoxFullPathToFile.ReadOnly = true;
      // 
      // listBoxFiles
      // 
      resources.ApplyResources(this.listBoxFiles, "listBoxFiles");
      this.listBoxFiles.ContextMenuStrip = this.contextMenuStripFile;
      this.listBoxFiles.FormattingEnabled = true;
      this.listBoxFiles.Name = "listBoxFiles";
      this.listBoxFiles.SelectedIndexChanged += new System.EventHandler(this.listBoxFiles_SelectedIndexChanged);
      this.listBoxFiles.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChildControlMouseEvents);
      // 
      // contextMenuStripFile
      // 
      this.contextMenuStripFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemCFileNew,
            this.ToolStripMenuItemCFileOpen,
            this.ToolStripMenuItemCFileClose,
            this.ToolStripMenuItemCFileCloseAll,
            this.toolStripSeparator5,
            this.ToolStripMenuItemCFileSave,
            this.ToolStripMenuItemCFileSaveAs,
            this.ToolStripMenuItemCFileSaveAll,
            this.toolStripSeparator7,
            this.toolStripMenuItemMacroEditor,
            this.toolStripMenuItemMenuEditor,
            this.toolStripSeparator6,
            this.ToolStripMenuItemCFileProperties});
      this.contextMenuStripFile.Name = "contextMenuStripFile";
      resources.ApplyResources(this.contextMenuStripFile, "contextMenuStripFile");
      this.contextMenuStripFile.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripFile_Opening);
      // 
      // ToolStripMenuItemCFileNew
      // 
      this.ToolStripMenuItemCFileNew.Image = global::Toolbars.Properties.Resources.FileNew16x16;
      this.ToolStripMenuItemCFileNew.Name = "ToolStripMenuItemCFileNew";
      resources.ApplyResources(this.ToolStripMenuItemCFileNew, "ToolStripMenuItemCFileNew");
      this.ToolStripMenuItemCFileNew.Click += new System.EventHandler(this.ToolStripMenuItemCFileNew_Click);
      // 
      // ToolStripMenuItemCFileOpen
      // 
      this.ToolStripMenuItemCFileOpen.Image = global::Toolbars.Properties.Resources.FileOpen16x16;
      this.ToolStripMenuItemCFileOpen.Name = "ToolStripMenuItemCFileOpen";
      resources.ApplyResources(this.ToolStripMenuItemCFileOpen, "ToolStripMenuItemCFileOpen");
      this.ToolStripMenuItemCFileOpen.Click += new System.EventHandler(this.ToolStripMenuItemCFileOpen_Click);
      // 
      // ToolStripMenuItemCFileClose
      // 
      this.ToolStripMenuItemCFileClose.Image = global::Toolbars.Properties.Resources.FileClose16x16;
      this.ToolStripMenuItemCFileClose.Name = "ToolStripMenuItemCFileClose";
      resources.ApplyResources(this.ToolStripMenuItemCFileClose, "ToolStripMenuItemCFileClose");
      this.ToolStripMenuItemCFileClose.Click += new System.EventHandler(this.ToolStripMenuItemCFileClose_Click);
      // 
      // ToolStripMenuItemCFileCloseAll
      // 
      this.ToolStripMenuItemCFileCloseAll.Name = "ToolStripMenuItemCFileCloseAll";
      resources.ApplyResources(this.ToolStripMenuItemCFileCloseAll, "ToolStripMenuItemCFileCloseAll");
      this.ToolStripMenuItemCFileCloseAll.Click += new System.EventHandler(this.ToolStripMenuItemCFileCloseAll_Click);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // ToolStripMenuItemCFileSave
      // 
      this.ToolStripMenuItemCFileSave.Image = global::Toolbars.Properties.Resources.FileSave16x16;
      this.ToolStripMenuItemCFileSave.Name = "ToolStripMenuItemCFileSave";
      resources.ApplyResources(this.ToolStripMenuItemCFileSave, "ToolStripMenuItemCFileSave");
      this.ToolStripMenuItemCFileSave.Click += new System.EventHandler(this.ToolStripMenuItemCFileSave_Click);
      // 
      // ToolStripMenuItemCFileSaveAs
      // 
      this.ToolStripMenuItemCFileSaveAs.Image = global::Toolbars.Properties.Resources.FileSaveAs16x16;
      this.ToolStripMenuItemCFileSaveAs.Name = "ToolStripMenuItemCFileSaveAs";
      resources.ApplyResources(this.ToolStripMenuItemCFileSaveAs, "ToolStripMenuItemCFileSaveAs");
      this.ToolStripMenuItemCFileSaveAs.Click += new System.EventHandler(this.ToolStripMenuItemCFileSaveAs_Click);
      // 
      // ToolStripMenuItemCFileSaveAll
      // 
      this.ToolStripMenuItemCFileSaveAll.Image = global::Toolbars.Properties.Resources.FileSaveAll16x16;
      this.ToolStripMenuItemCFileSaveAll.Name = "ToolStripMenuItemCFileSaveAll";
      resources.ApplyResources(this.ToolStripMenuItemCFileSaveAll, "ToolStripMenuItemCFileSaveAll");
      this.ToolStripMenuItemCFileSaveAll.Click += new System.EventHandler(this.ToolStripMenuItemCFileSaveAll_Click);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
      // 
      // toolStripMenuItemMacroEditor
      // 
      this.toolStripMenuItemMacroEditor.Name = "toolStripMenuItemMacroEditor";
      resources.ApplyResources(this.toolStripMenuItemMacroEditor, "toolStripMenuItemMacroEditor");
      this.toolStripMenuItemMacroEditor.Click += new System.EventHandler(this.toolStripMenuItemMacroEditor_Click);
      // 
      // toolStripMenuItemMenuEditor
      // 
      this.toolStripMenuItemMenuEditor.Name = "toolStripMenuItemMenuEditor";
      resources.ApplyResources(this.toolStripMenuItemMenuEditor, "toolStripMenuItemMenuEditor");
      this.toolStripMenuItemMenuEditor.Click += new System.EventHandler(this.toolStripMenuItemMenuEditor_Click);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
      // 
      // ToolStripMenuItemCFileProperties
      // 
      this.ToolStripMenuItemCFileProperties.Image = global::Toolbars.Properties.Resources.FileProperties16x16;
      this.ToolStripMenuItemCFileProperties.Name = "ToolStripMenuItemCFileProperties";
      resources.ApplyResources(this.ToolStripMenuItemCFileProperties, "ToolStripMenuItemCFileProperties");
      this.ToolStripMenuItemCFileProperties.Click += new System.EventHandler(this.ToolStripMenuItemCFileProperties_Click);
      // 
      // contextMenuStripGroup
      // 
      this.contextMenuStripGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemNewGroup,
            this.toolStripMenuItemNewToolbar,
            this.toolStripSeparator8,
            this.ToolStripMenuItemDeleteGroup,
            this.ToolStripMenuItemGroupProperties});
      this.contextMenuStripGroup.Name = "contextMenuStripGroup";
      resources.ApplyResources(this.contextMenuStripGroup, "contextMenuStripGroup");
      this.contextMenuStripGroup.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripGroup_Opening);
      // 
      // ToolStripMenuItemNewGroup
      // 
      this.ToolStripMenuItemNewGroup.Image = global::Toolbars.Properties.Resources.@add;
      this.ToolStripMenuItemNewGroup.Name = "ToolStripMenuItemNewGroup";
      resources.ApplyResources(this.ToolStripMenuItemNewGroup, "ToolStripMenuItemNewGroup");
      this.ToolStripMenuItemNewGroup.Click += new System.EventHandler(this.ToolStripMenuItemNewGroup_Click);
      // 
      // toolStripMenuItemNewToolbar
      // 
      this.toolStripMenuItemNewToolbar.Name = "toolStripMenuItemNewToolbar";
      resources.ApplyResources(this.toolStripMenuItemNewToolbar, "toolStripMenuItemNewToolbar");
      this.toolStripMenuItemNewToolbar.Click += new System.EventHandler(this.toolbarToolStripMenuItemNewToolbar_Click);
      // 
      // toolStripSeparator8
      // 
      this.toolStripSeparator8.Name = "toolStripSeparator8";
      resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
      // 
      // ToolStripMenuItemDeleteGroup
      // 
      this.ToolStripMenuItemDeleteGroup.Image = global::Toolbars.Properties.Resources.delete;
      this.ToolStripMenuItemDeleteGroup.Name = "ToolStripMenuItemDeleteGroup";
      resources.ApplyResources(this.ToolStripMenuItemDeleteGroup, "ToolStripMenuItemDeleteGroup");
      this.ToolStripMenuItemDeleteGroup.Click += new System.EventHandler(this.ToolStripMenuItemDeleteGroup_Click);
      // 
      // ToolStripMenuItemGroupProperties
      // 
      this.ToolStripMenuItemGroupProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.ToolStripMenuItemGroupProperties.Name = "ToolStripMenuItemGroupProperties";
      resources.ApplyResources(this.ToolStripMenuItemGroupProperties, "ToolStripMenuItemGroupProperties");
      this.ToolStripMenuItemGroupProperties.Click += new System.EventHandler(this.ToolStripMenuItemGroupProperties_Click);
      // 
      // menuStrip1
      // 
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemFile,
            this.toolStripMenuItemToolbar,
            this.toolStripMenuItemTools});
      resources.ApplyResources(this.menuStrip1, "menuStrip1");
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.MouseEnter += new System.EventHandler(this.On_MouseEnter);
      // 
      // toolStripMenuItemFile
      // 
      this.toolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemFileNew,
            this.toolStripMenuItemFileOpen,
            this.toolStripMenuItemFileClose,
            this.toolStripMenuItemFileCloseAll,
            this.toolStripSeparator2,
            this.toolStripMenuItemFileSave,
            this.toolStripMenuItemFileSaveAs,
            this.toolStripMenuItemFileSaveAll,
            this.toolStripSeparator3,
            this.toolStripMenuItemFileProperties,
            this.toolStripSeparator1,
            this.toolStripMenuItemImportToolBars,
            this.toolStripMenuItemExportGroups});
      this.toolStripMenuItemFile.Name = "toolStripMenuItemFile";
      resources.ApplyResources(this.toolStripMenuItemFile, "toolStripMenuItemFile");
      this.toolStripMenuItemFile.DropDownClosed += new System.EventHandler(this.Menu_DropDownClosed);
      this.toolStripMenuItemFile.DropDownOpening += new System.EventHandler(this.toolStripMenuItemFile_DropDownOpening);
      this.toolStripMenuItemFile.MouseEnter += new System.EventHandler(this.Menu_MouseEnter);
      this.toolStripMenuItemFile.MouseHover += new System.EventHandler(this.Menu_MouseLeave);
      // 
      // toolStripMenuItemFileNew
      // 
      this.toolStripMenuItemFileNew.Image = global::Toolbars.Properties.Resources.FileNew16x16;
      this.toolStripMenuItemFileNew.Name = "toolStripMenuItemFileNew";
      resources.ApplyResources(this.toolStripMenuItemFileNew, "toolStripMenuItemFileNew");
      this.toolStripMenuItemFileNew.Click += new System.EventHandler(this.toolStripMenuItemFileNew_Click);
      // 
      // toolStripMenuItemFileOpen
      // 
      this.toolStripMenuItemFileOpen.Image = global::Toolbars.Properties.Resources.FileOpen16x16;
      this.toolStripMenuItemFileOpen.Name = "toolStripMenuItemFileOpen";
      resources.ApplyResources(this.toolStripMenuItemFileOpen, "toolStripMenuItemFileOpen");
      this.toolStripMenuItemFileOpen.Click += new System.EventHandler(this.toolStripMenuItemFileOpen_Click);
      // 
      // toolStripMenuItemFileClose
      // 
      this.toolStripMenuItemFileClose.Image = global::Toolbars.Properties.Resources.FileClose16x16;
      this.toolStripMenuItemFileClose.Name = "toolStripMenuItemFileClose";
      resources.ApplyResources(this.toolStripMenuItemFileClose, "toolStripMenuItemFileClose");
      this.toolStripMenuItemFileClose.Click += new System.EventHandler(this.toolStripMenuItemFileClose_Click);
      // 
      // toolStripMenuItemFileCloseAll
      // 
      this.toolStripMenuItemFileCloseAll.Name = "toolStripMenuItemFileCloseAll";
      resources.ApplyResources(this.toolStripMenuItemFileCloseAll, "toolStripMenuItemFileCloseAll");
      this.toolStripMenuItemFileCloseAll.Click += new System.EventHandler(this.toolStripMenuItemFileCloseAll_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // toolStripMenuItemFileSave
      // 
      this.toolStripMenuItemFileSave.Image = global::Toolbars.Properties.Resources.FileSave16x16;
      this.toolStripMenuItemFileSave.Name = "toolStripMenuItemFileSave";
      resources.ApplyResources(this.toolStripMenuItemFileSave, "toolStripMenuItemFileSave");
      this.toolStripMenuItemFileSave.Click += new System.EventHandler(this.toolStripMenuItemFileSave_Click);
      // 
      // toolStripMenuItemFileSaveAs
      // 
      this.toolStripMenuItemFileSaveAs.Image = global::Toolbars.Properties.Resources.FileSaveAs16x16;
      this.toolStripMenuItemFileSaveAs.Name = "toolStripMenuItemFileSaveAs";
      resources.ApplyResources(this.toolStripMenuItemFileSaveAs, "toolStripMenuItemFileSaveAs");
      this.toolStripMenuItemFileSaveAs.Click += new System.EventHandler(this.toolStripMenuItemFileSaveAs_Click);
      // 
      // toolStripMenuItemFileSaveAll
      // 
      this.toolStripMenuItemFileSaveAll.Image = global::Toolbars.Properties.Resources.FileSaveAll16x16;
      this.toolStripMenuItemFileSaveAll.Name = "toolStripMenuItemFileSaveAll";
      resources.ApplyResources(this.toolStripMenuItemFileSaveAll, "toolStripMenuItemFileSaveAll");
      this.toolStripMenuItemFileSaveAll.Click += new System.EventHandler(this.toolStripMenuItemFileSaveAll_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // toolStripMenuItemFileProperties
      // 
      this.toolStripMenuItemFileProperties.Image = global::Toolbars.Properties.Resources.FileProperties16x16;
      this.toolStripMenuItemFileProperties.Name = "toolStripMenuItemFileProperties";
      resources.ApplyResources(this.toolStripMenuItemFileProperties, "toolStripMenuItemFileProperties");
      this.toolStripMenuItemFileProperties.Click += new System.EventHandler(this.toolStripMenuItemFileProperties_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripMenuItemImportToolBars
      // 
      this.toolStripMenuItemImportToolBars.Image = global::Toolbars.Properties.Resources.ImportToolbars;
      this.toolStripMenuItemImportToolBars.Name = "toolStripMenuItemImportToolBars";
      resources.ApplyResources(this.toolStripMenuItemImportToolBars, "toolStripMenuItemImportToolBars");
      this.toolStripMenuItemImportToolBars.Click += new System.EventHandler(this.toolStripMenuItemImportToolBars_Click);
      // 
      // toolStripMenuItemExportGroups
      // 
      this.toolStripMenuItemExportGroups.Image = global::Toolbars.Properties.Resources.ExportToolbars;
      this.toolStripMenuItemExportGroups.Name = "toolStripMenuItemExportGroups";
      resources.ApplyResources(this.toolStripMenuItemExportGroups, "toolStripMenuItemExportGroups");
      this.toolStripMenuItemExportGroups.Click += new System.EventHandler(this.toolStripMenuItemExportGroups_Click);
      // 
      // toolStripMenuItemToolbar
      // 
      this.toolStripMenuItemToolbar.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemToolbarNew,
            this.toolbarToolStripMenuItemNewToolbar,
            this.toolStripSeparator9,
            this.toolStripMenuItemToolbarDelete,
            this.toolStripMenuItemToolbarProperties});
      this.toolStripMenuItemToolbar.Name = "toolStripMenuItemToolbar";
      resources.ApplyResources(this.toolStripMenuItemToolbar, "toolStripMenuItemToolbar");
      this.toolStripMenuItemToolbar.DropDownClosed += new System.EventHandler(this.Menu_DropDownClosed);
      this.toolStripMenuItemToolbar.DropDownOpening += new System.EventHandler(this.toolStripMenuItemToolbar_DropDownOpening);
      this.toolStripMenuItemToolbar.MouseEnter += new System.EventHandler(this.Menu_MouseEnter);
      this.toolStripMenuItemToolbar.MouseHover += new System.EventHandler(this.Menu_MouseLeave);
      // 
      // toolStripMenuItemToolbarNew
      // 
      this.toolStripMenuItemToolbarNew.Image = global::Toolbars.Properties.Resources.@add;
      this.toolStripMenuItemToolbarNew.Name = "toolStripMenuItemToolbarNew";
      resources.ApplyResources(this.toolStripMenuItemToolbarNew, "toolStripMenuItemToolbarNew");
      this.toolStripMenuItemToolbarNew.Click += new System.EventHandler(this.toolStripMenuItemToolbarNew_Click);
      // 
      // toolbarToolStripMenuItemNewToolbar
      // 
      this.toolbarToolStripMenuItemNewToolbar.Name = "toolbarToolStripMenuItemNewToolbar";
      resources.ApplyResources(this.toolbarToolStripMenuItemNewToolbar, "toolbarToolStripMenuItemNewToolbar");
      this.toolbarToolStripMenuItemNewToolbar.Click += new System.EventHandler(this.toolbarToolStripMenuItemNewToolbar_Click);
      // 
      // toolStripSeparator9
      // 
      this.toolStripSeparator9.Name = "toolStripSeparator9";
      resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
      // 
      // toolStripMenuItemToolbarDelete
      // 
      this.toolStripMenuItemToolbarDelete.Image = global::Toolbars.Properties.Resources.delete;
      this.toolStripMenuItemToolbarDelete.Name = "toolStripMenuItemToolbarDelete";
      resources.ApplyResources(this.toolStripMenuItemToolbarDelete, "toolStripMenuItemToolbarDelete");
      this.toolStripMenuItemToolbarDelete.Click += new System.EventHandler(this.toolStripMenuItemToolbarDelete_Click);
      // 
      // toolStripMenuItemToolbarProperties
      // 
      this.toolStripMenuItemToolbarProperties.Image = global::Toolbars.Properties.Resources.properties;
      this.toolStripMenuItemToolbarProperties.Name = "toolStripMenuItemToolbarProperties";
      resources.ApplyResources(this.toolStripMenuItemToolbarProperties, "toolStripMenuItemToolbarProperties");
      this.toolStripMenuItemToolbarProperties.Click += new System.EventHandler(this.toolStripMenuItemToolbarProperties_Click);
      // 
      // toolStripMenuItemTools
      // 
      this.toolStripMenuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemEditCollection,
            this.toolStripMenuItemMacroLibrary});
      this.toolStripMenuItemTools.Name = "toolStripMenuItemTools";
      resources.ApplyResources(this.toolStripMenuItemTools, "toolStripMenuItemTools");
      this.toolStripMenuItemTools.DropDownClosed += new System.EventHandler(this.Menu_DropDownClosed);
      this.toolStripMenuItemTools.DropDownOpening += new System.EventHandler(this.toolStripMenuItemTools_DropDownOpening);
      this.toolStripMenuItemTools.MouseEnter += new System.EventHandler(this.Menu_MouseEnter);
      this.toolStripMenuItemTools.MouseHover += new System.EventHandler(this.Menu_MouseLeave);
      // 
      // toolStripMenuItemEditCollection
      // 
      this.toolStripMenuItemEditCollection.Name = "toolStripMenuItemEditCollection";
      resources.ApplyResources(this.toolStripMenuItemEditCollection, "toolStripMenuItemEditCollection");
      this.toolStripMenuItemEditCollection.Click += new System.EventHandler(this.toolStripMenuItemEditCollection_Click);
      // 
      // toolStripMenuItemMacroLibrary
      // 
      this.toolStripMenuItemMacroLibrary.Name = "toolStripMenuItemMacroLibrary";
      resources.ApplyResources(this.toolStripMenuItemMacroLibrary, "toolStripMenuItemMacroLibrary");
      this.toolStripMenuItemMacroLibrary.Click += new System.EventHandler(this.toolStripMenuItemMacroLibrary_Click);
      // 
      // labelCollection
      // 
      resources.ApplyResources(this.labelCollection, "labelCollection");
      this.labelCollection.AutoSizeMinimumWidth = true;
      this.labelCollection.Name = "labelCollection";
      this.labelCollection.RMAUI_UseSpecialColor = false;
      // 
      // listViewToolBars
      // 
      resources.ApplyResources(this.listViewToolBars, "listViewToolBars");
      this.listViewToolBars.ContextMenuStrip = this.contextMenuStripGroup;
      this.listViewToolBars.FullRowSelect = true;
      this.listViewToolBars.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.listViewToolBars.HideSelection = false;
      this.listViewToolBars.MouseClickAction = Toolbars.ToolBarsAndGroupsListView.MouseClickActionType.ToggleVisibleState;
      this.listViewToolBars.MouseOverSelect = false;
      this.listViewToolBars.MultiSelect = false;
      this.listViewToolBars.Name = "listViewToolBars";
      this.listViewToolBars.OwnerDraw = true;
      this.listViewToolBars.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.listViewToolBars.UseCompatibleStateImageBehavior = false;
      this.listViewToolBars.View = System.Windows.Forms.View.Details;
      this.listViewToolBars.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewToolBars_ItemSelectionChanged);
      this.listViewToolBars.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewToolBars_KeyDown);
      this.listViewToolBars.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ChildControlMouseEvents);
      this.listViewToolBars.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChildControlMouseEvents);
      // 
      // labelToolBarGroups
      // 
      resources.ApplyResources(this.labelToolBarGroups, "labelToolBarGroups");
      this.labelToolBarGroups.AutoSizeMinimumWidth = true;
      this.labelToolBarGroups.Name = "labelToolBarGroups";
      this.labelToolBarGroups.RMAUI_UseSpecialColor = false;
      // 
      // ToolBarsUserControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.menuStrip1);
      this.Controls.Add(this.labelCollection);
      this.Controls.Add(this.listBoxFiles);
      this.Controls.Add(this.textBoxFullPathToFile);
      this.Controls.Add(this.labelToolBarGroups);
      this.Controls.Add(this.listViewToolBars);
      this.Name = "ToolBarsUserControl";
      this.SizeChanged += new System.EventHandler(this.ChildControlEvents);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChildControlMouseEvents);
      this.contextMenuStripFile.ResumeLayout(false);
      this.contextMenuStripGroup.ResumeLayout(false);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.ListBox listBoxFiles;
    private MIROZO.WinForms.RMAUISeparatorLabel labelCollection;
    private ToolBarsAndGroupsListView listViewToolBars;
    private MIROZO.WinForms.RMAUISeparatorLabel labelToolBarGroups;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFile;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileNew;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileOpen;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileClose;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileCloseAll;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileSave;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileSaveAs;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileSaveAll;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFileProperties;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemImportToolBars;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExportGroups;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolbar;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolbarNew;
    private System.Windows.Forms.ToolStripMenuItem toolbarToolStripMenuItemNewToolbar;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolbarDelete;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemToolbarProperties;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTools;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEditCollection;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMacroLibrary;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripGroup;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemNewGroup;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNewToolbar;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemDeleteGroup;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemGroupProperties;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripFile;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileNew;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileOpen;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileClose;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileCloseAll;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileSave;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileSaveAs;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileSaveAll;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMacroEditor;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMenuEditor;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemCFileProperties;
    private System.Windows.Forms.TextBox textBoxFullPathToFile;
  }
}
