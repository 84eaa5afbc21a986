#pragma warning disable 1591

namespace Toolbars
{
  partial class ExportBlockOverwriteWarningItem
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label labelCopyAndReplace;
    private System.Windows.Forms.Label labelCopyAndReplaceMsg;
    private System.Windows.Forms.Label labelDestination;
    private System.Windows.Forms.PictureBox pictureBoxPreview;
    private System.Windows.Forms.Label labelSource;
    private System.Windows.Forms.Label labelDontCopy;
    private System.Windows.Forms.Label labelCopyKeepBoth;
    private System.Windows.Forms.Label labelDontCopyMsg;
    private System.Windows.Forms.Label labelCopyKeepBothMsg;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportBlockOverwriteWarningItem));
      this.labelCopyAndReplace = new System.Windows.Forms.Label();
      this.labelCopyAndReplaceMsg = new System.Windows.Forms.Label();
      this.labelDestination = new System.Windows.Forms.Label();
      this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
      this.labelSource = new System.Windows.Forms.Label();
      this.labelDontCopy = new System.Windows.Forms.Label();
      this.labelCopyKeepBoth = new System.Windows.Forms.Label();
      this.labelDontCopyMsg = new System.Windows.Forms.Label();
      this.labelCopyKeepBothMsg = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
      this.SuspendLayout();
      // 
      // labelCopyAndReplace
      // 
      resources.ApplyResources(this.labelCopyAndReplace, "labelCopyAndReplace");
      this.labelCopyAndReplace.ForeColor = System.Drawing.Color.Blue;
      this.labelCopyAndReplace.Name = "labelCopyAndReplace";
      // 
      // labelCopyAndReplaceMsg
      // 
      resources.ApplyResources(this.labelCopyAndReplaceMsg, "labelCopyAndReplaceMsg");
      this.labelCopyAndReplaceMsg.ForeColor = System.Drawing.Color.Blue;
      this.labelCopyAndReplaceMsg.Name = "labelCopyAndReplaceMsg";
      // 
      // labelDestination
      // 
      resources.ApplyResources(this.labelDestination, "labelDestination");
      this.labelDestination.AutoEllipsis = true;
      this.labelDestination.Name = "labelDestination";
      // 
      // pictureBoxPreview
      // 
      resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
      this.pictureBoxPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxPreview.Name = "pictureBoxPreview";
      this.pictureBoxPreview.TabStop = false;
      // 
      // labelSource
      // 
      resources.ApplyResources(this.labelSource, "labelSource");
      this.labelSource.AutoEllipsis = true;
      this.labelSource.ForeColor = System.Drawing.Color.Blue;
      this.labelSource.Name = "labelSource";
      // 
      // labelDontCopy
      // 
      resources.ApplyResources(this.labelDontCopy, "labelDontCopy");
      this.labelDontCopy.ForeColor = System.Drawing.Color.Blue;
      this.labelDontCopy.Name = "labelDontCopy";
      // 
      // labelCopyKeepBoth
      // 
      resources.ApplyResources(this.labelCopyKeepBoth, "labelCopyKeepBoth");
      this.labelCopyKeepBoth.ForeColor = System.Drawing.Color.Blue;
      this.labelCopyKeepBoth.Name = "labelCopyKeepBoth";
      // 
      // labelDontCopyMsg
      // 
      resources.ApplyResources(this.labelDontCopyMsg, "labelDontCopyMsg");
      this.labelDontCopyMsg.ForeColor = System.Drawing.Color.Blue;
      this.labelDontCopyMsg.Name = "labelDontCopyMsg";
      // 
      // labelCopyKeepBothMsg
      // 
      resources.ApplyResources(this.labelCopyKeepBothMsg, "labelCopyKeepBothMsg");
      this.labelCopyKeepBothMsg.AutoEllipsis = true;
      this.labelCopyKeepBothMsg.ForeColor = System.Drawing.Color.Blue;
      this.labelCopyKeepBothMsg.Name = "labelCopyKeepBothMsg";
      // 
      // ExportBlockOverwriteWarningItem
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this.labelCopyKeepBothMsg);
      this.Controls.Add(this.labelDontCopyMsg);
      this.Controls.Add(this.labelCopyKeepBoth);
      this.Controls.Add(this.labelDontCopy);
      this.Controls.Add(this.labelSource);
      this.Controls.Add(this.pictureBoxPreview);
      this.Controls.Add(this.labelDestination);
      this.Controls.Add(this.labelCopyAndReplaceMsg);
      this.Controls.Add(this.labelCopyAndReplace);
      this.Name = "ExportBlockOverwriteWarningItem";
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}

#pragma warning restore 1591
