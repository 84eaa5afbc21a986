namespace Toolbars
{
  partial class UpdateNvidiaDriverForm
  {
    private System.ComponentModel.IContainer components = null;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateNvidiaDriverForm));
      this.panel1 = new System.Windows.Forms.Panel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.btnUpdateNow = new System.Windows.Forms.Button();
      this.btnUpdateLater = new System.Windows.Forms.Button();
      this.alwaysShowDialog = new System.Windows.Forms.CheckBox();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BackColor = System.Drawing.Color.White;
      this.panel1.Controls.Add(this.pictureBox1);
      this.panel1.Name = "panel1";
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Image = global::Toolbars.Properties.Resources.nvidia_quardo_logo;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // btnUpdateNow
      // 
      resources.ApplyResources(this.btnUpdateNow, "btnUpdateNow");
      this.btnUpdateNow.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnUpdateNow.Name = "btnUpdateNow";
      this.btnUpdateNow.UseVisualStyleBackColor = true;
      this.btnUpdateNow.Click += new System.EventHandler(this.btnUpdateNow_Click);
      // 
      // btnUpdateLater
      // 
      resources.ApplyResources(this.btnUpdateLater, "btnUpdateLater");
      this.btnUpdateLater.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnUpdateLater.FlatAppearance.BorderColor = System.Drawing.Color.DarkGray;
      this.btnUpdateLater.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
      this.btnUpdateLater.Name = "btnUpdateLater";
      this.btnUpdateLater.UseVisualStyleBackColor = true;
      this.btnUpdateLater.Click += new System.EventHandler(this.btnUpdateLater_Click);
      // 
      // alwaysShowDialog
      // 
      resources.ApplyResources(this.alwaysShowDialog, "alwaysShowDialog");
      this.alwaysShowDialog.Checked = true;
      this.alwaysShowDialog.CheckState = System.Windows.Forms.CheckState.Checked;
      this.alwaysShowDialog.Name = "alwaysShowDialog";
      this.alwaysShowDialog.UseVisualStyleBackColor = true;
      this.alwaysShowDialog.CheckedChanged += new System.EventHandler(this.alwaysShowDialog_CheckedChanged);
      // 
      // UpdateNvidiaDriverForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.alwaysShowDialog);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.btnUpdateNow);
      this.Controls.Add(this.btnUpdateLater);
      this.Controls.Add(this.panel1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UpdateNvidiaDriverForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateNvidiaDriverForm_FormClosing);
      this.Shown += new System.EventHandler(this.UpdateNvidiaDriverForm_Shown);
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnUpdateNow;
    private System.Windows.Forms.Button btnUpdateLater;
    private System.Windows.Forms.CheckBox alwaysShowDialog;
  }
}
