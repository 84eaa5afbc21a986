using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Resources;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using RDK.Controls;
using RDK.Utilities;


namespace RDK.Panels.ContentEditor
{
  /// <summary>
  /// Panel holding one image button that toggles search on and off; its state follows the search
  /// pattern of the content display collection when the view model is hooked.
  /// </summary>
  class SearchControl : Panel
  {
    #region Member Variables
    private SearchControlViewModel m_view_model;
    private ImageButton m_button;
    private bool m_hook;

    /// <summary>
    /// Mirrors the collection's usage filter on each refresh; nothing here reads it back.
    /// </summary>
    private FilterContentByUsage m_filter; //!< Keeps track of current filter state.
	  private string m_search_pattern;
    /// <summary>
    /// Icon edge length in pixels; 16 until the constructor reads the toolbar setting.
    /// </summary>
    private int image_size = 16;
    private bool m_IsActive;
		#endregion

    #region Public Events

    /// <summary>
    /// Property changed by UI implements INotifyPropertyChanged
    /// </summary>
    public event PropertyChangedEventHandler SearchButtonClicked;

    /// <summary>
    /// Set active or inactive, controls icon and tooltip; since you can't just cancel the search with the control, 
    /// tell us about it.
    /// </summary>
    public bool SearchMode
    {
      get { return m_IsActive;}
      // Every assignment refreshes tooltip and icon, even when the value is unchanged.
      set
      {
        m_IsActive = value;
        UpdateToolTip();
        UpdateIcon();
      }
    }

    public SearchControlViewModel ViewModel
    {
      get
      {
        return m_view_model;
      }
    }

    #endregion

    #region UI Update

    /// <summary>
    ///  Depending on state (from the OnSearchControlStateChanged message) set the ToolTip
    /// </summary>
    private void UpdateToolTip()
    {
      ToolTip = m_IsActive
        ? Localization.LocalizeString("Cancel search", 1401)
        : Localization.LocalizeString("Search", 2024);
    }

    /// <summary>
    /// Get correct image for control state
    /// </summary>
    private void UpdateIcon()
    {
      // If control is not active show the magnify icon, otherwise cancel.
      if (m_IsActive)
      {
        // While searching, the button shows a close image, so a click reads as cancel.
        CloseImage();
      }
      else
      {
        MagnifyImage();
      }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// This is the public interface for controlling and listening to this panel
    /// </summary>
    public SearchControl()
    {
      m_filter = FilterContentByUsage.None;
      m_search_pattern = "";

      // Controls must exist before the layout adds the button to the stack.
      InitializeControls();

      InitializeLayout();
      try
      {
        
        // Read after the button exists; a failure leaves the 16 pixel default. The icon is only
        // sized with this once SearchMode is first set.
        image_size = ToolbarSettings.Instance.Buttons.PanelButtonSize;
      }
      catch (Exception e)
      {
      }

    }
    #endregion

    #region Private MEvents
    //Setup all controls
    private void InitializeControls()
    {

      m_view_model = new SearchControlViewModel();

      m_button = new ImageButton(ResourceIds.Svg_PanelsSearchSvg, Localization.LocalizeString("Search", 2211));
      
      // MouseUp rather than a click event drives the toggle.
      m_button.MouseUp += SearchButtonClick;

	  }

    private void CloseImage()
    {
      m_button.Image = (Eto.Drawing.Image) Rhino.Resources.Assets.
        Rhino.Eto.Icons.
        TryGet(ResourceIds.Svg_namedItemDeleteHotSvg, new Eto.Drawing.Size(image_size, image_size));

    }
    private void MagnifyImage()
    {
      // Dark mode takes the gray magnify icon so it stays visible on a dark background.
      if (Rhino.Runtime.HostUtils.RunningInDarkMode)
      {
        m_button.Image =
          (Eto.Drawing.Image) Rhino.Resources.Assets.
            Rhino.Eto.Icons.
            TryGet(Rhino.Resources.ResourceIds.Svg_PanelsSearchGraySvg, new Eto.Drawing.Size(image_size, image_size));
      }
      else
      {
        m_button.Image =
          (Eto.Drawing.Image) Rhino.Resources.Assets.
            Rhino.Eto.Icons.
            TryGet(Rhino.Resources.ResourceIds.Svg_PanelsSearchSvg, new Eto.Drawing.Size(image_size, image_size));
      }

    }
    //Handle user interaction, they push the search button.
    private void SearchButtonClick(object sender, EventArgs e)
    {
      // Flips local state at once; the next DataChanged from the collection sets it again from the
      // real search pattern.
      SearchMode = !SearchMode; // Not sure if we need this as DataChanged will hit us again?
      // Passes "Search" explicitly, so CallerMemberName is not used for this call.
      OnSearchButtonClicked("Search");
    }

    /// <summary>
    /// Search button clicked so tell the control we did that
    /// </summary>
    /// <param name="memberName">Name of property changed as an event consumer might care.</param>
    private void OnSearchButtonClicked([CallerMemberName] string memberName = null)
    {
      if (SearchButtonClicked != null)
      {
        SearchButtonClicked(this, new PropertyChangedEventArgs(memberName));
      }
    }

    // Compose all our work before adding it to control container.(The main panel which hosts us).
    private void InitializeLayout()
    {
      var h = new StackLayout { Orientation = Orientation.Horizontal };
      h.Items.Add(m_button);
      Content = h;// <-the icons for search.
    }

    public void HookViewModel()
    {
      // Guard keeps DataChanged from being subscribed twice, which would refresh twice per change.
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        // Pulls current state at hook time so the icon is right before any change event arrives.
        DisplayData();
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Handle event raised by the view model. This is raised when the presenter signals that data has changed.  
    /// In our case either a filter or a search turns us on or off.
    /// </summary>
    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Only changes to the content display collection affect search state; other data types are
      // ignored.
      if ((args.DataType == ProviderIds.ContentDisplayCollection))
      {
        DisplayData();
      }
    }

    private void DisplayData()
    {
      RenderContentCollection content_collection = m_view_model.RenderContentCollectionReader;
      if (content_collection == null)
      {
        // With no collection yet, the previous state and icon are kept.
        return;
      }
      var filter_by_usage = content_collection.GetFilterContentByUsage();

      if (filter_by_usage != m_filter)
      {
        m_filter = filter_by_usage;
      }
      var search_pattern = content_collection.GetSearchPattern();
      // A null pattern is treated as empty so the Equals call below and the empty test never see
      // null.
      search_pattern = search_pattern ?? string.Empty;
      if (!m_search_pattern.Equals(search_pattern))
      {
        m_search_pattern = search_pattern;
      }
      var b = RdkUtilities.IsEmpty(m_search_pattern);
      // A non-empty pattern means a search is running, so the button switches to cancel.
      SearchMode = !b; // reflect search state, tell ui to image it. (inverted?)
    }
		#endregion

  }
}
