/*
 * Shows a modal dialog that edits one toolbar button: how it is displayed, which toolbar it links
 * to, and the tooltip and script for its left and right click macros. Edit works on a clone of the
 * item and backs up the file's shared bitmap collection, because the OK handlers write bitmaps and
 * macros straight into the file. On OK the clone replaces the original in its parent. On cancel
 * the bitmap backup is restored. Working bitmaps in small, medium and large sizes, plus a preview,
 * are built from the left macro, changed in place by the bitmap editor, and saved when OK is
 * pressed. The m_okay_to_close flag, set by the OK handlers and checked in OnClosing, decides
 * whether the dialog may close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino;


namespace Toolbars
{
  internal sealed class ButtonEditor : Form
  {
    /// <summary>
    /// Returns the dialog's result, or Abort after reporting any exception. Edits go into a clone,
    /// so the original item changes only when OK is pressed. The item's parent then swaps in the
    /// clone by ID.
    /// </summary>
    public static DialogResult Edit(IWin32Window owner, ToolBarItem item)
    {
      try
      {
        var new_item = item.Clone();
        var ed = new ButtonEditor();
        // The backup is taken before the dialog opens because the OK handlers add to and overwrite
        // entries in the file's bitmap collection directly, not through the clone. RestoreBackup
        // undoes that when the result is not OK.
        item.File.Bitmaps.MakeBackup();
        System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
        ed.InitializeEditor(new_item);
        System.Windows.Forms.Cursor.Current = Cursors.Default;
        // With no owner given, the host's main window becomes the parent of the modal dialog.
        var rc = ed.ShowDialog(owner ?? RhinoWindows.RhinoWinApp.MainWindow);
        if (rc == DialogResult.OK)
        {
          item.File.Bitmaps.DeleteBackup();
          item.ParentItem.ModifyItem(item.ID, new_item);
        }
        else
        {
          item.File.Bitmaps.RestoreBackup();
        }
        ed.Dispose();
        return rc;
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
      return DialogResult.Abort;
    }

    readonly Rhino.UI.InitializeFormOrUserControlComponent m_initialize_form_or_user_control_component = new Rhino.UI.InitializeFormOrUserControlComponent();
    /// <summary>
    /// Starts true. The OK handlers set it to false and back to true only when saving succeeds.
    /// OnClosing cancels the close while it is false and then resets it.
    /// </summary>
    private bool m_okay_to_close = true;
    private ToolBarItem m_tool_bar_item;
    /// <summary>
    /// Clones of the item's macros taken in InitializeEditor. They supply IDs, bitmap IDs and
    /// starting values, are reused as the object written back on OK, and are disposed in Dispose.
    /// </summary>
    private Macro m_left_macro;
    private Macro m_right_macro;
    /// <summary>
    /// Set by EditBitmap when the bitmap editor reports any size as changed. It makes the left
    /// macro count as edited even when its text fields are unchanged.
    /// </summary>
    private bool m_bitmap_modified;
    /// <summary>
    /// Drawn at the toolbar bitmap size for the large setting, and shown on buttonBitmap through a
    /// copy.
    /// </summary>
    private Bitmap m_bitmap_preview;
    /// <summary>
    /// Working bitmaps in the small, medium and large collection sizes. CreateTempBitmaps fills
    /// them, EditBitmap redraws them in place, and the left and right OK handlers store them.
    /// </summary>
    private Bitmap m_bitmap_small;
    private Bitmap m_bitmap_normal;
    private Bitmap m_bitmap_large;
    /// <summary>
    /// Remembers the button where the right mouse button went down. A right click then opens the
    /// bitmap editor only if it is released on that same button.
    /// </summary>
    private Button m_right_mouse_down_on_button;

    private System.ComponentModel.IContainer components;
    private Button buttonOK;
    private Button buttonCancel;
    private MIROZO.WinForms.RMAUISeparatorLabel labelAppearance;
    private RadioButton radioButtonImaeOnly;
    private RadioButton radioButtonImageAndText;
    private RadioButton radioButtonTextOnly;
    private MIROZO.WinForms.RMAUISeparatorLabel labelLinked;
    private Rhino.UI.Controls.ToolBarComboBox m_comboBoxLinked;
    private CheckBox checkBoxFloatToTop;
    private TableLayoutPanel tableGroupPanels;
    private GroupBox groupBoxRight;
    private GroupBox groupBoxLeft;
    private TextBox textBoxLeftTooltip;
    private Label labelLeftTooltip;
    private TextBox textBoxLeftScript;
    private Label labelLeftScript;
    private TextBox textBoxRightScript;
    private Label labelRightScript;
    private Label labelRightTooltip;
    private TextBox textBoxRightTooltip;
    private Button buttonBitmap;
    private TextBox textBoxButtonText;
    private LinkLabel m_linkLabelLarge;
    private RadioButton radioButtonInheritAppearance;
    private PictureBox pictureBox1;
    private PictureBox pictureBox2;
    private Label labelText;
    private MIROZO.WinForms.RMAUISeparatorLabel rmauiSeparatorLabel1;
    private TableLayoutPanel tableLayoutPanel1;
    private Panel panelAppearance;
    private TableLayoutPanel tableLinkToolbars;
    private TableLayoutPanel tabelOKCancel;
    private Panel panelOkCancel;
    private TableLayoutPanel tableLayoutPanel2;

    /// <summary>
    /// Replaces the designer's mouse pictures with the host's left and right mouse bitmaps when
    /// those are available. A container is created if the designer made none, so Dispose has one to
    /// release.
    /// </summary>
    private ButtonEditor()
    {
      InitializeComponent();
      if (components == null)
        components = new System.ComponentModel.Container();

      var bmpLeft = RhUiBitmaps.GetBitmapEditorBitmap(RhUiBitmaps.BitmapEditor.LeftMouse);
      if (bmpLeft != null)
      {
        pictureBox1.Image = bmpLeft;
      }

      var bmpRight = RhUiBitmaps.GetBitmapEditorBitmap(RhUiBitmaps.BitmapEditor.RightMouse);
      if (bmpRight != null)
      {
        pictureBox2.Image = bmpRight;
      }

      m_initialize_form_or_user_control_component.AttachToForm(this, ToolbarsPlugIn.ThePlugIn);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      // The working bitmaps and macro clones are released on both disposal paths. Each field is
      // set to null, so disposing twice does not touch a released object.
      if (m_bitmap_small != null) m_bitmap_small.Dispose();
      m_bitmap_small = null;
      if (m_bitmap_normal != null) m_bitmap_normal.Dispose();
      m_bitmap_normal = null;
      if (m_bitmap_large != null) m_bitmap_large.Dispose();
      m_bitmap_large = null;
      if (m_bitmap_preview != null) m_bitmap_preview.Dispose();
      m_bitmap_preview = null;

      if (m_left_macro != null) m_left_macro.Dispose();
      m_left_macro = null;
      if (m_right_macro != null) m_right_macro.Dispose();
      m_right_macro = null;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Requires an item that has a parent and a file. The macros must be cloned before
    /// CreateTempBitmaps runs, because it reads LeftMacro's bitmap ID. SetupButtonImage must run
    /// after CreateTempBitmaps, because it needs the preview bitmap.
    /// </summary>
    void InitializeEditor(ToolBarItem item)
    {
      if (null == item) throw new ArgumentNullException(nameof(item));
      if (null == item.ParentItem || null == item.ParentItem.File) throw new ArgumentException(nameof(item));
      m_tool_bar_item = item;

      if (item.DisplayStyleFromParent)
      {
        radioButtonInheritAppearance.Checked = true;
      }
      else
      {
        // For any style other than these three, no radio button is checked. The OK handler's final
        // else branch then stores Bitmap.
        switch (ToolBarItem.DisplayStyle)
        {
          case RuiSettings.ItemDisplayStyle.Bitmap:
            radioButtonImaeOnly.Checked = true;
            break;
          case RuiSettings.ItemDisplayStyle.Text:
            radioButtonTextOnly.Checked = true;
            break;
          case RuiSettings.ItemDisplayStyle.BitmapAndText:
            radioButtonImageAndText.Checked = true;
            break;
        }
      }

      // Float-to-top matters only for a linked toolbar, so the checkbox starts disabled when no
      // link ID is set. comboBoxLinked_SelectedValueChanged changes its enabled state after that.
      m_comboBoxLinked.Initialize(File.ToolBars, ToolBarItem.LinkedToolBarId);
      if (Guid.Empty == ToolBarItem.LinkedToolBarId)
        checkBoxFloatToTop.Enabled = false;
      if (ToolbarItemLinkStyle.FloatToTop == ToolBarItem.LinkStyle)
        checkBoxFloatToTop.Checked = true;

      m_left_macro = null == ToolBarItem.LeftMacro ? null : ToolBarItem.LeftMacro.Clone();
      m_right_macro = null == ToolBarItem.RightMacro ? null : ToolBarItem.RightMacro.Clone();
      // The left macro supplies the button text. The right macro is used only when there is no
      // left macro.
      var main_macro = LeftMacro ?? RightMacro;
      textBoxButtonText.Text = main_macro == null ? string.Empty : main_macro.ButtonTextString;

      CreateTempBitmaps();
      SetupButtonImage();

      // Macros
      textBoxLeftTooltip.Text = LeftMacro == null ? string.Empty : LeftMacro.ToolTipString;
      textBoxRightTooltip.Text = RightMacro == null ? string.Empty : RightMacro.ToolTipString;
      textBoxLeftScript.Text = LeftMacro == null ? string.Empty : LeftMacro.Script;
      textBoxRightScript.Text = RightMacro == null ? string.Empty : RightMacro.Script;
    }

    /// <summary>
    /// The left macro is saved first. It clears m_okay_to_close at its start and sets it again only
    /// on success. A failure therefore skips the right macro, the link and the display settings,
    /// and OnClosing then keeps the dialog open.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      buttonOK_Click_LeftMacro();

      if (m_okay_to_close)
      {
        buttonOK_Click_RightMacro();

        // Linked toolbars
        var toolbar = m_comboBoxLinked.SelectedToolBar;
        ToolBarItem.LinkedToolBarId = toolbar == null ? Guid.Empty : toolbar.ID;
        // With no linked toolbar the style is Unlinked, whatever the checkbox shows.
        if (Guid.Empty == ToolBarItem.LinkedToolBarId)
        {
          ToolBarItem.LinkStyle = ToolbarItemLinkStyle.Unlinked;
        }
        else if (checkBoxFloatToTop.Checked)
        {
          ToolBarItem.LinkStyle = ToolbarItemLinkStyle.FloatToTop;
        }
        else
        {
          ToolBarItem.LinkStyle = ToolbarItemLinkStyle.Normal;
        }

        // The inherit flag is stored separately, and a display style is still written. With
        // inherit checked, none of the other three radio buttons is checked, so Bitmap is stored.
        ToolBarItem.DisplayStyleFromParent = radioButtonInheritAppearance.Checked;
        if (radioButtonImageAndText.Checked)
          ToolBarItem.DisplayStyle = RuiSettings.ItemDisplayStyle.BitmapAndText;
        else if (radioButtonTextOnly.Checked)
          ToolBarItem.DisplayStyle = RuiSettings.ItemDisplayStyle.Text;
        else
          ToolBarItem.DisplayStyle = RuiSettings.ItemDisplayStyle.Bitmap;
      }
    }

    /// <summary>
    /// Steps: with no stored macro and empty fields, the right macro link is cleared. An unchanged
    /// macro keeps its reference. If there is a stored, non-library macro with a reference count of
    /// 1 or less, it is modified in place. In every other case a renamed copy is added. When a
    /// library macro is copied, every item that referenced it is pointed at the copy. The button
    /// text is not part of the unchanged test.
    /// </summary>
    private void buttonOK_Click_RightMacro()
    {
      if (!m_okay_to_close)
        return;

      try
      {
        // Looks the macro up again by ID in its own file. The result is null when the clone had no
        // macro or the file no longer holds that ID.
        var right_macro = RightMacro == null ? null : RightMacro.File.Macros.ItemFrom(RightMacro.ID);
        if (null == right_macro && string.IsNullOrEmpty(textBoxRightTooltip.Text) && string.IsNullOrEmpty(textBoxRightScript.Text))
        {
          m_okay_to_close = true;
          ToolBarItem.RightMacroLibraryId = Guid.Empty;
          ToolBarItem.RightMacroId = Guid.Empty;
          return;
        }

        bool library_file = null != right_macro && right_macro.File.IsLibraryFile;
        bool adding_new = true;
        List<MenuItem> menu_items = new List<MenuItem>();
        List<ToolBarItem> left_button_items = new List<ToolBarItem>();
        List<ToolBarItem> right_button_items = new List<ToolBarItem>();
        if (null != right_macro)
        {
          if (textBoxRightTooltip.Text == right_macro.ToolTipString && textBoxRightScript.Text == right_macro.Script)
          {
            ToolBarItem.RightMacroLibraryId = right_macro.File.IsLibraryFile ? right_macro.File.ID : Guid.Empty;
            ToolBarItem.RightMacroId = right_macro.ID;
            return;
          }

          // MacroReferenceCount fills the three lists with the menu items and buttons that use
          // this macro. The file ID is passed only for library macros, and Guid.Empty otherwise. A
          // count above 1 means other items share the macro, so a copy is made instead of editing
          // it in place.
          if (File.Macros.MacroReferenceCount(library_file ? right_macro.File.ID : Guid.Empty,
                              right_macro.ID, ref menu_items, ref left_button_items, ref right_button_items) > 1)
            adding_new = false;
        }

        // Reuses the cloned macro object with its fields overwritten, or starts a new one when the
        // item had none.
        var new_macro = null == RightMacro ? new Macro() : RightMacro;
        new_macro.ButtonTextString = textBoxButtonText.Text;
        new_macro.ToolTipString = textBoxRightTooltip.Text;
        new_macro.Script = textBoxRightScript.Text;
        if (null != right_macro && !library_file && adding_new)
        {
          File.Macros.ModifyItem(right_macro.ID, new_macro);
          ToolBarItem.RightMacroLibraryId = Guid.Empty;
          ToolBarItem.RightMacroId = right_macro.ID;
        }
        else
        {
          // The copy gets a fresh ID. Its name comes from the original's name with a localized " -
          // Copy" suffix, or from an empty string when there is no original.
          new_macro.CreateID();
          new_macro.TextString = File.Macros.NewItemName(null == right_macro ? string.Empty : right_macro.TextString + Rhino.UI.Localization.LocalizeString(" - Copy", 259));
          Bitmap bmp_small = null, bmp_normal = null, bmp_large = null;
          if (null != right_macro)
          {
            bmp_small = right_macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Small, right_macro.BitmapId);
            bmp_normal = right_macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Medium, right_macro.BitmapId);
            bmp_large = right_macro.File.Bitmaps.CachedExtractedBitmap(BitmapCollections.CollectionImageSize.Large, right_macro.BitmapId);
          }
          if (null == bmp_small) bmp_small = m_bitmap_small;
          if (null == bmp_normal) bmp_normal = m_bitmap_normal;
          if (null == bmp_large) bmp_large = m_bitmap_large;
          // AddItem is called only when all three sizes exist. Bitmaps from the original macro
          // take priority and the working bitmaps fill any gaps. If no ID results, a blank entry
          // is added instead.
          if (null != bmp_small && null != bmp_normal && null != bmp_large)
            new_macro.BitmapId = Bitmaps.AddItem(bmp_small, bmp_normal, bmp_large);
          if (Guid.Empty == new_macro.BitmapId)
            new_macro.BitmapId = Bitmaps.AddBlankItem();
          // After AddItem the local object is disposed. The stored macro is read back by index to
          // get the ID that the item should reference.
          int index = File.Macros.AddItem(new_macro);
          new_macro.Dispose();
          var to_modify = File.Macros.ItemFrom(index);
          ToolBarItem.RightMacroLibraryId = Guid.Empty;
          ToolBarItem.RightMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
          m_okay_to_close = true;
          // Runs only when the source was a library macro referenced at most once. The items
          // collected by MacroReferenceCount are redirected to the new local copy, each replaced
          // through its parent.
          if (library_file && adding_new)
          {
            foreach (var left_button_item in left_button_items)
            {
              var new_item = left_button_item.Clone();
              new_item.LeftMacroLibraryId = Guid.Empty;
              new_item.LeftMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              left_button_item.ParentItem.ModifyItem(left_button_item.ID, new_item);
            }
            foreach (var right_button_item in right_button_items)
            {
              var new_item = right_button_item.Clone();
              new_item.RightMacroLibraryId = Guid.Empty;
              new_item.RightMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              right_button_item.ParentItem.ModifyItem(right_button_item.ID, new_item);
            }
            foreach (var menu_item in menu_items)
            {
              var new_item = menu_item.Clone();
              new_item.MacroLibraryId = Guid.Empty;
              new_item.MacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              menu_item.ParentItem.ModifyItem(menu_item.ID, new_item);
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Same decisions as buttonOK_Click_RightMacro. Here the button text and m_bitmap_modified also
    /// count as edits, both for treating the macro as empty and for treating it as unchanged. An
    /// exception leaves m_okay_to_close false, so the dialog stays open.
    /// </summary>
    private void buttonOK_Click_LeftMacro()
    {
      try
      {
        m_okay_to_close = false;
        var left_macro = LeftMacro == null ? null : LeftMacro.File.Macros.ItemFrom(LeftMacro.ID);
        if (null == left_macro && !m_bitmap_modified && string.IsNullOrEmpty(textBoxButtonText.Text)
            && string.IsNullOrEmpty(textBoxLeftTooltip.Text) && string.IsNullOrEmpty(textBoxLeftScript.Text))
        {
          m_okay_to_close = true;
          ToolBarItem.LeftMacroLibraryId = Guid.Empty;
          ToolBarItem.LeftMacroId = Guid.Empty;
          return;
        }

        bool library_file = null != left_macro && left_macro.File.IsLibraryFile;
        bool adding_new = true;
        List<MenuItem> menu_items = new List<MenuItem>();
        List<ToolBarItem> left_button_items = new List<ToolBarItem>();
        List<ToolBarItem> right_button_items = new List<ToolBarItem>();
        if (null != left_macro)
        {
          if ((!m_bitmap_modified) && textBoxButtonText.Text == left_macro.ButtonTextString && textBoxLeftTooltip.Text == left_macro.ToolTipString && textBoxLeftScript.Text == left_macro.Script)
          {
            m_okay_to_close = true;
            ToolBarItem.LeftMacroLibraryId = left_macro.File.IsLibraryFile ? left_macro.File.ID : Guid.Empty;
            ToolBarItem.LeftMacroId = left_macro.ID;
            return;
          }

          if (File.Macros.MacroReferenceCount(library_file ? left_macro.File.ID : Guid.Empty,
                              left_macro.ID, ref menu_items, ref left_button_items, ref right_button_items) > 1)
            adding_new = false;
        }

        var new_macro = null == LeftMacro ? new Macro() : LeftMacro;
        new_macro.ButtonTextString = textBoxButtonText.Text;
        new_macro.ToolTipString = textBoxLeftTooltip.Text;
        new_macro.Script = textBoxLeftScript.Text;
        if (null != left_macro && !library_file && adding_new)
        {
          // When modifying in place, the bitmap is handled in one of three ways. If the stored
          // macro has no cached bitmap, a new entry is added from the working bitmaps, or a blank
          // one if any size is missing. If a bitmap exists and was edited, each non-null size is
          // overwritten in the existing entry.
          var current_bmp = left_macro.File.Bitmaps.CachedExtractedBitmap(RuiSettings.ToolBar, left_macro.BitmapId);
          if (null == current_bmp && null != m_bitmap_small && null != m_bitmap_normal && null != m_bitmap_large)
          {
            new_macro.BitmapId = left_macro.File.Bitmaps.AddItem(m_bitmap_small, m_bitmap_normal, m_bitmap_large);
          }
          else if (null == current_bmp)
          {
            new_macro.BitmapId = left_macro.File.Bitmaps.AddBlankItem();
          }
          else if (m_bitmap_modified)
          {
            if (null != m_bitmap_small)
              left_macro.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Small, LeftMacro.BitmapId, m_bitmap_small);
            if (null != m_bitmap_normal)
              left_macro.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Medium, LeftMacro.BitmapId, m_bitmap_normal);
            if (null != m_bitmap_large)
              left_macro.File.Bitmaps.SetItemBitmap(BitmapCollections.CollectionImageSize.Large, LeftMacro.BitmapId, m_bitmap_large);
          }
          File.Macros.ModifyItem(left_macro.ID, new_macro);
          ToolBarItem.LeftMacroLibraryId = Guid.Empty;
          ToolBarItem.LeftMacroId = left_macro.ID;
          m_okay_to_close = true;
        }
        else
        {
          new_macro.CreateID();
          // The copy's name comes from the original's name with no suffix, unlike the right macro
          // copy.
          new_macro.TextString = File.Macros.NewItemName(null == left_macro ? string.Empty : left_macro.TextString);
          if (null != m_bitmap_small && null != m_bitmap_normal && null != m_bitmap_large)
            new_macro.BitmapId = Bitmaps.AddItem(m_bitmap_small, m_bitmap_normal, m_bitmap_large);
          if (Guid.Empty == new_macro.BitmapId)
            new_macro.BitmapId = Bitmaps.AddBlankItem();
          int index = File.Macros.AddItem(new_macro);
          new_macro.Dispose();
          var to_modify = File.Macros.ItemFrom(index);
          ToolBarItem.LeftMacroLibraryId = Guid.Empty;
          ToolBarItem.LeftMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
          m_okay_to_close = true;
          if (library_file && adding_new)
          {
            foreach (var left_button_item in left_button_items)
            {
              var new_item = left_button_item.Clone();
              new_item.LeftMacroLibraryId = Guid.Empty;
              new_item.LeftMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              left_button_item.ParentItem.ModifyItem(left_button_item.ID, new_item);
            }
            foreach (var right_button_item in right_button_items)
            {
              var new_item = right_button_item.Clone();
              new_item.RightMacroLibraryId = Guid.Empty;
              new_item.RightMacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              right_button_item.ParentItem.ModifyItem(right_button_item.ID, new_item);
            }
            foreach (var menu_item in menu_items)
            {
              var new_item = menu_item.Clone();
              new_item.MacroLibraryId = Guid.Empty;
              new_item.MacroId = null == to_modify ? Guid.Empty : to_modify.ID;
              menu_item.ParentItem.ModifyItem(menu_item.ID, new_item);
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        m_okay_to_close = false;
        HostUtils.ExceptionReport(ex);
      }
    }

    /// Form override *****************************************************
    protected override void OnClosing(CancelEventArgs e)
    {
      // buttonOK has DialogResult OK, so its click starts a close after the Click handler runs. A
      // failed save cancels that close once. The flag is reset so that a later Cancel or window
      // close goes through.
      e.Cancel = !m_okay_to_close;
      m_okay_to_close = true;
      base.OnClosing(e);
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
      m_okay_to_close = true;
    }

    private void buttonBitmap_Click(object sender, EventArgs e)
    {
      EditBitmap();
    }

    /// <summary>
    /// Any button other than the right one clears the remembered button, so a mixed press cannot
    /// count as a right click.
    /// </summary>
    private void buttonBitmap_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
        m_right_mouse_down_on_button = sender as Button;
      else
        m_right_mouse_down_on_button = null;
    }

    private void buttonBitmap_MouseUp(object sender, MouseEventArgs e)
    {
      // The field is read and cleared first, so every release ends the pending right click
      // whatever the outcome.
      var right_mouse_down_on_button = m_right_mouse_down_on_button;
      var button = sender as Button;
      m_right_mouse_down_on_button = null;

      if (e.Button == MouseButtons.Right && button == right_mouse_down_on_button)
        buttonBitmap_Click(sender, e);
    }

    private Bitmap CreateNewBlankBitmap(BitmapCollections.CollectionImageSize collImageSize)
    {
      return CreateNewBlankBitmap(BitmapCollections.BitmapSize(collImageSize));
    }

    /// <summary>
    /// Fills with the button gradient color at alpha 0 in premultiplied ARGB, which gives a fully
    /// transparent image of the requested size.
    /// </summary>
    private Bitmap CreateNewBlankBitmap(Size size)
    {
      Bitmap bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
      using (Graphics g = Graphics.FromImage(bitmap))
      using (Brush solidBrush = new SolidBrush(Color.FromArgb(0, RhUiColors.ButtonStartGradient)))
        g.FillRectangle(solidBrush, 0, 0, bitmap.Width, bitmap.Height);
      return bitmap;
    }

    /// <summary>
    /// Fills only the slots that are still null, so calls from EditBitmap keep earlier edits. Sizes
    /// are taken from the left macro's bitmap entry when one exists, with blank images as the
    /// fallback. The preview is redrawn from the best-matching working bitmap on every call.
    /// </summary>
    private void CreateTempBitmaps()
    {
      if (null != LeftMacro && null != LeftMacro.File)
      {
        if (null == m_bitmap_small)
          m_bitmap_small = LeftMacro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Small,
                                                                   LeftMacro.BitmapId);
        if (null == m_bitmap_normal)
          m_bitmap_normal = LeftMacro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Medium,
                                                                    LeftMacro.BitmapId);
        if (null == m_bitmap_large)
          m_bitmap_large = LeftMacro.File.Bitmaps.ExtractBitmap(BitmapCollections.CollectionImageSize.Large,
                                                                   LeftMacro.BitmapId);
      }
      if (null == m_bitmap_small)
        m_bitmap_small = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Small);
      if (null == m_bitmap_normal)
        m_bitmap_normal = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Medium);
      if (null == m_bitmap_large)
        m_bitmap_large = CreateNewBlankBitmap(BitmapCollections.CollectionImageSize.Large);
      if (null == m_bitmap_preview)
        m_bitmap_preview = CreateNewBlankBitmap(RuiSettings.ToolBarBitmapSize(true));

      var big_bitmap = TempBitmapUsedForPreview;
      if (big_bitmap != null)
        UpdateBitmap(big_bitmap, m_bitmap_preview);
    }

    private void SetupButtonImage()
    {
      // Make the button 10 pixels bigger than the image so the image is
      // surrounded by a 5 pixel margin on each side.
      var bitmap = m_bitmap_preview;
      buttonBitmap.Image = null;
      if (bitmap != null)
      {
        // The button gets its own copy of the preview. Its size is the image size plus a 10 by 10
        // margin scaled for DPI.
        buttonBitmap.Image = new Bitmap(bitmap);
        buttonBitmap.Size = new System.Drawing.Size(buttonBitmap.Image.Width, buttonBitmap.Image.Height) + RhInteropServices.ScaleSizeForDpi(new System.Drawing.Size(10, 10));
      }
    }

    /// <summary>
    /// The editor receives the working bitmaps in the order small, normal, large, so GetBitmap(i)
    /// lines up with command_bitmaps[i]. Changed images are drawn into the existing working bitmaps
    /// rather than replacing them. The preview is redrawn only when the changed bitmap is the one
    /// chosen as its source.
    /// </summary>
    private void EditBitmap()
    {
      CreateTempBitmaps();
      try
      {
        using (var ed = new BitmapEditor.BitmapEditor())
        {
          ed.AddBitmap(m_bitmap_small);
          ed.AddBitmap(m_bitmap_normal);
          ed.AddBitmap(m_bitmap_large);
          ed.SetDefaultBitmapSizeToEdit(RuiSettings.ToolBarBitmapSize(true));
          if (ed.ShowDialog(this) == DialogResult.OK)
          {
            var big_bitmap = TempBitmapUsedForPreview;
            Bitmap[] command_bitmaps = { m_bitmap_small, m_bitmap_normal, m_bitmap_large };
            bool modified_any = false;
            for (int i = 0; i < command_bitmaps.Length; i++)
            {
              var bs = ed.GetBitmap(i);
              if (null != bs && bs.IsModified)
              {
                modified_any = m_bitmap_modified = true;
                Bitmap new_bitmap = bs.Bitmap;
                Bitmap temp_bitmap = command_bitmaps[i];
                UpdateBitmap(new_bitmap, temp_bitmap);
                // This is a reference comparison. It checks whether this slot is the same object
                // that TempBitmapUsedForPreview returned.
                if ((object)temp_bitmap == (object)big_bitmap)
                  UpdateBitmap(new_bitmap, m_bitmap_preview);
              }
            }
            if (modified_any)
              SetupButtonImage();
          }
        }
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Scans small, then medium, then large, and returns the first non-null bitmap that matches the
    /// target size or is at least as tall. Otherwise it returns the largest non-null one, or null.
    /// For example, if the target were 32 high and the heights were 16, 24 and 48, the large bitmap
    /// would be returned. If all three were shorter, the 24-high medium one would be returned only
    /// when the large slot was null.
    /// </summary>
    private Bitmap TempBitmapUsedForPreview
    {
      get
      {
        Bitmap best = null;
        var target_size = RuiSettings.ToolBarBitmapSize(true);

        foreach (var bitmap in new[] { m_bitmap_small, m_bitmap_normal, m_bitmap_large })
        {
          if (bitmap == null) continue;

          best = bitmap;
          if (bitmap.Size == target_size || target_size.Height <= bitmap.Height)
            return bitmap;
        }
        return best;
      }
    }

    /// <summary>
    /// SourceCopy replaces the destination pixels, including alpha, instead of blending.
    /// Transparent areas of the source therefore clear the old image. The image is drawn unscaled
    /// when the sizes match and stretched to fill the destination otherwise.
    /// </summary>
    private void UpdateBitmap(Bitmap source, Bitmap destination)
    {
      using (var g = Graphics.FromImage(destination))
      {
        var old_mode = g.CompositingMode;
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
        if (source.Size == destination.Size)
          g.DrawImageUnscaled(source, 0, 0);
        else
          g.DrawImage(source, Rectangle.FromLTRB(0, 0, destination.Width, destination.Height),
                      Rectangle.FromLTRB(0, 0, source.Width, source.Height), GraphicsUnit.Pixel);
        g.CompositingMode = old_mode;
        g.Flush();
      }
    }

    private void comboBoxLinked_SelectedValueChanged(object sender, EventArgs e)
    {
      // Only an index above 0 enables the float-to-top checkbox. Index 0 and no selection both
      // leave it disabled.
      checkBoxFloatToTop.Enabled = m_comboBoxLinked.SelectedIndex > 0;
    }

    private void ScriptTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Ctrl+A in either script box selects all of its text.
      if (e.Control && e.KeyCode == Keys.A)
      {
        var tb = sender as TextBox;
        if (tb != null)
          tb.SelectAll();
      }
    }

    private ToolBarItem ToolBarItem
    {
      get { return m_tool_bar_item; }
    }

    /// <summary>
    /// Returns null until InitializeEditor has stored an item. The macro and bitmap collections
    /// used by the OK handlers are reached through this file.
    /// </summary>
    private RuiFile File
    {
      get { return ToolBarItem == null ? null : ToolBarItem.File; }
    }

    private BitmapCollections Bitmaps
    {
      get { return File == null ? null : File.Bitmaps; }
    }

    private Macro LeftMacro
    {
      get { return m_left_macro; }
    }

    private Macro RightMacro
    {
      get { return m_right_macro; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The minimum size is scaled for DPI. Each group box caption is trimmed and then given five
      // leading spaces, so the padding stays fixed and does not build up.
      MinimumSize = new System.Drawing.Size(RhinoWindows.Forms.Dpi.ScaleInt(650), RhinoWindows.Forms.Dpi.ScaleInt(575));

      groupBoxRight.Text = groupBoxRight.Text.TrimStart();
      groupBoxRight.Text = string.Format("     {0}", groupBoxRight.Text);

      groupBoxLeft.Text = groupBoxLeft.Text.TrimStart();
      groupBoxLeft.Text = string.Format("     {0}", groupBoxLeft.Text);
    }

    /// <summary>
    /// Designer layout. The OK and Cancel buttons carry dialog results and also act as the form's
    /// Accept and Cancel buttons. Both the bitmap button and the link label open the bitmap editor.
    /// The script boxes accept Return and share the Ctrl+A handler.
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(ButtonEditor));
      this.buttonOK = new Button();
      this.buttonCancel = new Button();
      this.radioButtonImaeOnly = new RadioButton();
      this.radioButtonImageAndText = new RadioButton();
      this.radioButtonTextOnly = new RadioButton();
      this.checkBoxFloatToTop = new CheckBox();
      this.tableGroupPanels = new TableLayoutPanel();
      this.groupBoxRight = new GroupBox();
      this.pictureBox2 = new PictureBox();
      this.textBoxRightScript = new TextBox();
      this.labelRightScript = new Label();
      this.textBoxRightTooltip = new TextBox();
      this.labelRightTooltip = new Label();
      this.groupBoxLeft = new GroupBox();
      this.pictureBox1 = new PictureBox();
      this.textBoxLeftScript = new TextBox();
      this.labelLeftScript = new Label();
      this.textBoxLeftTooltip = new TextBox();
      this.labelLeftTooltip = new Label();
      this.buttonBitmap = new Button();
      this.textBoxButtonText = new TextBox();
      this.m_linkLabelLarge = new LinkLabel();
      this.radioButtonInheritAppearance = new RadioButton();
      this.labelText = new Label();
      this.rmauiSeparatorLabel1 = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.labelAppearance = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.m_comboBoxLinked = new Rhino.UI.Controls.ToolBarComboBox();
      this.labelLinked = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      this.panelAppearance = new Panel();
      this.tableLinkToolbars = new TableLayoutPanel();
      this.tabelOKCancel = new TableLayoutPanel();
      this.panelOkCancel = new Panel();
      this.tableLayoutPanel2 = new TableLayoutPanel();
      this.tableGroupPanels.SuspendLayout();
      this.groupBoxRight.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      this.groupBoxLeft.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.panelAppearance.SuspendLayout();
      this.tableLinkToolbars.SuspendLayout();
      this.tabelOKCancel.SuspendLayout();
      this.panelOkCancel.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.SuspendLayout();
      //
      // buttonOK
      //
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
      //
      // buttonCancel
      //
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
      //
      // radioButtonImaeOnly
      //
      resources.ApplyResources(this.radioButtonImaeOnly, "radioButtonImaeOnly");
      this.radioButtonImaeOnly.Name = "radioButtonImaeOnly";
      this.radioButtonImaeOnly.TabStop = true;
      this.radioButtonImaeOnly.UseVisualStyleBackColor = true;
      //
      // radioButtonImageAndText
      //
      resources.ApplyResources(this.radioButtonImageAndText, "radioButtonImageAndText");
      this.radioButtonImageAndText.Name = "radioButtonImageAndText";
      this.radioButtonImageAndText.TabStop = true;
      this.radioButtonImageAndText.UseVisualStyleBackColor = true;
      //
      // radioButtonTextOnly
      //
      resources.ApplyResources(this.radioButtonTextOnly, "radioButtonTextOnly");
      this.radioButtonTextOnly.Name = "radioButtonTextOnly";
      this.radioButtonTextOnly.TabStop = true;
      this.radioButtonTextOnly.UseVisualStyleBackColor = true;
      //
      // checkBoxFloatToTop
      //
      resources.ApplyResources(this.checkBoxFloatToTop, "checkBoxFloatToTop");
      this.checkBoxFloatToTop.Name = "checkBoxFloatToTop";
      this.checkBoxFloatToTop.UseVisualStyleBackColor = true;
      //
      // tableGroupPanels
      //
      resources.ApplyResources(this.tableGroupPanels, "tableGroupPanels");
      this.tableGroupPanels.Controls.Add(this.groupBoxRight, 1, 0);
      this.tableGroupPanels.Controls.Add(this.groupBoxLeft, 0, 0);
      this.tableGroupPanels.Name = "tableGroupPanels";
      //
      // groupBoxRight
      //
      resources.ApplyResources(this.groupBoxRight, "groupBoxRight");
      this.groupBoxRight.Controls.Add(this.pictureBox2);
      this.groupBoxRight.Controls.Add(this.textBoxRightScript);
      this.groupBoxRight.Controls.Add(this.labelRightScript);
      this.groupBoxRight.Controls.Add(this.textBoxRightTooltip);
      this.groupBoxRight.Controls.Add(this.labelRightTooltip);
      this.groupBoxRight.Name = "groupBoxRight";
      this.groupBoxRight.TabStop = false;
      //
      // pictureBox2
      //
      this.pictureBox2.Image = Toolbars.Properties.Resources.RightMouseSimple;
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      //
      // textBoxRightScript
      //
      this.textBoxRightScript.AcceptsReturn = true;
      resources.ApplyResources(this.textBoxRightScript, "textBoxRightScript");
      this.textBoxRightScript.Name = "textBoxRightScript";
      this.textBoxRightScript.KeyDown += new KeyEventHandler(this.ScriptTextBox_KeyDown);
      //
      // labelRightScript
      //
      resources.ApplyResources(this.labelRightScript, "labelRightScript");
      this.labelRightScript.Name = "labelRightScript";
      //
      // textBoxRightTooltip
      //
      resources.ApplyResources(this.textBoxRightTooltip, "textBoxRightTooltip");
      this.textBoxRightTooltip.Name = "textBoxRightTooltip";
      //
      // labelRightTooltip
      //
      resources.ApplyResources(this.labelRightTooltip, "labelRightTooltip");
      this.labelRightTooltip.Name = "labelRightTooltip";
      //
      // groupBoxLeft
      //
      resources.ApplyResources(this.groupBoxLeft, "groupBoxLeft");
      this.groupBoxLeft.Controls.Add(this.pictureBox1);
      this.groupBoxLeft.Controls.Add(this.textBoxLeftScript);
      this.groupBoxLeft.Controls.Add(this.labelLeftScript);
      this.groupBoxLeft.Controls.Add(this.textBoxLeftTooltip);
      this.groupBoxLeft.Controls.Add(this.labelLeftTooltip);
      this.groupBoxLeft.Name = "groupBoxLeft";
      this.groupBoxLeft.TabStop = false;
      //
      // pictureBox1
      //
      this.pictureBox1.Image = Toolbars.Properties.Resources.LeftMouseSimple;
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      //
      // textBoxLeftScript
      //
      this.textBoxLeftScript.AcceptsReturn = true;
      resources.ApplyResources(this.textBoxLeftScript, "textBoxLeftScript");
      this.textBoxLeftScript.Name = "textBoxLeftScript";
      this.textBoxLeftScript.KeyDown += new KeyEventHandler(this.ScriptTextBox_KeyDown);
      //
      // labelLeftScript
      //
      resources.ApplyResources(this.labelLeftScript, "labelLeftScript");
      this.labelLeftScript.Name = "labelLeftScript";
      //
      // textBoxLeftTooltip
      //
      resources.ApplyResources(this.textBoxLeftTooltip, "textBoxLeftTooltip");
      this.textBoxLeftTooltip.Name = "textBoxLeftTooltip";
      //
      // labelLeftTooltip
      //
      resources.ApplyResources(this.labelLeftTooltip, "labelLeftTooltip");
      this.labelLeftTooltip.Name = "labelLeftTooltip";
      //
      // buttonBitmap
      //
      resources.ApplyResources(this.buttonBitmap, "buttonBitmap");
      this.buttonBitmap.Name = "buttonBitmap";
      this.buttonBitmap.UseVisualStyleBackColor = true;
      this.buttonBitmap.Click += new EventHandler(this.buttonBitmap_Click);
      this.buttonBitmap.MouseDown += new MouseEventHandler(this.buttonBitmap_MouseDown);
      this.buttonBitmap.MouseUp += new MouseEventHandler(this.buttonBitmap_MouseUp);
      //
      // textBoxButtonText
      //
      resources.ApplyResources(this.textBoxButtonText, "textBoxButtonText");
      this.textBoxButtonText.Name = "textBoxButtonText";
      //
      // m_linkLabelLarge
      //
      resources.ApplyResources(this.m_linkLabelLarge, "m_linkLabelLarge");
      this.m_linkLabelLarge.LinkColor = SystemColors.HotTrack;
      this.m_linkLabelLarge.Name = "m_linkLabelLarge";
      this.m_linkLabelLarge.TabStop = true;
      this.m_linkLabelLarge.LinkClicked += new LinkLabelLinkClickedEventHandler(this.buttonBitmap_Click);
      //
      // radioButtonInheritAppearance
      //
      resources.ApplyResources(this.radioButtonInheritAppearance, "radioButtonInheritAppearance");
      this.radioButtonInheritAppearance.Name = "radioButtonInheritAppearance";
      this.radioButtonInheritAppearance.TabStop = true;
      this.radioButtonInheritAppearance.UseVisualStyleBackColor = true;
      //
      // labelText
      //
      resources.ApplyResources(this.labelText, "labelText");
      this.labelText.Name = "labelText";
      //
      // rmauiSeparatorLabel1
      //
      this.rmauiSeparatorLabel1.AutoSizeMinimumWidth = true;
      resources.ApplyResources(this.rmauiSeparatorLabel1, "rmauiSeparatorLabel1");
      this.rmauiSeparatorLabel1.Name = "rmauiSeparatorLabel1";
      this.rmauiSeparatorLabel1.RMAUI_UseSpecialColor = false;
      //
      // labelAppearance
      //
      this.labelAppearance.AutoSizeMinimumWidth = true;
      resources.ApplyResources(this.labelAppearance, "labelAppearance");
      this.labelAppearance.Name = "labelAppearance";
      this.labelAppearance.RMAUI_UseSpecialColor = false;
      //
      // m_comboBoxLinked
      //
      this.m_comboBoxLinked.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      this.m_comboBoxLinked.AutoCompleteSource = AutoCompleteSource.ListItems;
      resources.ApplyResources(this.m_comboBoxLinked, "m_comboBoxLinked");
      this.m_comboBoxLinked.DropDownStyle = ComboBoxStyle.DropDownList;
      this.m_comboBoxLinked.FormattingEnabled = true;
      this.m_comboBoxLinked.Name = "m_comboBoxLinked";
      this.m_comboBoxLinked.SelectedValueChanged += new EventHandler(this.comboBoxLinked_SelectedValueChanged);
      //
      // labelLinked
      //
      this.labelLinked.AutoSizeMinimumWidth = true;
      resources.ApplyResources(this.labelLinked, "labelLinked");
      this.labelLinked.Name = "labelLinked";
      this.labelLinked.RMAUI_UseSpecialColor = false;
      //
      // tableLayoutPanel1
      //
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.panelAppearance, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.labelAppearance, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.rmauiSeparatorLabel1, 0, 2);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      //
      // panelAppearance
      //
      resources.ApplyResources(this.panelAppearance, "panelAppearance");
      this.panelAppearance.Controls.Add(this.radioButtonInheritAppearance);
      this.panelAppearance.Controls.Add(this.radioButtonTextOnly);
      this.panelAppearance.Controls.Add(this.radioButtonImageAndText);
      this.panelAppearance.Controls.Add(this.labelText);
      this.panelAppearance.Controls.Add(this.radioButtonImaeOnly);
      this.panelAppearance.Controls.Add(this.buttonBitmap);
      this.panelAppearance.Controls.Add(this.m_linkLabelLarge);
      this.panelAppearance.Controls.Add(this.textBoxButtonText);
      this.panelAppearance.Name = "panelAppearance";
      //
      // tableLinkToolbars
      //
      resources.ApplyResources(this.tableLinkToolbars, "tableLinkToolbars");
      this.tableLinkToolbars.Controls.Add(this.labelLinked, 0, 0);
      this.tableLinkToolbars.Controls.Add(this.m_comboBoxLinked, 0, 1);
      this.tableLinkToolbars.Name = "tableLinkToolbars";
      //
      // tabelOKCancel
      //
      resources.ApplyResources(this.tabelOKCancel, "tabelOKCancel");
      this.tabelOKCancel.Controls.Add(this.panelOkCancel, 1, 0);
      this.tabelOKCancel.Controls.Add(this.checkBoxFloatToTop, 0, 0);
      this.tabelOKCancel.Name = "tabelOKCancel";
      //
      // panelOkCancel
      //
      this.panelOkCancel.Controls.Add(this.buttonOK);
      this.panelOkCancel.Controls.Add(this.buttonCancel);
      resources.ApplyResources(this.panelOkCancel, "panelOkCancel");
      this.panelOkCancel.Name = "panelOkCancel";
      //
      // tableLayoutPanel2
      //
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.tabelOKCancel, 0, 3);
      this.tableLayoutPanel2.Controls.Add(this.tableGroupPanels, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this.tableLinkToolbars, 0, 2);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      //
      // ButtonEditor
      //
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tableLayoutPanel2);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ButtonEditor";
      this.ShowInTaskbar = false;
      this.tableGroupPanels.ResumeLayout(false);
      this.groupBoxRight.ResumeLayout(false);
      this.groupBoxRight.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      this.groupBoxLeft.ResumeLayout(false);
      this.groupBoxLeft.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.panelAppearance.ResumeLayout(false);
      this.panelAppearance.PerformLayout();
      this.tableLinkToolbars.ResumeLayout(false);
      this.tabelOKCancel.ResumeLayout(false);
      this.tabelOKCancel.PerformLayout();
      this.panelOkCancel.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
