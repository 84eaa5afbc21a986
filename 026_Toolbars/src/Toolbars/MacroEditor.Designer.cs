using System;
using System.Windows.Forms;

namespace Toolbars
{
  sealed partial class MacroEditor : Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label labelScript;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.TextBox textBoxScript;
    private System.Windows.Forms.TextBox textBoxButtonText;
    private System.Windows.Forms.Label labelButtonText;
    private System.Windows.Forms.TextBox textBoxMenuText;
    private System.Windows.Forms.TextBox textBoxHelpText;
    private System.Windows.Forms.Label labelHelpText;
    private System.Windows.Forms.TextBox textBoxTooltip;
    private System.Windows.Forms.Label labelTooltip;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxName;
    private Rhino.UI.Controls.MacroListBox listBoxMacros;
    private System.Windows.Forms.Button buttonNew;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Label labelBitmaps;
    private System.Windows.Forms.Button buttonBitmap;
    private System.Windows.Forms.Button buttonDuplicate;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label labelMenuText;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (null != components)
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Toolbars.MacroEditor));
      this.labelScript = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.textBoxScript = new System.Windows.Forms.TextBox();
      this.textBoxButtonText = new System.Windows.Forms.TextBox();
      this.labelButtonText = new System.Windows.Forms.Label();
      this.textBoxMenuText = new System.Windows.Forms.TextBox();
      this.textBoxHelpText = new System.Windows.Forms.TextBox();
      this.labelHelpText = new System.Windows.Forms.Label();
      this.textBoxTooltip = new System.Windows.Forms.TextBox();
      this.labelTooltip = new System.Windows.Forms.Label();
      this.labelName = new System.Windows.Forms.Label();
      this.textBoxName = new System.Windows.Forms.TextBox();
      this.buttonNew = new System.Windows.Forms.Button();
      this.buttonDelete = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.labelBitmaps = new System.Windows.Forms.Label();
      this.buttonBitmap = new System.Windows.Forms.Button();
      this.buttonDuplicate = new System.Windows.Forms.Button();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
      this.labelMenuText = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.listBoxMacros = new Rhino.UI.Controls.MacroListBox();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.tableLayoutPanel5.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelScript
      // 
      resources.ApplyResources(this.labelScript, "labelScript");
      this.labelScript.Name = "labelScript";
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // textBoxScript
      // 
      resources.ApplyResources(this.textBoxScript, "textBoxScript");
      this.textBoxScript.Name = "textBoxScript";
      // 
      // textBoxButtonText
      // 
      resources.ApplyResources(this.textBoxButtonText, "textBoxButtonText");
      this.textBoxButtonText.Name = "textBoxButtonText";
      // 
      // labelButtonText
      // 
      resources.ApplyResources(this.labelButtonText, "labelButtonText");
      this.labelButtonText.Name = "labelButtonText";
      // 
      // textBoxMenuText
      // 
      resources.ApplyResources(this.textBoxMenuText, "textBoxMenuText");
      this.textBoxMenuText.Name = "textBoxMenuText";
      // 
      // textBoxHelpText
      // 
      resources.ApplyResources(this.textBoxHelpText, "textBoxHelpText");
      this.textBoxHelpText.Name = "textBoxHelpText";
      // 
      // labelHelpText
      // 
      resources.ApplyResources(this.labelHelpText, "labelHelpText");
      this.labelHelpText.Name = "labelHelpText";
      // 
      // textBoxTooltip
      // 
      resources.ApplyResources(this.textBoxTooltip, "textBoxTooltip");
      this.textBoxTooltip.Name = "textBoxTooltip";
      // 
      // labelTooltip
      // 
      resources.ApplyResources(this.labelTooltip, "labelTooltip");
      this.labelTooltip.Name = "labelTooltip";
      // 
      // labelName
      // 
      resources.ApplyResources(this.labelName, "labelName");
      this.labelName.Name = "labelName";
      // 
      // textBoxName
      // 
      resources.ApplyResources(this.textBoxName, "textBoxName");
      this.textBoxName.Name = "textBoxName";
      // 
      // buttonNew
      // 
      resources.ApplyResources(this.buttonNew, "buttonNew");
      this.buttonNew.Name = "buttonNew";
      this.buttonNew.UseVisualStyleBackColor = true;
      this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
      // 
      // buttonDelete
      // 
      resources.ApplyResources(this.buttonDelete, "buttonDelete");
      this.buttonDelete.Name = "buttonDelete";
      this.buttonDelete.UseVisualStyleBackColor = true;
      this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.UseVisualStyleBackColor = true;
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      this.toolTip1.ShowAlways = true;
      // 
      // labelBitmaps
      // 
      resources.ApplyResources(this.labelBitmaps, "labelBitmaps");
      this.labelBitmaps.Name = "labelBitmaps";
      // 
      // buttonBitmap
      // 
      resources.ApplyResources(this.buttonBitmap, "buttonBitmap");
      this.buttonBitmap.Name = "buttonBitmap";
      this.buttonBitmap.UseVisualStyleBackColor = true;
      this.buttonBitmap.Click += new System.EventHandler(this.pictureBox_Click);
      // 
      // buttonDuplicate
      // 
      resources.ApplyResources(this.buttonDuplicate, "buttonDuplicate");
      this.buttonDuplicate.Name = "buttonDuplicate";
      this.buttonDuplicate.UseVisualStyleBackColor = true;
      this.buttonDuplicate.Click += new System.EventHandler(this.buttonDuplicate_Click);
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.buttonNew, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.buttonDuplicate, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this.buttonDelete, 0, 2);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.textBoxName, 1, 0);
      this.tableLayoutPanel3.Controls.Add(this.textBoxTooltip, 1, 6);
      this.tableLayoutPanel3.Controls.Add(this.labelScript, 0, 2);
      this.tableLayoutPanel3.Controls.Add(this.textBoxHelpText, 1, 5);
      this.tableLayoutPanel3.Controls.Add(this.labelButtonText, 0, 3);
      this.tableLayoutPanel3.Controls.Add(this.textBoxMenuText, 1, 4);
      this.tableLayoutPanel3.Controls.Add(this.textBoxButtonText, 1, 3);
      this.tableLayoutPanel3.Controls.Add(this.labelHelpText, 0, 5);
      this.tableLayoutPanel3.Controls.Add(this.textBoxScript, 1, 2);
      this.tableLayoutPanel3.Controls.Add(this.labelTooltip, 0, 6);
      this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 7);
      this.tableLayoutPanel3.Controls.Add(this.labelBitmaps, 0, 1);
      this.tableLayoutPanel3.Controls.Add(this.labelName, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this.labelMenuText, 0, 4);
      this.tableLayoutPanel3.Controls.Add(this.buttonBitmap, 1, 1);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // tableLayoutPanel5
      // 
      resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
      this.tableLayoutPanel5.Controls.Add(this.buttonOK, 0, 0);
      this.tableLayoutPanel5.Controls.Add(this.buttonCancel, 1, 0);
      this.tableLayoutPanel5.Controls.Add(this.buttonHelp, 2, 0);
      this.tableLayoutPanel5.Name = "tableLayoutPanel5";
      // 
      // labelMenuText
      // 
      resources.ApplyResources(this.labelMenuText, "labelMenuText");
      this.labelMenuText.Name = "labelMenuText";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.listBoxMacros, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // listBoxMacros
      // 
      resources.ApplyResources(this.listBoxMacros, "listBoxMacros");
      this.listBoxMacros.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.listBoxMacros.FormattingEnabled = true;
      this.listBoxMacros.Name = "listBoxMacros";
      this.listBoxMacros.SelectedIndexChanged += new System.EventHandler(this.listBoxMacros_SelectedIndexChanged);
      // 
      // MacroEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tableLayoutPanel3);
      this.Controls.Add(this.tableLayoutPanel1);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MacroEditor";
      this.ShowInTaskbar = false;
      this.Activated += new System.EventHandler(this.MacroEditor_Activated);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MacroEditor_FormClosed);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.tableLayoutPanel5.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
