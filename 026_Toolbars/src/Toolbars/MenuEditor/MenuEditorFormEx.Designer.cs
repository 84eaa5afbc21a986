namespace Toolbars.MenuEditor
{
  partial class MenuEditorFormEx
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOK;
    private MenuEditorUserControl panelMenuEditor;
    private System.Windows.Forms.ToolTip toolTip1;

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MenuEditorFormEx));
      this.buttonHelp = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.panelMenuEditor = new MenuEditorUserControl();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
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
      // panelMenuEditor
      // 
      this.panelMenuEditor.AllowDrop = true;
      resources.ApplyResources(this.panelMenuEditor, "panelMenuEditor");
      this.panelMenuEditor.IsModified = false;
      this.panelMenuEditor.Name = "panelMenuEditor";
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // MenuEditorFormEx
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.panelMenuEditor);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonHelp);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MenuEditorFormEx";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }

    #endregion
  }
}
