/*
 * A colour swatch control for rendering settings that shows a colour or a "varies" state, opens a
 * colour dialog on click, offers a context menu and supports copy, paste and drag-and-drop of
 * colours and textures. It does no storage of its own: one of the SetController overloads must
 * first build a ColorButtonViewModel, which then supplies the colour, the per-object colour list,
 * the texture child slot and the undo scopes. The view model's PropertyChanged drives
 * SetControlColor, which repaints the ColorDrawable. Clipboard and drag data travel as native byte
 * buffers keyed by format ids from the native layer. Event hooks are attached in OnLoad and
 * removed in OnUnLoad, each guarded by a flag so repeated calls do nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System;
using System.Collections.Generic;
using System.Reflection;
using RDK.Utilities;
using Rhino.Display;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using RDK.DragDrop;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Render.DataSources;

namespace RDK.Controls
{
  public class ColorButton : Panel, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Shared defaults, read only by code elsewhere.
    /// </summary>
    internal static readonly Color DefaultColor = SystemColors.Control;
    internal static readonly Color DefaultTextColor = SystemColors.ControlText;
    /// <summary>
    /// Last colour seen; the Color getter overwrites it from the view model whenever a view model
    /// exists, so it only holds its own value without one.
    /// </summary>
    private Color? m_color;
    private PanelWithBorder m_outer_panel;
    private ColorButtonViewModel m_view_model;
    private ImageView m_texture_img;
    private ColorDrawable m_color_drawable;
    private bool m_use_alpha;
    /// <summary>
    /// Set while the context menu, mouse-up and app-settings handlers are attached; stops
    /// RegisterControls and UnRegisterControls from adding or removing them twice.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Texture child slot name; an empty value (the default) means no texture menu entries and no
    /// content paste.
    /// </summary>
    private string m_childslotname;
    private ColorListDialog m_color_dialog;
    /// <summary>
    /// True when the button handles colour only; every SetController overload except the first sets
    /// it to true.
    /// </summary>
    private bool m_bNoTexture;
    /// <summary>
    /// True from the start of a drag until the drop or leave; OnMouseUp checks it so a drag never
    /// also opens the colour dialog.
    /// </summary>
    private bool m_dragging;
    private TableLayout m_outer_table;
    /// <summary>
    /// Tracks whether the view model's listeners are hooked, so HookListeners and UnHookListeners
    /// are idempotent.
    /// </summary>
    private bool m_viewmodel_hook;
    /// <summary>
    /// Position of the last mouse-down on the swatch, used as the origin for the drag threshold.
    /// </summary>
    private PointF m_startLocation;
    private ColorList m_color_list;
    private Label m_varies_lb;
    private Image m_image;
    private bool m_read_only;
    private bool _dispose;
    private bool _mouse_down;

    /// <summary>
    /// Optional palette handed to the colour dialog when it opens.
    /// </summary>
    public ColorList ColorList
    {
      set
      {
        m_color_list = value;
      }
    }

    /// <summary>
    /// Only ShowColorDialog reads this flag; paste and drop paths do not check it.
    /// </summary>
    public bool ReadOnly
    {
      set
      {
        m_read_only = value;
      }
    }

    /// <summary>
    /// InitializeControls must run first because layout, drag-drop and hit testing all use the
    /// ColorDrawable it creates. The first context menu is built before any view model exists, so
    /// it holds only the picker, copy and paste items.
    /// </summary>
    public ColorButton()
    {
      m_startLocation = PointF.Empty;
      this.ID = Guid.NewGuid().ToString();
      this.Height = 24;
      this.Width = 24;
      // Windows gets a wider swatch to leave room for the drop-down arrow area (rect_arrow) that
      // opens the context menu.
      if (HostUtils.RunningOnWindows)
        this.Width = 35;
      m_childslotname = "";
      m_bNoTexture = true;
      InitializeControls();
      InitializeLayout();
      InitializeDragDrop(m_color_drawable);
      CreateContextMenu();
    }

    ~ColorButton() => Dispose(false);

    /// <summary>
    /// The _dispose flag makes a second call a no-op, so the finalizer and an explicit Dispose do
    /// not dispose the view model twice.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_dispose)
        return;
      if (m_view_model != null)
        m_view_model.Dispose();
      base.Dispose(disposing);
      _dispose = true;
    }

    public override bool Enabled
    {
      set
      {
        if (base.Enabled == value)
          return;
        base.Enabled = value;
        // Greys the outer border while disabled; the mouse enter and leave handlers skip their
        // border changes in that state.
        m_outer_panel.BorderColor = Enabled ? RdkUtilities.BorderColor_MacWin() : Colors.LightGrey;
      }
    }

    /// <summary>
    /// Binds the button to a section with an optional texture child slot. A null or empty slot name
    /// turns texture support off, which hides the texture menu entries and blocks content paste.
    /// Like every overload, it passes the current alpha flag, loads the data, subscribes to
    /// changes, repaints and rebuilds the menu, so SetUseAlpha must be called beforehand to affect
    /// the view model.
    /// </summary>
    public void SetController(
      EtoCollapsibleSection parent_section,
      string childslot_name,
      string param_name = "",
      bool no_content_with_param = false)
    {
      m_childslotname = childslot_name;
      m_bNoTexture = childslot_name == null || RdkUtilities.IsEmpty(childslot_name);
      m_view_model = new ColorButtonViewModel(parent_section, childslot_name, m_bNoTexture, false, param_name, no_content_with_param);
      m_view_model.SetUseAlpha(m_use_alpha);
      m_view_model.DisplayData();
      m_view_model.PropertyChanged += ViewModelChanged;
      SetControlColor();
      CreateContextMenu();
    }

    /// <summary>
    /// Like the slot overload, but with texture support forced off and the view model's fourth flag
    /// set, so no texture menu entries appear even though a slot name is stored.
    /// </summary>
    public void SetControllerWithColorChildSlot(
      EtoCollapsibleSection parent_section,
      string childslot_name,
      string param_name = "")
    {
      m_childslotname = childslot_name;
      m_bNoTexture = true;
      m_view_model = new ColorButtonViewModel(parent_section, childslot_name, m_bNoTexture, true, param_name, false);
      m_view_model.SetUseAlpha(m_use_alpha);
      m_view_model.DisplayData();
      m_view_model.PropertyChanged += ViewModelChanged;
      SetControlColor();
      CreateContextMenu();
    }

    public void SetController(EtoCollapsibleSection parent_section, string param_name = "")
    {
      m_bNoTexture = true;
      m_view_model = new ColorButtonViewModel(parent_section, "", m_bNoTexture, false, param_name, false);
      m_view_model.SetUseAlpha(m_use_alpha);
      m_view_model.DisplayData();
      m_view_model.PropertyChanged += ViewModelChanged;
      SetControlColor();
      CreateContextMenu();
    }

    /// <summary>
    /// Binds to a native controller pointer rather than a section; colour only.
    /// </summary>
    public void SetController(nint pController, string param_name = "")
    {
      m_bNoTexture = true;
      m_view_model = new ColorButtonViewModel(pController, "", m_bNoTexture, param_name);
      m_view_model.SetUseAlpha(m_use_alpha);
      m_view_model.DisplayData();
      m_view_model.PropertyChanged += ViewModelChanged;
      SetControlColor();
      CreateContextMenu();
    }

    /// <summary>
    /// Binds to one of the ColorButtonRenderSettingsColor kinds; colour only.
    /// </summary>
    public void SetController(EtoCollapsibleSection parent_section, ColorButtonRenderSettingsColor type)
    {
      m_bNoTexture = true;
      m_view_model = new ColorButtonViewModel(parent_section, type, m_bNoTexture);
      m_view_model.SetUseAlpha(m_use_alpha);
      m_view_model.DisplayData();
      m_view_model.PropertyChanged += ViewModelChanged;
      SetControlColor();
      CreateContextMenu();
    }

    /// <summary>
    /// Runs each time the menu opens, so item states follow the current clipboard and texture
    /// assignment without rebuilding the menu. The assign item swaps its text depending on whether
    /// a texture is already assigned.
    /// </summary>
    private void OnContextMenuOpening(object sender, EventArgs e)
    {
      foreach (Eto.Forms.MenuItem menuItem in base.ContextMenu.Items)
      {
        PasteMenuCommand pasteMenuCommand = menuItem.Command as PasteMenuCommand;
        if (pasteMenuCommand != null)
        {
          pasteMenuCommand.Enabled = PasteEnabled();
          continue;
        }

        CopyTextureMenuCommand copyc = menuItem.Command as CopyTextureMenuCommand;
        if (copyc != null)
        {
          copyc.Enabled = (m_view_model != null && m_view_model.IsTextureAssigned());
          continue;
        }

        EditTextureMenuCommand cmd1 = menuItem.Command as EditTextureMenuCommand;
        if (cmd1 != null)
        {
          cmd1.Enabled = (m_view_model!=null && m_view_model.IsTextureAssigned());
          continue;
        }

        RemoveTextureMenuCommand removemt = menuItem.Command as RemoveTextureMenuCommand;
        if (removemt != null)
        {
          removemt.Enabled =  (m_view_model != null && m_view_model.IsTextureAssigned());
          continue;
        }

        AssignTextureMenuCommand asmc = menuItem.Command as AssignTextureMenuCommand;
        if (asmc != null)
        {
          asmc.UpdateText( (m_view_model != null && m_view_model.IsTextureAssigned()));
          continue;
        }
      }
    }

    public void DisplayData() => SetControlColor();

    /// <summary>
    /// The 12x12 add-texture icon is loaded once and reused by SetControlColor as the texture
    /// marker on the swatch.
    /// </summary>
    private void InitializeControls()
    {
      m_color_drawable = new ColorDrawable();
      m_color_drawable.Size = new Size(10, 10);
      m_outer_panel = new PanelWithBorder()
      {
        Width = 30,
        BorderColor = RdkUtilities.BorderColor_MacWin()
      };
      m_varies_lb = new Label()
      {
        Text = Localization.LocalizeString("varies", 1606),
        TextAlignment = TextAlignment.Center
      };
      m_image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_MaterialPanelAddTextureSvg, new Size(12, 12));
      m_texture_img = new ImageView()
      {
        Visible = false,
        Image = m_image
      };
    }

    /// <summary>
    /// On Windows the swatch fills a single table cell. On macOS it sits inside a padded table
    /// inside the bordered outer panel inside a transparent table. On any other host con stays null
    /// and the panel has no content.
    /// </summary>
    private void InitializeLayout()
    {
      Control con = null;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        con = new TableLayout()
        {
          Rows = {
            new TableRow(new TableCell(this.m_color_drawable, true))
          }
        };
      }

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        this.m_outer_table = new TableLayout()
        {
          Padding = (Padding) (Rhino.Runtime.HostUtils.RunningOnOSX ? 3 : 2),
          BackgroundColor = SystemColors.WindowBackground,
          Rows = {
            new TableRow(new TableCell[1]
            {
              (TableCell) this.m_color_drawable
            })
          }
        };
        this.m_outer_panel.Content = this.m_outer_table;
        con = ((Control) new TableLayout()
        {
          BackgroundColor = Colors.Transparent,
          Rows = {
            new TableRow(new TableCell(this.m_outer_panel, false))
          }
        });
      }
      this.Content = con;
    }

    private void InitializeDragDrop(Control con)
    {
      // Drag start is detected on the drawable, while drop targeting is handled on the whole
      // panel.
      AllowDrop = true;

      con.MouseDown += (sender, e) =>
      {
        m_dragging = false;
        m_startLocation = e.Location;
      };
      // A drag starts only with the primary button held and after moving at least DragOffset from
      // the mouse-down point. If the texture slot has children, the texture content is dragged;
      // otherwise, or if that data object cannot be built, the colour data is dragged.
      con.MouseMove += (sender, e) =>
      {
        if (e.Buttons == MouseButtons.Primary && 
        m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset) {
          if (m_view_model == null)
          {
            return;
          }

          RdkContentChildSlot csp = this.m_view_model.ContentChildSlotReader;
          bool bcontentdrop = false;
          if (csp != null)
          {
            Rhino.Render.RenderContentCollection ccollection = csp.GetChildList();
            if (ccollection.Count() > 0)
            {
              DataObject data_texture = CreateDataObjectTexture();
              if (data_texture != null)
              {
                DoDragDrop(data_texture, DragEffects.All);
                e.Handled = true;
                bcontentdrop = true;
              }
            }
          }

          if (bcontentdrop == false)
          {
            DataObject data = CreateDataObject();
            if (data != null)
            {
              DoDragDrop(data, DragEffects.All);
              e.Handled = true;
              bcontentdrop = true;
            }
          }
        }
      };

      // Maps modifiers to a drag effect: on Windows Ctrl means copy and Alt means link, on macOS
      // Alt means copy and Ctrl means link, and no modifier means move. A combination such as
      // Ctrl+Alt matches none of these equality tests and leaves the effect as the platform set
      // it.
      DragEnter += (sender, e) =>
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (e.Modifiers == Keys.None)
        {
          e.Effects = DragEffects.Move;
        }
        m_dragging = true;
      };

      // Same modifier mapping as DragEnter; clears m_dragging because the pointer has left this
      // control.
      DragLeave += (sender, e) =>
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (e.Modifiers == Keys.None)
        {
          e.Effects = DragEffects.Move;
        }
        m_dragging = false;
      };

      DragOver += (sender, e) =>
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (e.Modifiers == Keys.Alt)
          {
            e.Effects = DragEffects.Copy;
          }
          if (e.Modifiers == Keys.Control)
          {
            e.Effects = DragEffects.Link;
          }
        }
        if (e.Modifiers == Keys.None)
        {
          e.Effects = DragEffects.Move;
        }
      };

      // Drops from this same button are ignored by comparing IDs, which are unique per instance
      // because each gets a fresh Guid. Every offered format is copied into a
      // DragDropDataCollection, and the operation comes from the same platform modifier mapping as
      // DragEnter. Colour data is tried first, then render content, both inside one undo scope so
      // a drop undoes in a single step. Only a Move notifies the source, so it can clear what was
      // moved out.
      DragDrop += (sender, e) =>
      {
        m_dragging = false;
        if (e.Data!=null) 
        {
          if (m_view_model == null)
          {
            return;
          }


          SubNodeCtrl subnodectrl = e.Source as SubNodeCtrl;
          ColorButton colorbtn = e.Source as ColorButton;
          ColorButton sorcecolorbtn = e.Source as ColorButton;
          // Returning here also skips NotifyDropCompleted, so the source never removes its own
          // colour on a self-drop.
          if (sorcecolorbtn != null && this.ID.Equals(sorcecolorbtn.ID))
            return;


          DragDropDataCollection dataCollection = new DragDropDataCollection();
          string[] formats = e.Data.Types;
          foreach (string f in formats)
          {
            byte[] buffer = e.Data.GetData(f);
            if (buffer != null)
            {
              DragDropData data = new DragDropData( f, buffer, buffer.Length);
              dataCollection.Append( data);
            }
          }
          RDK.DragDrop.DragDrop.DragOperation op = RDK.DragDrop.DragDrop.DragOperation.Move;
          if (Rhino.Runtime.HostUtils.RunningOnWindows)
          {
            if (e.Modifiers == Keys.Control)
            {
              op = RDK.DragDrop.DragDrop.DragOperation.Copy;
            }
            if (e.Modifiers == Keys.Alt)
            {
              op = RDK.DragDrop.DragDrop.DragOperation.Link;
            }
          }
          if (Rhino.Runtime.HostUtils.RunningOnOSX)
          {
            if (e.Modifiers == Keys.Alt)
            {
              op = RDK.DragDrop.DragDrop.DragOperation.Copy;
            }
            if (e.Modifiers == Keys.Control)
            {
              op = RDK.DragDrop.DragDrop.DragOperation.Link;
            }
          }

          using (m_view_model.NewUndoHelper(Localization.LocalizeString("Content dropped", 782))){
            bool bcolor = m_view_model.DropColor(dataCollection);
            if (bcolor)
            {
              if (op == RDK.DragDrop.DragDrop.DragOperation.Move)
              {
                if (colorbtn != null)
                {
                  colorbtn.NotifyDropCompleted(op);
                }
              }
            }
            else
            {
              bcolor = m_view_model.DropContents(dataCollection, op);
              if (bcolor)
              {
                if (op == RDK.DragDrop.DragDrop.DragOperation.Move)
                {
                  // A sub-node source takes priority over a ColorButton source when reporting a
                  // content move.
                  if (subnodectrl != null)
                  {
                    subnodectrl.NotifyDropCompleted(op);
                  }
                  else if (colorbtn!=null)
                  {
                    colorbtn.NotifyDropCompletedContent(op);
                  }
                }
              }
            }
          }
        }
      };
    }

    /// <summary>
    /// Called by the target button after this button's colour was moved away; the view model
    /// decides what to clear.
    /// </summary>
    public void NotifyDropCompleted(RDK.DragDrop.DragDrop.DragOperation operation)
    {
      if (m_view_model != null)
      {
        m_view_model.NotifyDropCompleted(operation);
      }
    }
    public void NotifyDropCompletedContent(RDK.DragDrop.DragDrop.DragOperation operation)
    {
      if (m_view_model != null)
      {
        m_view_model.NotifyDropCompletedContent(operation);
      }
    }

    /// <summary>
    /// Handlers are attached on load and detached on unload, so a control that is unloaded and
    /// loaded again does not stay subscribed to the app-wide settings event.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      RegisterControls();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnRegisterControls();
    }

    /// <summary>
    /// Safe to call before a controller is set: the flag is still set, but nothing is hooked, so a
    /// later call does not hook the new view model either.
    /// </summary>
    public void HookListeners()
    {
      if (m_viewmodel_hook)
        return;
      this.m_view_model?.HookListeners();
      m_viewmodel_hook = true;
    }

    public void UnHookListeners()
    {
      if (!m_viewmodel_hook)
        return;
      this.m_view_model?.UnHookListeners();
      m_viewmodel_hook = false;
    }

    /// <summary>
    /// Affects view models created after this call, colour conversion in PasteColor and whether the
    /// dialog allows alpha.
    /// </summary>
    public void SetUseAlpha(bool bAlpha)
    {
      m_use_alpha = bAlpha;
    }

    /// <summary>
    /// Does nothing while Color is null, for example when the selection's colours vary. The Eto
    /// colour's float channels are packed into a Color4f, turned into native drag items and placed
    /// on the clipboard.
    /// </summary>
    public void CopyColor()
    {
      CPIDD_DragItems cpidd_DragItems = new CPIDD_DragItems();
      if (cpidd_DragItems == null || !Color.HasValue)
        return;
      Color val = Color.Value;
      Color4f value = new Color4f((float)val.R, (float)val.G, (float)val.B, (float)val.A);
      UnsafeNativeMethods.RdkGetColorDragItems(ref value, true, cpidd_DragItems.CppPointer);
      UnsafeNativeMethods.CPIDD_SetItemsToClipboard(cpidd_DragItems.CppPointer);
    }

    /// <summary>
    /// Puts the assigned texture content on the clipboard; returns silently without a view model, a
    /// child slot or children.
    /// </summary>
    public void CopyTexture()
    {
      if (m_view_model == null)
        return;
      RdkContentChildSlot contentChildSlotReader = this.m_view_model.ContentChildSlotReader;
      if (contentChildSlotReader == null)
        return;
      Rhino.Render.RenderContentCollection childList = contentChildSlotReader.GetChildList();
      if (childList == null || childList.Count() == 0)
        return;
      using (CPIDD_DragItems cpiddDragItems = new CPIDD_DragItems())
      {
        cpiddDragItems.Add((CPIDD_DragItem)new ContentDragItem(childList));
        UnsafeNativeMethods.CPIDD_SetItemsToClipboard(cpiddDragItems.CppPointer);
      }
    }

    /// <summary>
    /// Native clipboard format id for colour data; the StringWrapper starts empty and is filled by
    /// the native call.
    /// </summary>
    private string ColorDataId
    {
      get
      {
        string empty = string.Empty;
        using (StringWrapper stringWrapper = new StringWrapper(empty))
        {
          UnsafeNativeMethods.CPIDD_GetColorDataId(stringWrapper.NonConstPointer);
          return stringWrapper.ToString();
        }
      }
    }

    private string RenderContentDataId
    {
      get
      {
        string empty = string.Empty;
        using (StringWrapper stringWrapper = new StringWrapper(empty))
        {
          UnsafeNativeMethods.CPIDD_GetRenderContentDataId(stringWrapper.NonConstPointer);
          return stringWrapper.ToString();
        }
      }
    }

    /// <summary>
    /// True when the clipboard holds any data under the colour format id; the byte count is not
    /// checked.
    /// </summary>
    public bool PasteColorEnabled()
    {
      using (StringWrapper stringWrapper = new StringWrapper(ColorDataId))
      {
        using (ClassArrayString classArrayString = new ClassArrayString())
        {
          long bytes = 0;
          IntPtr dataFromClipboard = UnsafeNativeMethods.CPIDD_GetDataFromClipboard(stringWrapper.ConstPointer, ref bytes);
          if (dataFromClipboard != IntPtr.Zero)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Content paste needs texture support, a view model, a slot name, an unlocked child and
    /// render-content data on the clipboard.
    /// </summary>
    public bool PasteContentEnabled()
    {
      if (m_bNoTexture || m_view_model==null || string.IsNullOrEmpty(m_childslotname))
        return false;

      if (m_view_model.IsChildLocked())
        return false;

      using (StringWrapper stringWrapper = new StringWrapper(RenderContentDataId))
      {
        long bytes = 0;
        IntPtr dataFromClipboard = UnsafeNativeMethods.CPIDD_GetDataFromClipboard(stringWrapper.ConstPointer, ref bytes);
        return dataFromClipboard != IntPtr.Zero;
      }
    }

    public bool PasteEnabled()
    {
      return (PasteColorEnabled() || PasteContentEnabled());
    }

    /// <summary>
    /// Colour data wins when the clipboard holds both kinds.
    /// </summary>
    public void Paste()
    {
      if (PasteColorEnabled())
      {
        PasteColor();
        return;
      }
      if (PasteContentEnabled())
      {
        PasteContent();
      }
    }

    /// <summary>
    /// Copies the native clipboard buffer into a managed array, wraps it under the render-content
    /// id and drops it as a Copy inside one undo scope. Returns false without a view model, with no
    /// data, or with a zero byte count.
    /// </summary>
    public bool PasteContent()
    {
      if (m_view_model == null)
        return false;
      using (StringWrapper stringWrapper = new StringWrapper(RenderContentDataId))
      {
        long bytes = 0;
        IntPtr dataFromClipboard = UnsafeNativeMethods.CPIDD_GetDataFromClipboard(stringWrapper.ConstPointer, ref bytes);
        if (dataFromClipboard != IntPtr.Zero && bytes > 0)
        {
          byte[] destination = new byte[bytes];
          System.Runtime.InteropServices.Marshal.Copy(dataFromClipboard, destination, 0, (int)bytes);
          using (DragDropDataCollection dataCollection = new DragDropDataCollection())
          {
            DragDropData data = new DragDropData(RenderContentDataId, destination, (int)bytes);
            dataCollection.Append(data);
            using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Content dropped", 782)))
            {
              return m_view_model.DropContents(dataCollection, RDK.DragDrop.DragDrop.DragOperation.Copy);
            }
          }
        }
        return false;
      }
    }

    /// <summary>
    /// The native layer turns the clipboard data into XML strings. From each one the first child
    /// element's text is read as a hex colour and applied inside its own undo bracket, so with
    /// several strings the last one wins.
    /// </summary>
    public void PasteColor()
    {
      using (StringWrapper stringWrapper = new StringWrapper(ColorDataId))
      {
        using (ClassArrayString classArrayString = new ClassArrayString())
        {
          long bytes = 0;
          IntPtr dataFromClipboard = UnsafeNativeMethods.CPIDD_GetDataFromClipboard(stringWrapper.ConstPointer, ref bytes);
          if (dataFromClipboard != IntPtr.Zero)
          {
            IntPtr ptrString = classArrayString.NonConstPointer();
            UnsafeNativeMethods.RdkGetText_Colors(dataFromClipboard, ptrString);
            string[] xmlTexts = classArrayString.ToArray();
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            // A null resolver keeps LoadXml from fetching any external resources referenced by the
            // clipboard XML.
            xmlDocument.XmlResolver = null;
            foreach (string xmlcontet in xmlTexts)
            {
              xmlDocument.LoadXml(xmlcontet);
              System.Xml.XmlElement xmlElement = xmlDocument.DocumentElement;
              System.Xml.XmlNode v = xmlElement.FirstChild;
              if (v!=null)
              {
                string hexString = v.InnerText;
                hexString = hexString.Replace("0x", "");
                string colorString;
                // Eight hex digits keep the first pair and reverse the other three: "11223344"
                // becomes "11443322". Otherwise the first three pairs are reversed: "112233"
                // becomes "332211".
                if (hexString.Length == 8)
                {
                  string onestr = hexString.Substring(0, 2);
                  string twostr = hexString.Substring(2, 2);
                  string threestr = hexString.Substring(4, 2);
                  string fourstr = hexString.Substring(6, 2);
                  colorString = onestr + fourstr + threestr + twostr;
                }
                else
                {
                  string onestr = hexString.Substring(0, 2);
                  string twostr = hexString.Substring(2, 2);
                  string threestr = hexString.Substring(4, 2);
                  colorString = threestr + twostr + onestr;
                }
                System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml("#" + colorString);
                if (m_view_model != null)
                  m_view_model.StartUndo();
                // Setting Color pushes the value into the view model and repaints; m_use_alpha
                // decides whether alpha is kept.
                Color = RdkUtilities.ConvertToEtoColor(color, m_use_alpha);
                if (m_view_model != null)
                  m_view_model.EndUndo();
              }
            }
          }
        }
      }
    }

    private void RegisterControls()
    {
      if (m_control_hook)
        return;
      base.ContextMenu.Opening += OnContextMenuOpening;
      this.m_color_drawable.MouseUp += OnMouseUp;
      if (HostUtils.RunningOnWindows)
        RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
      m_control_hook = true;
    }

    private void UnRegisterControls()
    {
      if (!m_control_hook)
        return;
      base.ContextMenu.Opening -= OnContextMenuOpening;
      this.m_color_drawable.MouseUp -= OnMouseUp;
      if (HostUtils.RunningOnWindows)
        RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;
      m_control_hook = false;
    }

    /// <summary>
    /// Windows only; follows the application's normal-border paint colour and writes it only when
    /// it differs.
    /// </summary>
    private void OnAppSettingsChanged(object sender, EventArgs e)
    {
      Eto.Drawing.Color color = ((System.Drawing.Color)AppearanceSettings.GetPaintColor(PaintColor.NormalBorder)).ToEto();
      if (!(m_color_drawable.BorderColor != color))
        return;
      m_color_drawable.BorderColor = color;
    }

    /// <summary>
    /// The getter refreshes m_color from the view model each time, so it reflects changes made
    /// elsewhere. The setter updates the view model only when the value differs and raises
    /// "ColorChanged" only then, but always repaints and raises the Color change.
    /// </summary>
    public Color? Color
    {
      get
      {
        if (m_view_model != null)
        {
          m_color = m_view_model.Color;
        }
        return m_color;
      }
      set
      {
        m_color = value;
        if (m_view_model != null)
        {
          if (!m_view_model.Color.Equals(m_color))
          {
            m_view_model.Color = m_color;
            OnPropertyChanged("ColorChanged");
          }
        }
        SetControlColor();
        OnPropertyChanged(nameof(Color));
      }
    }

    /// <summary>
    /// One entry per selected object; without a view model the getter returns a new empty list and
    /// the setter is ignored.
    /// </summary>
    public List<Color> AllColorsInSelection
    {
      get => m_view_model != null ? m_view_model.Colors : new List<Color>();
      set
      {
        if (m_view_model == null)
          return;
        m_view_model.Colors = value;
      }
    }

    /// <summary>
    /// Raises a notification named after this method, so listeners can tell a view model refresh
    /// from a direct Color set.
    /// </summary>
    public void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      SetControlColor();
      OnPropertyChanged(nameof(ViewModelChanged));
    }

    /// <summary>
    /// Shows the texture icon when the view model has render content. A colour paints the
    /// background; a null colour with more than one entry in the selection list shows the varies
    /// state; a null colour with one or no entries leaves the previous background in place. Skips
    /// everything once the drawable is disposed.
    /// </summary>
    private void SetControlColor()
    {
      if (m_color_drawable.IsDisposed)
        return;
      if (m_view_model !=  null && m_view_model.RenderContent != null ) 
      {
        this.m_color_drawable.Image = this.m_image;
      }
      else
      {
        this.m_color_drawable.Image = null;
      }

      m_color_drawable.Varies = false;
      if (Color.HasValue)
      {
        m_color_drawable.BackgroundColor = Color.Value;
        m_color_drawable.Varies = false;
      }
      else
      {
        if (!(AllColorsInSelection?.Count > 1))
          return;
        m_color_drawable.Varies = true;
      }
    }

    private void OnContextMenu(object sender, EventArgs e) => ShowContextMenu(sender);

    /// <summary>
    /// A primary click that was pressed on this control and did not become a drag opens the colour
    /// dialog, or on Windows the context menu when released over the arrow area. The drag origin is
    /// reset after every release.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      if (!m_dragging && e.Buttons == MouseButtons.Primary && this._mouse_down)
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows && m_color_drawable.rect_arrow.Contains(e.Location)) 
        {
          e.Handled = true;
          OnContextMenu(this, new EventArgs());
          return;
        }
        else 
        {
          ShowColorDialog(sender);
          _mouse_down = false;
        }
      }
      m_startLocation = PointF.Empty;
    }

    /// <summary>
    /// On macOS a secondary press opens the context menu right away and clears _mouse_down, so the
    /// matching release does not also open the dialog.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      this._mouse_down = true;
      if (!Rhino.Runtime.HostUtils.RunningOnOSX || e.Buttons != MouseButtons.Alternate)
        return;
      this._mouse_down = false;
      e.Handled = true;
      OnContextMenu(this, new EventArgs());
    }

    /// <summary>
    /// Windows only: lights the arrow area while the pointer is over it.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (!this.Enabled || !Rhino.Runtime.HostUtils.RunningOnWindows)
        return;
      if (m_color_drawable.rect_arrow.Contains(e.Location))
      {
        m_color_drawable.ButtonColor = RdkUtilities.HotBackgroundColor();
      }
      else 
      {
        m_color_drawable.ButtonColor = Colors.Transparent;
      }
    }

    /// <summary>
    /// On Windows the swatch border takes the selected colour and the arrow area lights up if the
    /// pointer enters over it; on macOS both the swatch and outer borders take the hot colour.
    /// </summary>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      if (!this.Enabled)
        return;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_color_drawable.BorderColor = RdkUtilities.SelectedBackgroundColor();

        if (m_color_drawable.rect_arrow.Contains(e.Location))
        {
          m_color_drawable.ButtonColor = RdkUtilities.HotBackgroundColor();
        }
        else
        {
          m_color_drawable.ButtonColor = Colors.Transparent;
        }
      }
      if (!Rhino.Runtime.HostUtils.RunningOnOSX)
        return;
      m_color_drawable.BorderColor = RdkUtilities.HotBorderColor_MacWin();
      m_outer_panel.BorderColor = RdkUtilities.HotBorderColor_MacWin();
    }

    /// <summary>
    /// Restores the borders set in OnMouseEnter; on macOS only the outer panel border is reset.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      if (!this.Enabled)
        return;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        m_color_drawable.BorderColor = RdkUtilities.BorderColor_MacWin();
         m_color_drawable.ButtonColor = Colors.Transparent;
      }
      else
      {
        if (!Rhino.Runtime.HostUtils.RunningOnOSX)
          return;
        m_outer_panel.BorderColor = RdkUtilities.BorderColor_MacWin();
      }
    }

    /// <summary>
    /// These forward to the view model and do nothing before a controller is set.
    /// </summary>
    public void ExecuteChangeTask()
    {
      this.m_view_model?.ExecuteChangeTask();
    }

    public void EditContent()
    {
        this.m_view_model?.EditContent();
    }

    public void RemoveContent()
    {
      this.m_view_model?.RemoveContent();
    }


    /// <summary>
    /// Rebuilds the whole menu from scratch: colour picker, copy, copy texture when a slot is
    /// bound, and paste. With a texture slot it adds edit, and unless the child is locked also
    /// assign and remove. Edit, copy texture and remove start disabled when no texture is assigned.
    /// </summary>
    private void CreateContextMenu()
    {
      if (ContextMenu == null)
        ContextMenu = new ContextMenu();
      ContextMenu contextMenu = ContextMenu;
      contextMenu.Items.Clear();
      contextMenu.Items.Add(new ColorPickerMenuCommand(this));
      contextMenu.Items.AddSeparator();
      contextMenu.Items.Add(new CopyMenuCommand(this));
      if (!m_bNoTexture && m_view_model != null && !string.IsNullOrEmpty(m_childslotname))
      {
        CopyTextureMenuCommand copyc = new CopyTextureMenuCommand(this)
        {
          Enabled = m_view_model.IsTextureAssigned()
        };
        contextMenu.Items.Add(copyc);
      }
      contextMenu.Items.Add(new PasteMenuCommand(this));
      if(!m_bNoTexture && !m_childslotname.Equals(string.Empty))
      {
        bool bislock = m_view_model.IsChildLocked();
        bool bassign = m_view_model.IsTextureAssigned();
        if (!bislock)
        {
          contextMenu.Items.AddSeparator();
          contextMenu.Items.Add(new AssignTextureMenuCommand(this, bassign));
        }
        EditTextureMenuCommand cmd1 = new EditTextureMenuCommand(this)
        {
          Enabled = bassign
        };
        contextMenu.Items.Add(cmd1);
        if (!bislock)
        {
          RemoveTextureMenuCommand removemt = new RemoveTextureMenuCommand(this)
          {
            Enabled = bassign
          };
          contextMenu.Items.Add(removemt);
        }
      }
      ContextMenu = contextMenu;
    }

    /// <summary>
    /// Rebuilding first makes the lock and assignment state current before the menu is shown.
    /// </summary>
    protected void ShowContextMenu(object sender)
    {
      CreateContextMenu();
      base.ContextMenu.Show();
    }

    /// <summary>
    /// Reflection finds the Color property on the runtime type and returns early unless it has both
    /// a getter and a setter. The dialog opens on the current colour, or white when it varies, and
    /// every live change goes through that setter, so the swatch and view model update while
    /// picking. All changes sit inside one undo bracket, closed in the finally block even if the
    /// dialog throws. On a cancel-like result after starting from a varying colour, the saved
    /// per-object colours are written back.
    /// </summary>
    public void ShowColorDialog(object sender)
    {
      if (m_read_only)
        return;

      PropertyInfo property = ( base.GetType()).GetProperty(nameof (Color));
      MethodInfo colorGetter = property?.GetGetMethod();
      MethodInfo colorSetter = property?.GetSetMethod();
      if (colorGetter == null || colorSetter == null)
        return;
      bool bNullvalue = !Color.HasValue;
      Color colorValue = bNullvalue ? Colors.White : Color.Value;
      List<Color> colorListValue = new List<Color>();
      if (bNullvalue)
      {
        colorListValue = AllColorsInSelection;
      }
      m_color_dialog = new ColorListDialog(){Color = colorValue};
      if (m_color_list != null)
        m_color_dialog.ColorList = m_color_list;
      m_color_dialog.ColorChanged += (colorChangedSender, args) => colorSetter.Invoke(this, new object[1]
      {
        m_color_dialog.Color
      });
      if (m_use_alpha)
        m_color_dialog.AllowAlpha = true;
    
      try
      {
        if (m_view_model != null)
          m_view_model.StartUndo();
        DialogResult dialogResult = m_color_dialog.ShowDialog(null);
        if (dialogResult == DialogResult.None || dialogResult == DialogResult.Cancel || dialogResult == DialogResult.No || dialogResult == DialogResult.Ignore)
        {
          if (bNullvalue)
            AllColorsInSelection = colorListValue;
        }
      }
      finally
      {
          if (m_view_model != null)
            m_view_model.EndUndo();
      }      
    }

    /// <summary>
    /// CallerMemberName fills in the calling member's name when no name is passed.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string memberName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    /// <summary>
    /// Builds the colour drag payload with each buffer stored under its own data id; returns null
    /// without a view model or data. Sets m_dragging so the release that ends the drag does not
    /// open the dialog.
    /// </summary>
    private DataObject CreateDataObject()
    {
      if (m_view_model == null)
        return null;
      DataObject dataObject = new DataObject { Text="test" };
      DragDropDataCollection dataCollection = m_view_model.DragDropColorDataCollection;
      if (dataCollection == null)
        return null;
      for (int itemindex = 0; itemindex < dataCollection.Count(); itemindex++)
      {
        DragDropData data = dataCollection.At(itemindex);
        dataObject.SetData(data.Buffer(), data.DataId());
      }
      m_dragging = true;
      return dataObject;
    }

    /// <summary>
    /// Same as CreateDataObject, but uses the render-content collection used for texture drags.
    /// </summary>
    private DataObject CreateDataObjectTexture()
    {
      if (m_view_model == null)
        return null;
      DataObject dataObject = new DataObject { Text = "test" };
      DragDropDataCollection dataCollection = m_view_model.DragDropDataCollection;
      if (dataCollection == null)
        return null;
      for (int itemindex = 0; itemindex < dataCollection.Count(); itemindex++)
      {
        DragDropData data = dataCollection.At(itemindex);
        dataObject.SetData(data.Buffer(), data.DataId());
      }
      m_dragging = true;
      return dataObject;
    }
  }

}
