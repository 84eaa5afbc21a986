namespace Toolbars.BitmapEditor
{
  partial class VirtualDesktopMaskForm
  {
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // VirtualDesktopMaskForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(2, 4, 6);
      this.ClientSize = new System.Drawing.Size(18, 18);
      this.Cursor = System.Windows.Forms.Cursors.Cross;
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "VirtualDesktopMaskForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "ScreenGrabTrackingForm";
      this.TransparencyKey = System.Drawing.Color.FromArgb(2, 4, 6);
      this.ResumeLayout(false);
    }
  }
}
