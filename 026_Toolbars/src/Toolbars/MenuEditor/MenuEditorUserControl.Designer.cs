namespace Toolbars.MenuEditor
{
  partial class MenuEditorUserControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox textBoxMenu;
    private System.Windows.Forms.ContextMenuStrip contextMenuStripEdit;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInsert;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuEditorUserControl));
      this.textBoxMenu = new System.Windows.Forms.TextBox();
      this.contextMenuStripEdit = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemInsert = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripEdit.SuspendLayout();
      this.SuspendLayout();
      // 
      // textBoxMenu
      // 
      this.textBoxMenu.AcceptsReturn = true;
      this.textBoxMenu.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.textBoxMenu, "textBoxMenu");
      this.textBoxMenu.Name = "textBoxMenu";
      this.textBoxMenu.TabStop = false;
      this.textBoxMenu.VisibleChanged += new System.EventHandler(this.textBoxSubMenu_VisibleChanged);
      this.textBoxMenu.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSubMenu_KeyDown);
      this.textBoxMenu.Leave += new System.EventHandler(this.textBoxSubMenu_Leave);
      // 
      // contextMenuStripEdit
      // 
      this.contextMenuStripEdit.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemInsert,
            this.toolStripSeparator1,
            this.toolStripMenuItemDelete});
      this.contextMenuStripEdit.Name = "contextMenuStripEdit";
      resources.ApplyResources(this.contextMenuStripEdit, "contextMenuStripEdit");
      this.contextMenuStripEdit.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripEdit_Opening);
      // 
      // toolStripMenuItemInsert
      // 
      this.toolStripMenuItemInsert.Image = Toolbars.Properties.Resources.add_top_menu;
      this.toolStripMenuItemInsert.Name = "toolStripMenuItemInsert";
      resources.ApplyResources(this.toolStripMenuItemInsert, "toolStripMenuItemInsert");
      this.toolStripMenuItemInsert.Click += new System.EventHandler(this.toolStripMenuItemInsert_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // toolStripMenuItemDelete
      // 
      this.toolStripMenuItemDelete.Image = Toolbars.Properties.Resources.menu_delete;
      this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
      resources.ApplyResources(this.toolStripMenuItemDelete, "toolStripMenuItemDelete");
      this.toolStripMenuItemDelete.Click += new System.EventHandler(this.toolStripMenuItemDelete_Click);
      // 
      // MenuEditorUserControl
      // 
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxMenu);
      this.Name = "MenuEditorUserControl";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MenuEditorUserControl_KeyDown);
      this.contextMenuStripEdit.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
