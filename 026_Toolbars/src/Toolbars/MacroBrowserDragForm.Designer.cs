namespace Toolbars
{
  partial class MacroBrowserDragForm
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
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Toolbars.MacroBrowserDragForm));
      this.pictureBox = new System.Windows.Forms.PictureBox();
      this.labelMacro = new System.Windows.Forms.Label();
      this.labelDropMessage = new System.Windows.Forms.Label();
      this.labelLeftMessage = new System.Windows.Forms.Label();
      this.labelRightMessage = new System.Windows.Forms.Label();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // pictureBox
      // 
      this.pictureBox.BackColor = System.Drawing.Color.DarkGray;
      resources.ApplyResources(this.pictureBox, "pictureBox");
      this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.TabStop = false;
      // 
      // labelMacro
      // 
      resources.ApplyResources(this.labelMacro, "labelMacro");
      this.labelMacro.AutoEllipsis = true;
      this.labelMacro.Name = "labelMacro";
      // 
      // labelDropMessage
      // 
      resources.ApplyResources(this.labelDropMessage, "labelDropMessage");
      this.labelDropMessage.Name = "labelDropMessage";
      // 
      // labelLeftMessage
      // 
      resources.ApplyResources(this.labelLeftMessage, "labelLeftMessage");
      this.labelLeftMessage.Name = "labelLeftMessage";
      // 
      // labelRightMessage
      // 
      resources.ApplyResources(this.labelRightMessage, "labelRightMessage");
      this.labelRightMessage.Name = "labelRightMessage";
      // 
      // MacroBrowserDragForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ControlBox = false;
      this.Controls.Add(this.labelRightMessage);
      this.Controls.Add(this.labelLeftMessage);
      this.Controls.Add(this.labelDropMessage);
      this.Controls.Add(this.labelMacro);
      this.Controls.Add(this.pictureBox);
      this.DoubleBuffered = true;
      this.ForeColor = System.Drawing.SystemColors.ControlText;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MacroBrowserDragForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.Label labelMacro;
    private System.Windows.Forms.Label labelDropMessage;
    private System.Windows.Forms.Label labelLeftMessage;
    private System.Windows.Forms.Label labelRightMessage;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
