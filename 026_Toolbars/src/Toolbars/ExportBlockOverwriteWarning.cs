/*
 * Shows a modal form that offers three clickable item panels (copy and replace, don't copy, copy
 * keeping both) and a Skip button for a conflict between a source and a destination. Every choice
 * goes through OnButtonClick, which records an OverwriteModeFlag and the do-for-all checkbox
 * state, then closes with OK. The form's Source and Destination setters pass the same strings to
 * all three items; Destination also loads a 3dm preview into the replace item, and
 * SetInstanceDefinition renders a preview into the don't-copy item. Each item paints its own text
 * and preview, using its hidden child controls only for their text and bounds.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;

namespace Toolbars
{
  internal partial class ExportBlockOverwriteWarning : Form
  {
    public ExportBlockOverwriteWarning()
    {
      InitializeComponent();
    }

    private void button1_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Looks up the document by runtime serial number and then the definition by id; if either is
    /// not found, the preview stays as it was.
    /// </summary>
    public void SetInstanceDefinition(uint documentId, Guid instanceDefinitionId)
    {
      var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(documentId);
      if( null!=doc )
      {
        var idef = doc.InstanceDefinitions.Find(instanceDefinitionId, true);
        if( null!=idef )
        {
          // Disposing this bitmap at the end of the using block is fine, because the Preview
          // setter draws it into a new scaled bitmap that it owns.
          using (var bitmap = idef.CreatePreviewBitmap(DefinedViewportProjection.Perspective, new Size(78, 55)))
          {
            panelDontCopy.Preview = bitmap;
          }
        }
      }
    }

    /// <summary>
    /// Reads the checkbox directly, unlike DoForAllConfilicts, which returns the value captured
    /// when a choice was clicked.
    /// </summary>
    public bool DoThisForAllConflicts
    {
      get { return checkBoxDoForAll.Checked; }
      set { checkBoxDoForAll.Checked = value; }
    }
    /// <summary>
    /// The value is stored here and pushed to every item, where it becomes labelSource text drawn
    /// with path trimming.
    /// </summary>
    public string Source
    {
      get { return m_sSource; }
      set
      {
        m_sSource = value;
        panelCopyAndReplace.Source = value;
        panelCopyKeepBoth.Source   = value;
        panelDontCopy.Source       = value;
      }
    }

    public string Destination
    {
      get { return m_sDestination; }
      set
      {
        m_sDestination = value;
        panelCopyAndReplace.Destination = value;
        panelCopyKeepBoth.Destination   = value;
        panelDontCopy.Destination       = value;

        // Preview bitmap
        panelCopyAndReplace.Preview = null;
        // The replace preview is cleared first, so a missing, blank or unreadable destination
        // leaves no image from an earlier destination. Read errors are reported to the host and
        // swallowed.
        try
        {
          if (!String.IsNullOrWhiteSpace(value) && System.IO.File.Exists(value))
          {
            panelCopyAndReplace.Preview = File3dm.ReadPreviewImage(value);
          }
        }
        catch (Exception ex)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
      }
    }

    /// <summary>
    /// Every choice, Skip included, ends with DialogResult OK, so callers tell the outcomes apart
    /// through OverwriteMode, not through the dialog result.
    /// </summary>
    private void OnButtonClick(OverwriteModeFlag flag)
    {
      m_OverwriteMode = flag;
      m_bDoForAll = checkBoxDoForAll.Checked;
      DialogResult = DialogResult.OK;
      this.Close();
    }

    private void panelCopyAndReplace_Click(object sender, EventArgs e)
    {
      OnButtonClick(OverwriteModeFlag.CopyAndReplace);
    }

    private void panelDontCopy_Click(object sender, EventArgs e)
    {
      OnButtonClick(OverwriteModeFlag.DontCopy);
    }

    private void panelCopyKeepBoth_Click(object sender, EventArgs e)
    {
      OnButtonClick(OverwriteModeFlag.CopyButKeepBoth);
    }

    private void buttonSkip_Click(object sender, EventArgs e)
    {
      OnButtonClick(OverwriteModeFlag.Skip);
    }

    /// <summary>
    /// These values start at 1, unlike the item's ItemTypeID, so the two enums cannot be cast into
    /// each other.
    /// </summary>
    internal enum OverwriteModeFlag
    {
      CopyAndReplace = 1,
      DontCopy = 2,
      CopyButKeepBoth = 3,
      Skip = 4,
    };

    public OverwriteModeFlag OverwriteMode
    {
      get { return m_OverwriteMode; }
      set { m_OverwriteMode = value; }
    }

    public bool DoForAllConfilicts
    {
      get { return m_bDoForAll; }
    }

    /// <summary>
    /// Stays CopyAndReplace unless a choice handler or the OverwriteMode setter changes it.
    /// </summary>
    protected OverwriteModeFlag m_OverwriteMode = OverwriteModeFlag.CopyAndReplace;
    protected string m_sSource;
    protected string m_sDestination;
    protected bool m_bDoForAll;

  }

  #region ExportBlockOverwriteWarningItem

  internal sealed partial class ExportBlockOverwriteWarningItem : UserControl
  {
    public ExportBlockOverwriteWarningItem()
    {
      // Owner painting with double buffering and ResizeRedraw lets OnPaint redraw the whole item
      // without flicker whenever it is resized.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
      InitializeComponent();

      // Make sure all labels are located at the same place
      labelDontCopy.Location = labelCopyKeepBoth.Location = labelCopyAndReplace.Location;
      labelDontCopyMsg.Location = labelCopyAndReplaceMsg.Location = labelCopyKeepBothMsg.Location;

      // Applies visibility for the default ItemType, copy_and_replace with value 0, until the
      // ItemType setter is called.
      IntitItemType();
     }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      // Parent must already be set when the handle is created, since its colour is read here.
      BackColor = Parent.BackColor;

      if( !DesignMode )
      {
        // Make all child controls invisible
        foreach (Control child in Controls)
        {
          // Children are hidden at run time so they only act as layout templates: OnPaint draws
          // their Text inside their Bounds instead.
          if( child.Visible )
            child.Visible = false;
        }
      }
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      // Changing BackColor invalidates the control, and the repaint draws the hot button state
      // through MouseOverThisItem.
      BackColor = SystemColors.Highlight;
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      BackColor = Parent.BackColor;
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      if (DesignMode)
      {
        base.OnPaintBackground(e);
        var r = ClientRectangle;
        // DrawRectangle covers Width+1 by Height+1 pixels, so the rectangle is shrunk by one to
        // keep the outline inside the client area.
        r.Width -= 1;
        r.Height -= 1;
        e.Graphics.DrawRectangle(SystemPens.ControlText, r);
      }
      else
      {
        bool mouseOverThisItem = MouseOverThisItem;

        // The background is cleared to the parent's colour instead of BackColor, and a hot push
        // button is drawn only while the cursor is inside.
        e.Graphics.Clear(Parent.BackColor);
        if (mouseOverThisItem)
          System.Windows.Forms.ButtonRenderer.DrawButton(e.Graphics, ClientRectangle, false, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
      }
    }

    /// <summary>
    /// A null label is ignored, which is how item types without source or destination labels skip
    /// those lines. Text is drawn on one line, vertically centred in the label's bounds, in the
    /// Rhino normal font rather than the label's own font. Paths are trimmed with a path ellipsis,
    /// other text with a character ellipsis.
    /// </summary>
    private void DrawLabel(Graphics g, Label l, bool bIsPath)
    {
      if(null!=l)
      {
        using (System.Drawing.Brush foreBrush = new SolidBrush(l.ForeColor))
        {
          using (StringFormat sf = new StringFormat())
          {
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = sf.FormatFlags | StringFormatFlags.NoWrap;
            sf.Trimming = bIsPath ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
            g.DrawString(l.Text, Rhino.UI.Fonts.NormalFont, foreBrush, l.Bounds, sf);
          }
        }
      }
    }

    private void DrawPreviewBitmap(Graphics g, PictureBox box, Bitmap bitmap)
    {
      if(null!=box)
      {
        if(null!=bitmap)
        {
          var boxBounds = new RectangleF(box.Location, box.Size);
          var previewBounds = new RectangleF(boxBounds.Location, bitmap.Size);
          var sourceBounds = new RectangleF(0.0f, 0.0f, bitmap.Width, bitmap.Height);

          // Centres the bitmap in the box: for a box of 80x60 at (10,5) and a bitmap of 78x55, the
          // offset is (1, 2.5), so the image is drawn at (11, 7.5).
          previewBounds.Offset((boxBounds.Width - previewBounds.Width) / 2.0f, (boxBounds.Height - previewBounds.Height) / 2.0f);

          g.DrawImage(bitmap, previewBounds, sourceBounds, GraphicsUnit.Pixel);
          g.DrawRectangle(SystemPens.ControlDarkDark, previewBounds.Left, previewBounds.Top, previewBounds.Width, previewBounds.Height);
        }
        else
        {
          // With no bitmap, only the outline of the box is drawn, as an empty frame.
          g.DrawRectangle(SystemPens.ControlDarkDark, box.Bounds);
        }
      }
    }


    protected override void OnPaint(PaintEventArgs e)
    {
      if (DesignMode)
      {
        // Paint default design-mode preview
        base.OnPaint(e);
      }
      else
      {
        // Paint item

        // Paint title and subtitle
        DrawLabel(e.Graphics, TitleLabel, false);
        // The getters below pick the labels for the current ItemType.
        DrawLabel(e.Graphics, SubTitleLabel, false);
        DrawLabel(e.Graphics, SourceLabel, true);
        DrawLabel(e.Graphics, DestinationLabel, true);

        DrawPreviewBitmap(e.Graphics, PreviewPictureControl, Preview);
      }
    }

    private bool MouseOverThisItem
    {
      get
      {
        // Cursor.Position is in screen coordinates, so it is converted to client coordinates
        // before the hit test.
        return ClientRectangle.Contains(PointToClient(Cursor.Position));
      }
    }

    private Label TitleLabel
    {
      get
      {
        switch (ItemType)
        {
          case ItemTypeID.copy_and_replace: return labelCopyAndReplace;
          case ItemTypeID.copy_keep_both: return labelCopyKeepBoth;
          case ItemTypeID.dont_copy: return labelDontCopy;
          default: return null;
        }
      }
    }

    private Label SubTitleLabel
    {
      get
      {
        switch (ItemType)
        {
          case ItemTypeID.copy_and_replace: return labelCopyAndReplaceMsg;
          case ItemTypeID.copy_keep_both: return labelCopyKeepBothMsg;
          case ItemTypeID.dont_copy: return labelDontCopyMsg;
          default: return null;
        }
      }
    }

    private Label SourceLabel
    {
      get
      {
        switch (ItemType)
        {
          // Only copy_and_replace and dont_copy show source, destination and preview;
          // copy_keep_both draws just its title and subtitle.
          case ItemTypeID.copy_and_replace:
          case ItemTypeID.dont_copy:
            return labelSource;
          default: return null;
        }
      }
    }

    private Label DestinationLabel
    {
      get
      {
        switch (ItemType)
        {
          case ItemTypeID.copy_and_replace:
          case ItemTypeID.dont_copy:
            return labelDestination;
          default: return null;
        }
      }
    }

    private PictureBox PreviewPictureControl
    {
      get
      {
        switch (ItemType)
        {
          case ItemTypeID.copy_and_replace:
          case ItemTypeID.dont_copy:
            return pictureBoxPreview;
          default: return null;
        }
      }
    }


    /// <summary>
    /// Shows only the title and message labels of the current type, plus the picture box for
    /// replace and don't-copy. Any other value leaves visibility unchanged.
    /// </summary>
    private void IntitItemType()
    {
      switch (ItemType)
      {
        case ItemTypeID.copy_and_replace:
          labelCopyAndReplace.Visible = labelCopyAndReplaceMsg.Visible = pictureBoxPreview.Visible = true;
          labelDontCopy.Visible = labelCopyKeepBoth.Visible = labelCopyKeepBothMsg.Visible = labelDontCopyMsg.Visible = false;
          break;

        case ItemTypeID.dont_copy:
          labelDontCopy.Visible = labelDontCopyMsg.Visible = pictureBoxPreview.Visible = true;
          labelCopyAndReplace.Visible = labelCopyKeepBoth.Visible = labelCopyAndReplaceMsg.Visible = labelCopyKeepBothMsg.Visible = false;
          break;

        case ItemTypeID.copy_keep_both:
          labelCopyKeepBoth.Visible = labelCopyKeepBothMsg.Visible = true;
          labelDontCopy.Visible = labelCopyAndReplace.Visible = pictureBoxPreview.Visible = labelCopyAndReplaceMsg.Visible = labelDontCopyMsg.Visible = false;
          break;

        default:
          break;
      }
    }

    internal enum ItemTypeID
    {
      copy_and_replace = 0,
      dont_copy = 1,
      copy_keep_both = 2,
    }

    public ItemTypeID ItemType
    {
      get { return m_ItemType; }
      set {
        // Re-runs the visibility setup each time the type changes, because the constructor applied
        // it for the default type only.
        m_ItemType = value;
        IntitItemType();
      }
    }
    public string Source
    {
      get { return m_sSource; }
      set 
      {
        m_sSource = value;
        labelSource.Text = m_sSource;
      }
    }

    public string Destination
    {
      get { return m_sDestination; }
      set 
      {
        m_sDestination = value;
        labelDestination.Text = m_sDestination;
      }
    }

    public Bitmap Preview
    {
      get { return m_Preview; }
      set
      {
        // Detaches the image before disposing the old bitmap, so the picture box never holds a
        // disposed image.
        pictureBoxPreview.Image = null;
        if (null != m_Preview)
        {
          m_Preview.Dispose();
        }
        m_Preview = null;

        try
        {
          if(null!=value)
          {
        
            SizeF srcBmpSize = new SizeF(value.Width, value.Height);
            SizeF destBmpSize = new SizeF(pictureBoxPreview.Width, pictureBoxPreview.Height);
            // The smaller ratio keeps the aspect ratio and can scale up as well as down: 78x55
            // into an 80x60 box gives min(1.026, 1.091), so a 80x56 bitmap after the int casts
            // truncate.
            float scale = Math.Min(destBmpSize.Width / srcBmpSize.Width, destBmpSize.Height / srcBmpSize.Height);

            m_Preview = new Bitmap((int)(srcBmpSize.Width * scale), (int)(srcBmpSize.Height * scale), System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            using (var g = Graphics.FromImage(m_Preview))
            {
              g.SmoothingMode = SmoothingMode.AntiAlias;
              g.InterpolationMode = InterpolationMode.HighQualityBicubic;
              g.DrawImage(
                        value, // original unscaled bitmap
                        RectangleF.FromLTRB(0, 0, m_Preview.Width, m_Preview.Height), // destination is the scaled preview bitmap
                        RectangleF.FromLTRB(0, 0, value.Width, value.Height), // original unscaled bitmap
                        GraphicsUnit.Pixel );
            }
          }
        }
        catch (Exception ex)
        {
          // Errors while scaling are reported rather than thrown, and whatever m_Preview then
          // holds is still given to the picture box.
          Rhino.Runtime.HostUtils.ExceptionReport(ex);
        }
        pictureBoxPreview.Image = m_Preview;
      }
    }

    private ItemTypeID m_ItemType;
    private string m_sSource;
    private string m_sDestination;
    /// <summary>
    /// Owned by this item: it is disposed whenever a new Preview is set, while the caller's bitmap
    /// stays the caller's.
    /// </summary>
    private Bitmap m_Preview;
  }

  #endregion
}

#pragma warning restore 1591
