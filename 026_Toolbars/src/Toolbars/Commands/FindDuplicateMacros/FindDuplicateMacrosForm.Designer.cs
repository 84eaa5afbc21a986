using System.Windows.Forms;

namespace Toolbars.Commands.FindDuplicateMacros
{
  partial class FindDuplicateMacrosForm
  {
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindDuplicateMacrosForm));
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.panelDuplicateMacros = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.buttonClose = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.label1);
      this.splitContainer1.Panel1.Controls.Add(this.listBox1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.label2);
      this.splitContainer1.Panel2.Controls.Add(this.panelDuplicateMacros);
      // 
      // listBox1
      // 
      resources.ApplyResources(this.listBox1, "listBox1");
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Name = "listBox1";
      this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
      // 
      // panelDuplicateMacros
      // 
      resources.ApplyResources(this.panelDuplicateMacros, "panelDuplicateMacros");
      this.panelDuplicateMacros.BackColor = System.Drawing.SystemColors.Window;
      this.panelDuplicateMacros.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.panelDuplicateMacros.Name = "panelDuplicateMacros";
      this.panelDuplicateMacros.SizeChanged += new System.EventHandler(this.panelDuplicateMacros_Resize);
      this.panelDuplicateMacros.Resize += new System.EventHandler(this.panelDuplicateMacros_Resize);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // buttonClose
      // 
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.UseVisualStyleBackColor = true;
      // 
      // FindDuplicateMacrosForm
      // 
      this.AcceptButton = this.buttonClose;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonClose;
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.splitContainer1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FindDuplicateMacrosForm";
      this.ShowInTaskbar = false;
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion Windows Form Designer generated code

    private ToolTip toolTip;
    private SplitContainer splitContainer1;
    private ListBox listBox1;
    private Panel panelDuplicateMacros;
    private Label label1;
    private Label label2;
    private Button buttonClose;
  }
}
