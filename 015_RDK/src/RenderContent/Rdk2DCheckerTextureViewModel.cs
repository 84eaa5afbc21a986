/*
 * Provides the view models and a property section for the remap-textures option of the 2D and 3D
 * checker textures. Each view model holds a nullable RemapTextureToTileSize. Its DisplayData fills
 * that value from the contents' "remap-textures" parameter. When the property changes,
 * UpdateDataSource writes it back to every selected content of the view model's own texture type,
 * inside an undo helper, and then commits. The 3D section shows the value in a three-state check
 * box. Toggling the box sets the view model property, and the view model's change notification
 * returns through ViewModelChanged to refresh the box.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Render.DataSources;
using static Rhino.Render.Utilities;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// Section view model for 2D checker textures; sections bind to a view model through this GUID,
  /// as the 3D section does with typeof(...).GUID in ViewModelId.
  /// </summary>
  [Guid("3D15C554-00B6-4863-9855-02268BF7F9F3")]
  class Rdk2DCheckerTextureViewModel : RdkSectionViewModel
  {
    /// <summary>
    /// Backing value; null matches the three-state check box's indeterminate state, and
    /// UpdateDataSource writes nothing to the contents for it.
    /// </summary>
    private bool? m_remap_texture;
    public bool? RemapTextureToTileSize
    {
      get
      {
        return m_remap_texture;
      }
      set
      {
        // PropertyChanged is raised only on a real change, so assigning the same value twice
        // produces one notification and one data-source update.
        if (value != m_remap_texture)
        {
          m_remap_texture = value;
          OnPropertyChanged("RemapTextureToTileSize");
        }
      }
    }

    public Rdk2DCheckerTextureViewModel()
    {
      // Type id that UpdateDataSource compares against, so selected contents of other types are
      // skipped.
      m_type_id = Rhino.Render.ContentUuids.Texture2DCheckerTextureType;
    }
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        // Reads the "remap-textures" parameter through GetValue; if that throws, the empty catch
        // leaves the previous value in place. The assignment goes through the setter, so a changed
        // value raises PropertyChanged.
        RemapTextureToTileSize = this.GetValue<bool>("remap-textures", false, "", true);
      }
      catch
      {
      }
      RegisterControlEvents();
      return;
    }
    protected override void UpdateDataSource(string memberName)
    {
      // Contents selected for parameter writes; the iterator below walks them with First and Next
      // until it returns null.
      RenderContentCollection mcc = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator rci = mcc.Iterator();

      // Only the remap property is handled here; any other member name leaves the contents
      // untouched.
      if (memberName.ToString().CompareTo("RemapTextureToTileSize") == 0)
      {
        Rhino.Render.RenderContent rc = rci.First();
        // Every SetParameter call below happens while this undo helper is open, under one
        // localized undo label.
        using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("2D Checker Texture Remap Texture To Tile Size On/Off", 2086)))
        {

          // For an indeterminate value nothing is written and, in this class, nothing is
          // committed.
          if (RemapTextureToTileSize != null)
          {
            while (rc != null)
            {
              // Example: a selection of three contents holding two 2D checkers gets the parameter
              // set on those two only.
              if (rc.TypeId.Equals(m_type_id))
              {
                rc.SetParameter("remap-textures", (bool)RemapTextureToTileSize);
              }
              rc = rci.Next();
            }
            // Pushes the edited selection back through the ContentSelectionForSetParams provider.
            base.Commit(ProviderIds.ContentSelectionForSetParams);
          }
        }

        rci?.Dispose();
      }
    } 
  }




  /// <summary>
  /// Section UI for the 3D checker texture, tied to Rdk3DCheckerTextureViewModel through
  /// ViewModelId.
  /// </summary>
  [Guid("06B3D3A3-76F4-485D-B93E-C629FDCBBE37")]
  class Rdk3DCheckerTextureSection : ThreeDCheckerTextureSection
  {
    private CheckBox m_remap_texture_cb;

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Checker Texture Settings", Rhino.UI.Localization.LocalizeString("Checker Texture Settings", 75));
      }
    }
    public override Guid ViewModelId
    {
      get
      {
        return typeof(Rdk3DCheckerTextureViewModel).GUID;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    /// <summary>
    /// Fixed height for the single check box row.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return 36;
      }
    }

    public Rdk3DCheckerTextureSection() : base()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += new EventHandler<EventArgs>(this.OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(this.OnUnLoad);
      // Hooks the check box at construction; m_control_hook keeps a later RegisterControlEvents
      // call from subscribing twice.
      this.RegisterControlEvents();
    }

    private void InitializeComponents()
    {
      // ThreeState lets Checked be null, which maps directly onto the view model's bool? property.
      m_remap_texture_cb = new CheckBox()
      {
        ThreeState = true,
        Text = Rhino.UI.Localization.LocalizeString("Remap textures to tile size", 76)
      };
    }
    private void InitializeLayout()
    {
      TableLayout tableLayout = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow
          {
            Cells = 
            {
              m_remap_texture_cb
            }
          },
          null
        }
      };

      this.Content = tableLayout;
    }

    #region Hooked events for Common User Interface
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }
    private void OnUnLoad(object sender, EventArgs e)
    {

    }
    #endregion // Hooked events for Common User Interface

    #region Implemented from abstract class "EtoCollapsibleSection"
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_remap_texture_cb.CheckedChanged += OnCheckedChanged;
        m_control_hook = true;
      }
    }
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_remap_texture_cb.CheckedChanged -= OnCheckedChanged;
        m_control_hook = false;
      }
    }
    #endregion // Implemented from abstract class "EtoCollapsibleSection"

    #region Implemented from abstract class "ThreeDCheckerTextureSection"
    /// <summary>
    /// User UI changed causing change to underlying data
    /// </summary>
    private void OnCheckedChanged(object sender, EventArgs e)
    {
      // Copies the tri-state value; the view model setter then raises PropertyChanged, which comes
      // back through ViewModelChanged to SetRemapTextureToTileSize.
      this.ViewModel.RemapTextureToTileSize = m_remap_texture_cb.Checked;
    }

    /// <summary>
    /// Instructs the UI to "undo" any data that may "Vary"
    /// </summary>
    public override void CanVaries(bool can)
    {
      // Takes the section's CanVary property to decide whether the box may show the indeterminate
      // state.
      m_remap_texture_cb.ThreeState = CanVary;
    }

    /// <summary>
    /// Causes the UI to update its displayed data from the underlying data structures.
    /// </summary>
    public override void DisplayData()
    {
      // The view model reloads from the contents first, so the box is then set from the refreshed
      // property.
      this.ViewModel.DisplayData();
      SetRemapTextureToTileSize();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>if a value is changed in the view-model, this is called to handle that change</summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // Notifications for other properties are handled by the base only.
      if (e.PropertyName.Equals("RemapTextureToTileSize"))
      {
        SetRemapTextureToTileSize();
      }
    }
    #endregion // Implemented from abstract class "ThreeDCheckerTextureSection"

    private void SetRemapTextureToTileSize()
    {
      m_remap_texture_cb.Checked = this.ViewModel.RemapTextureToTileSize;
    }




  }

  [Guid("567FBA34-9B38-461F-AD5A-F61EC515B0AF")]
  class Rdk3DCheckerTextureViewModel : RdkSectionViewModel
  {
    private bool? m_remap_texture;
    public bool? RemapTextureToTileSize
    {
      get
      {
        return m_remap_texture;
      }
      set
      {
        if (value != m_remap_texture)
        {
          m_remap_texture = value;
          OnPropertyChanged("RemapTextureToTileSize");
        }
      }
    }

    public Rdk3DCheckerTextureViewModel()
    {
      m_type_id = Rhino.Render.ContentUuids.Texture3DCheckerTextureType;
    }
    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        RemapTextureToTileSize = this.GetValue<bool>("remap-textures", false, "", true);
      }
      catch
      {
      }
      RegisterControlEvents();
      return;
    }
    protected override void UpdateDataSource(string memberName)
    {
      // Returns while m_model_to_viewmodel_update is set, so values pushed from the model into the
      // view model are not written back to the contents.
      if (m_model_to_viewmodel_update)
        return;

      RenderContentCollection mcc = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator rci = mcc.Iterator();

      if (memberName.ToString().CompareTo("RemapTextureToTileSize") == 0)
      {
        Rhino.Render.RenderContent rc = rci.First();
        using (var undo = this.NewUndoHelper(Rhino.UI.Localization.LocalizeString("3D Checker Texture Remap Texture To Tile Size On/Off", 2087)))
        {

          if (RemapTextureToTileSize != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
              {
                rc.SetParameter("remap-textures", (bool)RemapTextureToTileSize);
              }
              rc = rci.Next();
            }
          }
          // Here the commit runs even when the value is null and no parameter was written.
          base.Commit(ProviderIds.ContentSelectionForSetParams);
        }

        rci?.Dispose();
      }
    }
  };
}
