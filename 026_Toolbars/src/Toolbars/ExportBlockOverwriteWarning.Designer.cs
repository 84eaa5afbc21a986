#pragma warning disable 1591

namespace Toolbars
{
  partial class ExportBlockOverwriteWarning
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button buttonSkip;
    private System.Windows.Forms.CheckBox checkBoxDoForAll;
    private ExportBlockOverwriteWarningItem panelCopyKeepBoth;
    private ExportBlockOverwriteWarningItem panelDontCopy;
    private ExportBlockOverwriteWarningItem panelCopyAndReplace;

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
  
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportBlockOverwriteWarning));
      this.panel1 = new System.Windows.Forms.Panel();
      this.panelCopyKeepBoth = new Toolbars.ExportBlockOverwriteWarningItem();
      this.panelDontCopy = new Toolbars.ExportBlockOverwriteWarningItem();
      this.panelCopyAndReplace = new Toolbars.ExportBlockOverwriteWarningItem();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonSkip = new System.Windows.Forms.Button();
      this.checkBoxDoForAll = new System.Windows.Forms.CheckBox();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BackColor = System.Drawing.SystemColors.Window;
      this.panel1.Controls.Add(this.panelCopyKeepBoth);
      this.panel1.Controls.Add(this.panelDontCopy);
      this.panel1.Controls.Add(this.panelCopyAndReplace);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Name = "panel1";
      // 
      // panelCopyKeepBoth
      // 
      this.panelCopyKeepBoth.BackColor = System.Drawing.SystemColors.Window;
      this.panelCopyKeepBoth.Destination = null;
      this.panelCopyKeepBoth.ItemType = Toolbars.ExportBlockOverwriteWarningItem.ItemTypeID.copy_keep_both;
      resources.ApplyResources(this.panelCopyKeepBoth, "panelCopyKeepBoth");
      this.panelCopyKeepBoth.Name = "panelCopyKeepBoth";
      this.panelCopyKeepBoth.Preview = null;
      this.panelCopyKeepBoth.Source = null;
      this.panelCopyKeepBoth.Click += new System.EventHandler(this.panelCopyKeepBoth_Click);
      // 
      // panelDontCopy
      // 
      this.panelDontCopy.BackColor = System.Drawing.SystemColors.Window;
      this.panelDontCopy.Destination = "destination place holder, don\'t localize";
      this.panelDontCopy.ItemType = Toolbars.ExportBlockOverwriteWarningItem.ItemTypeID.dont_copy;
      resources.ApplyResources(this.panelDontCopy, "panelDontCopy");
      this.panelDontCopy.Name = "panelDontCopy";
      this.panelDontCopy.Preview = null;
      this.panelDontCopy.Source = "source place holder, don\'t localize";
      this.panelDontCopy.Click += new System.EventHandler(this.panelDontCopy_Click);
      // 
      // panelCopyAndReplace
      // 
      this.panelCopyAndReplace.BackColor = System.Drawing.SystemColors.Window;
      this.panelCopyAndReplace.Destination = "destination place holder, don\'t localize";
      this.panelCopyAndReplace.ItemType = Toolbars.ExportBlockOverwriteWarningItem.ItemTypeID.copy_and_replace;
      resources.ApplyResources(this.panelCopyAndReplace, "panelCopyAndReplace");
      this.panelCopyAndReplace.Name = "panelCopyAndReplace";
      this.panelCopyAndReplace.Preview = null;
      this.panelCopyAndReplace.Source = "source place holder, don\'t localize"; 
      this.panelCopyAndReplace.Click += new System.EventHandler(this.panelCopyAndReplace_Click);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.ForeColor = System.Drawing.Color.Blue;
      this.label1.Name = "label1";
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.button1_Click);
      // 
      // buttonSkip
      // 
      resources.ApplyResources(this.buttonSkip, "buttonSkip");
      this.buttonSkip.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonSkip.Name = "buttonSkip";
      this.buttonSkip.UseVisualStyleBackColor = true;
      this.buttonSkip.Click += new System.EventHandler(this.buttonSkip_Click);
      // 
      // checkBoxDoForAll
      // 
      resources.ApplyResources(this.checkBoxDoForAll, "checkBoxDoForAll");
      this.checkBoxDoForAll.Name = "checkBoxDoForAll";
      this.checkBoxDoForAll.UseVisualStyleBackColor = true;
      // 
      // ExportBlockOverwriteWarning
      // 
      this.AcceptButton = this.buttonCancel;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.checkBoxDoForAll);
      this.Controls.Add(this.buttonSkip);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.panel1);
      this.ForeColor = System.Drawing.SystemColors.ControlText;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ExportBlockOverwriteWarning";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}

#pragma warning restore 1591
