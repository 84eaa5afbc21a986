/*
 * Lets the user pick which document layers should use one render material, the one whose id is
 * given to the constructor. DisplayData walks the layer table into a tree of CustomLayerGridItem
 * rows. Top-level layers are sorted by SortIndex and their children are nested recursively, and a
 * row's Assign box starts checked when the layer already uses that material. Toggling a box only
 * changes the row's preview colour and material name through LayerItemPropertyChanged. The
 * document is untouched until OK, when ApplyDataChange walks the same tree and assigns or clears
 * the layer materials.
 */
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using RDK.Utilities;

namespace RDK.Panels.Layers
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// PanelId reads this attribute back through typeof(...).GUID, so changing the value changes the
  /// id the dialog is known by.
  /// </summary>
  [Guid ("5BC86096-F854-43EF-B81A-D344A150807C")]
  class ChooseLayersDlg : RdkDialog
  {
    /// <summary>
    /// Stays null when the parameterless constructor is used, in which case ApplyDataChange returns
    /// without doing anything.
    /// </summary>
    private readonly RhinoDoc m_doc;
    /// <summary>
    /// Id of the render content this dialog assigns; rows are checked by comparing each layer's
    /// material id against it.
    /// </summary>
    private readonly Guid m_instance_uuid;

    private TreeGridView m_grid;
    private Panel m_panel;
    /// <summary>
    /// Holds the top-level rows built by DisplayData; ApplyDataChange reads the checkboxes back
    /// from it, so it must be the same collection the grid shows.
    /// </summary>
    private TreeGridItemCollection m_collection;
    const int PaddingBetweenControls = 5;
    private const int AssignColumnWidth = 80;
    private const int MaterialNameColumnWidth = 80;
    private const int NameColumnWidth = 80;

    /// <summary>
    /// The unique ID for this panel.
    /// </summary>
    public static Guid PanelId => typeof(ChooseLayersDlg).GUID;


    /// <summary>
    /// Builds the controls and layout but loads no rows, so the grid stays empty and m_collection
    /// stays null.
    /// </summary>
    public ChooseLayersDlg ()
    {
      InitializeComponents ();

      InitializeLayout ();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// InitializeComponents creates the grid and buttons that InitializeLayout places and
    /// DisplayData fills, so the three calls must stay in this order.
    /// </summary>
    public ChooseLayersDlg (RhinoDoc doc, Guid instance_uuid)
    {

      m_doc = doc;
      m_instance_uuid = instance_uuid;

      InitializeComponents ();

      InitializeLayout ();

      DisplayData ();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region Dialog Component Initialization
    private void InitializeComponents ()
    {
      this.WindowState = WindowState.Normal;
      Title = Localization.LocalizeString ("Choose Layers", 43);

      // set up buttons and events
      Icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet (Rhino.Resources.ResourceIds.Layer, new Size (32, 32));

      Resizable = true;
      // The dialog result stays false unless OnOkClick closes with true.
      Result = false;
      MinimumSize = new Size (260, 260);

      var ok_button = new Button ();
      // Windows shows "OK" and other platforms show "Apply"; both labels run the same OnOkClick.
      ok_button.Text = HostUtils.RunningOnWindows ? Localization.LocalizeString ("OK", 2009) : Localization.LocalizeString ("Apply", 2010);
      DefaultButton = ok_button;

      var cancel_button = new Button ();
      cancel_button.Text = Localization.LocalizeString ("Cancel", 2011);
      AbortButton = cancel_button;

      m_panel = new Panel ();
      CreateGrid ();
    }

    private void CreateGrid ()
    {
      m_grid = new TreeGridView ();
      // Of the bound row properties only Checked raises PropertyChanged, so edits in this column
      // are the ones that update the row's material preview.
      var assign_column = new GridColumn ()
      {
        DataCell = new CheckBoxCell { Binding = Binding.Property ((CustomLayerGridItem r) => r.Checked) },
        HeaderText = Localization.LocalizeString ("Assign", 2241),
        Width = AssignColumnWidth,
        Editable = true,
        Sortable = true,
        AutoSize = true
      };

      var name_column = new GridColumn ()
      {
        DataCell = new TextBoxCell { Binding = Binding.Property ((CustomLayerGridItem r) => r.Name) },
        HeaderText = Localization.LocalizeString ("Name", 70),
        Width = NameColumnWidth,
        Editable = true,
        Sortable = true,
        AutoSize = true
      };

      var layer_column = new GridColumn()
      {
        DataCell = new ColorCell(ColorCell.CellStyle.Box),
        HeaderText = Localization.LocalizeString("Layer Color", 2242),
        Width = 50
      };

      var material_column = new GridColumn()
      {
        DataCell = new ColorCell(ColorCell.CellStyle.Circle),
        HeaderText = Localization.LocalizeString("Material Color", 2243),
        Width = 50
      };

      var material_name_column = new GridColumn ()
      {
        DataCell = new TextBoxCell { Binding = Binding.Property ((CustomLayerGridItem r) => r.MaterialName) },
        HeaderText = Localization.LocalizeString ("Material Name", 2244),
        Width = MaterialNameColumnWidth,
        Editable = true,
        Sortable = true,
        AutoSize = true
      };

      m_grid.Columns.Add (assign_column);
      m_grid.Columns.Add (name_column);
      m_grid.Columns.Add (layer_column);
      m_grid.Columns.Add (material_column);
      m_grid.Columns.Add (material_name_column);
    }

    private void InitializeLayout ()
    {
      //Set up buttons
      var button_layout = new TableLayout ()
      {
        Spacing = new Size (PaddingBetweenControls, PaddingBetweenControls)
      };

      // The empty scaling cell takes all spare width and pushes the buttons to the right; Windows
      // puts the default button first, other platforms put it last.
      if (HostUtils.RunningOnWindows)
      {
        button_layout.Rows.Add (new TableRow (
          new TableCell (null, true),
          DefaultButton,
          AbortButton
        ));
      }
      else
      {
        button_layout.Rows.Add (new TableRow (
          new TableCell (null, true),
          AbortButton,
          DefaultButton
        ));
      }

      //Set up Options Panel
      m_panel.Content = m_grid;

      var options_panel_layout = new TableLayout ();
      options_panel_layout.Rows.Add (new TableRow (
        m_panel
      ));


      //Set up Dialog
      Content = new TableLayout
      {
        Padding = new Padding (10),
        Spacing = new Size (PaddingBetweenControls, PaddingBetweenControls),
        Rows =
          {
            new TableRow // Main row for form contents
            {
              // Only this row scales, so resizing the dialog grows the grid while the button row
              // keeps its natural height.
              ScaleHeight = true,
              Cells =
              {
                options_panel_layout
              }
            },
            new TableRow // Button row
            {
              Cells =
              {
                button_layout
              }
            }
          }
      };
    }

    /// <summary>
    /// Only undeleted layers with no parent become top-level rows; their descendants are attached
    /// under them through AddChild.
    /// </summary>
    private void DisplayData ()
    {
      m_collection = new TreeGridItemCollection ();
      List<Layer> parent_layers = new List<Layer> ();

      foreach (var layer in m_doc.Layers)
      {
        if (!layer.IsDeleted && layer.ParentLayer (true) == null)
        {
          parent_layers.Add (layer);
        }
      }

      LayerComparer layer_comparer = new LayerComparer ();
      // Top-level rows follow the layers' SortIndex, e.g. indices 3, 1, 2 appear as 1, 2, 3;
      // children keep the order GetChildren returns them in.
      parent_layers.Sort (layer_comparer);

      foreach (Layer layer in parent_layers)
      {
        CustomLayerGridItem item = GetData (layer);
        var children_layers = layer.GetChildren ();
        if (children_layers != null)
        {
          foreach (var child in children_layers)
          {
            AddChild (item, child);
          }
        }
        // The row is added only after its whole subtree has been built.
        m_collection.Add (item);
      }

      m_grid.DataStore = m_collection;
    }

    /// <summary>
    /// Creates one row for a layer, expanded by default, filled from the layer's name, id, colour
    /// and current render material.
    /// </summary>
    private CustomLayerGridItem GetData (Layer layer)
    {
      CustomLayerGridItem grid_item = new CustomLayerGridItem ();
      grid_item.Name = layer.Name;
      grid_item.Id = layer.Id;
      grid_item.Expanded = true;
      RenderMaterial material = layer.RenderMaterial;
      if (material != null)
      {
        // Textures are not generated for this conversion; only PreviewColor is read from the
        // result.
        Material mat = material.ToMaterial (RenderTexture.TextureGeneration.Skip);
        if (mat != null)
        {
          grid_item.MaterialColorValue =
            RdkUtilities.ConvertToEtoColor (mat.PreviewColor, false);
        }

        // A row starts checked only when the layer's current material is this dialog's instance; a
        // layer with a different material shows that material's name and colour, unchecked.
        grid_item.Checked = material.Id == m_instance_uuid;

        grid_item.MaterialName = material.Name;
      }
      else
      {
        // A layer with no material gets a white swatch, an empty name and an unchecked box.
        grid_item.MaterialColorValue = Eto.Drawing.Colors.White;
        grid_item.Checked = false;
        grid_item.MaterialName = "";
      }


      grid_item.LayerColorValue = RdkUtilities.ConvertToEtoColor (layer.Color, false);
      // Subscribed last, so the initial Checked and colour assignments above do not run the
      // handler.
      grid_item.PropertyChanged += LayerItemPropertyChanged;
      return grid_item;
    }

    /// <summary>
    /// Recurses depth-first; each child row is attached to its parent's Children before its own
    /// children are added, so the tree mirrors the layer hierarchy at any depth.
    /// </summary>
    private void AddChild (CustomLayerGridItem parent, Layer child)
    {
      if (child == null)
      {
        return;
      }

      var item = GetData (child);
      parent.Children.Add (item);

      var children = child.GetChildren ();
      if (children != null)
      {
        foreach (var o in children)
        {
          AddChild (item, o);
        }
      }
    }

    /// <summary>
    /// Keeps a row's preview in step with its checkbox without touching the document. Other
    /// property names, including MaterialColorValue raised by the assignments below, are ignored,
    /// so the handler does not re-enter itself.
    /// </summary>
    private void LayerItemPropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      CustomLayerGridItem changed_item = (CustomLayerGridItem)sender;
      if (e.PropertyName.Equals ("Checked"))
      {
        // A null Checked counts as unchecked here and takes the else branch.
        if(changed_item.Checked.GetValueOrDefault ())
        {
          // Looked up on every toggle; if the id no longer resolves to a render material, the row
          // keeps its previous preview.
          var _ = RenderContent.FromId (m_doc, m_instance_uuid);
          if (_ is RenderMaterial an_instance)
          {
            var mat = an_instance.ToMaterial(RenderTexture.TextureGeneration.Skip);
            if (mat != null)
            {
              changed_item.MaterialColorValue = RdkUtilities.ConvertToEtoColor(mat.PreviewColor, false);
            }

            changed_item.MaterialName = an_instance.Name;
          }
        }
        else
        {
          // Unchecking shows what the layer will have after OK: if its current material is the
          // instance, the preview is empty (white, no name), otherwise the layer's own other
          // material.
          Layer itemChanged = m_doc.Layers.FindId(changed_item.Id);
          RenderMaterial mat = itemChanged.RenderMaterial;
          if (mat != null)
          {
            var id = mat.Id;
            if (id.Equals(m_instance_uuid))
            {
              changed_item.MaterialColorValue = Eto.Drawing.Colors.White;
              changed_item.MaterialName = "";
            }
            else
            {
              var material = mat.ToMaterial (RenderTexture.TextureGeneration.Skip); 
              if (material != null)
              {
                changed_item.MaterialColorValue = RdkUtilities.ConvertToEtoColor(material.PreviewColor, false);
              }

              changed_item.MaterialName = mat.Name;
            }
          }
          else
          {
            changed_item.MaterialColorValue = Eto.Drawing.Colors.White;
            changed_item.MaterialName = "";
          }
        }
      }
    }



    #endregion

    #region Events
    /// <summary>
    /// Handlers are attached here and removed in OnUnLoad, so a window that loads again does not
    /// end up with them twice.
    /// </summary>
    private void OnLoadComplete (object sender, EventArgs e)
    {
      RegisterControlEvents ();
    }

    private void OnUnLoad (object sender, EventArgs e)
    {
      UnRegisterControlEvents ();
    }

    /// <summary>
    /// Used when showing the dialog as a window rather than a modal popup. Tying into
    /// the events is easier to read and not a big deal for something that is rarely used.
    /// </summary>
    private void RegisterControlEvents ()
    {
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
    }

    /// <summary>
    /// UnRegister events if we are registered.
    /// </summary>
    private void UnRegisterControlEvents ()
    {
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
    }

    private void OnOkClick (object sender, EventArgs e)
    {
      // Changes are written to the document before closing, and Close(true) sets the dialog result
      // to true.
      ApplyDataChange ();
      Close (true);
    }

    private void OnCancelClick (object sender, EventArgs e)
    {
      Close (false);
    }

    /// <summary>
    /// Top-level rows are applied here and each child subtree through ApplyChangesFromItemChildren;
    /// a row whose layer can no longer be found is skipped together with its descendants.
    /// </summary>
    void ApplyDataChange ()
    {
      if (m_doc == null)
        return;

      foreach (CustomLayerGridItem parent_item in m_collection)
      {
        Layer layer = m_doc.Layers.FindId (parent_item.Id);
        if (layer == null)
          continue;
        ApplyChangesFromItem (parent_item, layer);
        if (parent_item.Children.Count > 0)
        {
          foreach (CustomLayerGridItem child_item in parent_item.Children)
          {
            ApplyChangesFromItemChildren (child_item);
          }
        }
      }
    }

    /// <summary>
    /// Does the same as the top-level loop at every depth: a missing layer stops the recursion for
    /// that branch.
    /// </summary>
    private void ApplyChangesFromItemChildren (CustomLayerGridItem child)
    {
      var itemChanged = m_doc.Layers.FindId (child.Id);
      if (itemChanged == null)
        return;

      ApplyChangesFromItem (child, itemChanged);

      foreach (CustomLayerGridItem grand_child in child.Children)
      {
        ApplyChangesFromItemChildren(grand_child);
      }
    }

    /// <summary>
    /// Nothing changes unless the instance id resolves to a render material and Checked has a
    /// value. Checked assigns the instance; unchecked clears the layer's material only when it is
    /// this instance, so a layer using another material keeps it.
    /// </summary>
    private void ApplyChangesFromItem(CustomLayerGridItem item,
      Layer layer)
    {
      var _ = RenderContent.FromId (m_doc, m_instance_uuid);
      if (_ is RenderMaterial an_instance)
      {
        if (item.Checked.HasValue)
        {
          if (item.Checked.Value)
          {
            layer.RenderMaterial = an_instance;
          }
          else if (layer.RenderMaterial != null)
          {
            var id = layer.RenderMaterial.Id;
            if (id.Equals(m_instance_uuid))
            {
              layer.RenderMaterial = null;
            }
          }
        }
      }
    }

    #endregion

    #region Overrides

    protected override void OnLoad (EventArgs e)
    {
      base.OnLoad (e);
    }

    protected override void OnShown (EventArgs e)
    {
      base.OnShown (e);
      // Puts keyboard focus on the default button when the dialog appears.
      DefaultButton?.Focus ();
    }

    protected override void OnUnLoad (EventArgs e)
    {
      base.OnUnLoad (e);
    }

    protected override void OnClosing (System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing (e);
    }
    #endregion

    /// <summary>
    /// Orders layers by SortIndex ascending; a null on either side compares as equal.
    /// </summary>
    internal class LayerComparer : IComparer<Layer>
    {
      public int Compare(Layer a, Layer b)
      {
        if (null == a || null == b)
          return 0;
        return a.SortIndex.CompareTo(b.SortIndex);
      }
    }
  }

  #region Data Classes

  /// <summary>
  /// Row model for the layer tree; Checked and MaterialColorValue raise PropertyChanged, while the
  /// other setters only store the value.
  /// </summary>
  class CustomLayerGridItem : TreeGridItem
  {
    private string m_name;
    private string m_material_name;
    private bool? m_chceked;
    private Guid m_uuid;
    private Eto.Drawing.Color m_layer_color_value;
    private Eto.Drawing.Color m_material_color_value;

    public event PropertyChangedEventHandler PropertyChanged;

    public Eto.Drawing.Color MaterialColorValue
    {
      get => m_material_color_value;
      set
      {
        // Compares the boxed colours, so setting the same colour again raises nothing.
        if (!object.Equals (m_material_color_value, value))
        {
          m_material_color_value = value;
          OnPropertyChanged ();
        }
      }
    }

    public Eto.Drawing.Color LayerColorValue
    {
      get => m_layer_color_value;
      set
      {
        if (!object.Equals (m_layer_color_value, value))
        {
          m_layer_color_value = value;
        }
      }
    }

    public Guid Id 
    {
      get => m_uuid;
      set => m_uuid = value;
    }

    public bool? Checked 
    {
      get => m_chceked;
      set
      {
        // This is a nullable comparison, so a change from null to false counts as a change and
        // raises the event.
        if (m_chceked != value)
        {
          m_chceked = value;
          OnPropertyChanged ();
        }
      } 
    }

    public string Name
    {
      get => m_name;
      set => m_name = value;
    }

    public string MaterialName
    {
      get => m_material_name;
      set => m_material_name = value;
    }

    /// <summary>
    /// memberName is filled with the calling property's name, e.g. "Checked", which is the string
    /// the dialog's handler compares against.
    /// </summary>
    private void OnPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (memberName));
    }


  }

  #endregion
}
