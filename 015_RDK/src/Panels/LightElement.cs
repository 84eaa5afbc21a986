using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Panels
{
  /// <summary>
  /// Represents a model object for a row in a tree grid.
  /// </summary>
  public class LightElement : GridItem, ITreeGridItem<ITreeGridItem>, INotifyPropertyChanged
  {
    private Image m_image;
    private Image m_layer_image;
    private Image m_type_image;
    private Image m_falloff_image;
    private string m_name;
    private string m_falloff;
    private string m_type;
    private double? m_hot_spot;
    private double? m_intensity;
    private double? m_shadow_intensity;
    private double? m_radius;
    private double? m_width;
    private double? m_length;
    private string m_onoff_text = "";
    private string m_intensity_text;
    private Guid m_id;
    private bool m_is_sun = false;
    private bool m_is_skylight = false;
    private bool m_is_add_button = false;
    private bool? m_enabled;
    private Color m_color_value;
    private string m_group;
    private string m_layer;
    private bool m_layer_on;
    private bool m_selected;
    private bool m_is_group = false;
    private bool? m_solo;
    private bool m_has_rhino_object = false;
    private bool m_cancel_edit = false;
    /// <summary>
    /// Created on the first read of Children. Until then Count reports 0.
    /// </summary>
    private LightTreeGridItemCollection children;

    public event PropertyChangedEventHandler PropertyChanged;

    #region TreeGridItem Requirements

    /// <summary>
    /// Gets the children in the tree
    /// </summary>
    /// <remarks>
    /// It is important that the same collection instance be returned for each call to this method
    /// as it is used to maintain the expanded/collapsed state of the tree.
    /// If the collection instance is recreated for each call, all the items will appear collapsed.
    /// </remarks>
    public LightTreeGridItemCollection Children
    {
      get
      {
        if (children != null)
          return children;
        children = new LightTreeGridItemCollection();
        // The handler is attached once, when the collection is created, so the same instance keeps
        // both the expanded state and the Parent links. Remove and Move leave Parent unchanged.
        children.CollectionChanged += (sender, e) =>
        {
          switch (e.Action)
          {
            case NotifyCollectionChangedAction.Add:
              foreach (LightElement item in e.NewItems)
                item.Parent = this;
              break;
            case NotifyCollectionChangedAction.Remove:
              break;
            case NotifyCollectionChangedAction.Replace:
              foreach (ITreeGridItem item in e.NewItems)
                item.Parent = this;
              break;
            case NotifyCollectionChangedAction.Reset:
              // A reset carries no NewItems, so every item still in the collection is given this
              // element as its parent again.
              foreach (LightElement item in children)
                item.Parent = this;
              break;
            case NotifyCollectionChangedAction.Move:
              break;
          }
        };
        return children;
      }
    }

    /// <summary>
    /// Gets the child item at the specified row
    /// </summary>
    /// <returns>The child item at the specified row, or null if it doesn't exist.</returns>
    /// <param name="index">Row index of the child</param>
    public virtual ITreeGridItem this[int index]
    {
      get { return children[index]; }
    }

    /// <summary>
    /// Gets the number of child rows for this item
    /// </summary>
    /// <value>The number of children</value>
    public virtual int Count
    {
      get { return children == null ? 0 : children.Count; }
    }

    #endregion

    /// <summary>
    /// Values go to GridItem. The row is not a group, so Expandable stays false.
    /// </summary>
    public LightElement(params object[] values) : base(values)
    {
      m_cancel_edit = false;
    }

    /// <summary>
    /// A group row is expandable, and its numeric values are forced to null by their setters.
    /// </summary>
    public LightElement(bool bIsGroup)
    {
      m_is_group = bIsGroup;
      m_cancel_edit = false;
    }

    /// <summary>
    /// Gets or sets the parent in the tree. Parent can be null if it was not added to another item's Children collection.
    /// </summary>
    public ITreeGridItem Parent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="LightElement"/> is expandable.
    /// </summary>
    public virtual bool Expandable
    {
      get { return m_is_group; }
      set {  m_is_group = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="LightElement"/> is expanded.
    /// </summary>
    public virtual bool Expanded { get; set; }

    /// <summary>
    /// While true, Name still stores new values but raises no PropertyChanged.
    /// </summary>
    public bool CancelEdit
    {
      get { return m_cancel_edit; }
      set { m_cancel_edit = value; }
    }

    /// <summary>
    /// Gets or sets the falloff image for this item
    /// </summary>
    public Image FalloffImage
    {
      get { return m_falloff_image; }
      set
      {
        if (value != m_falloff_image)
        {
          m_falloff_image = value;

          OnPropertyChanged(nameof(FalloffImage));
        }
      }
    }

    /// <summary>
    /// Gets or sets the image for alights type, importance
    /// </summary>
    public Image TypeImage
    {
      get { return m_type_image; }
      set
      {
        if (value != m_type_image)
        {
          m_type_image = value;
          OnPropertyChanged(nameof(TypeImage));
        }
      }
    }

    /// <summary>
    /// Gets or sets the image for this item
    /// </summary>
    public Image Image
    {
      get { return m_image; }
      set
      {
        // Raises PropertyChanged on every set, even when the image is the same.
        m_image = value;
        OnPropertyChanged(nameof(Image));
      }
    }
    /// <summary>
    /// Gets and sets the special image for this item, indicating it is solo (isolate), or not solo
    /// </summary>
    public Image LayerImage
    {
      get { return m_layer_image; }
      set
      {
        // This setter and the other plain setters below raise no PropertyChanged, so bound cells
        // are not told about the change.
        m_layer_image = value;
      }
    }
    /// <summary>
    /// Gets or sets isolate or not
    /// </summary>
    public bool? Solo
    {
      get { return m_solo; }
      set
      {
        if (value != m_solo)
        {
          m_solo = value;
          OnPropertyChanged(nameof(Solo));
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the light element has a check box
    /// </summary>
    public bool ShowCheckBox
    {
      // Suns and skylights never show the on/off check box.
      get
      {
        if (IsSun)
          return false;
        if (IsSkyLight)
          return false;
        return true;
      }
    }

    public bool ShowColor
    {
      get
      {
        // Group rows and skylights get no colour swatch.
        if (Expandable)
          return false;
        if (IsSkyLight)
          return false;
        return true;
      }
    }

    public bool ShowIntensity
    {
      get
      {
        // Group rows, and rows whose Intensity is null, show no intensity box.
        if (Expandable)
          return false;
        if (!Intensity.HasValue)
          return false;
        return true;
      }
    }

    public bool IntensityReadOnly
    {
      get
      {
        // Only a skylight that is explicitly off is dimmed. Null (indeterminate) stays editable.
        if (IsSkyLight)
        {
          if (Enabled == false)
            return true;
        }
        return false;
      }
    }

    public bool HasRhinoObject
    {
      get { return m_has_rhino_object; }
      set
      {
        m_has_rhino_object = value;
      }
    }

    public bool Selected
    {
      get { return m_selected; }
      set
      {
        m_selected = value;
      }
    }

    public string Layer
    {
      get { return m_layer; }
      set
      {
        m_layer = value;
      }
    }

    public bool LayerOn
    {
      get { return m_layer_on; }
      set
      {
        m_layer_on = value;
      }
    }
    public string Group
    {
      get { return m_group; }
      set
      {
        m_group = value;
      }
    }

    /// <summary>
    /// Gets or sets the name for this item
    /// </summary>
    public string Name
    {
      get { return m_name; }
      set
      {
        if (value.CompareTo(m_name) != 0)
        {
          m_name = value;
          // The name is stored even while CancelEdit is set. Only the notification is held back.
          if (!CancelEdit)
          {
            OnPropertyChanged(nameof(Name));
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets the color value.
    /// </summary> 
    public Color ColorValue
    {
      get { return m_color_value; }
      set
      {
        // Color is a struct compared by its components, so assigning an equal colour raises
        // nothing.
        if (!object.Equals(m_color_value, value))
        {
          m_color_value = value;
          OnPropertyChanged(nameof(ColorValue));
        }
      }
    }

    /// <summary>
    /// Gets or sets the On/Off text displayed for each item
    /// </summary> 
    public string OnOffText
    {
      get { return m_onoff_text; }
      set
      {
        if (!m_onoff_text.Equals(value))
        {
          m_onoff_text = value;
          OnPropertyChanged(nameof(OnOffText));
        }
      }
    }

    /// <summary>
    /// Gets or sets the type text displayed for each item
    /// </summary> 
    public string TypeText
    {
      get { return m_type; }
      set
      {
        // While the type is null, every set raises TypeText, even a set to null.
        if (m_type == null || m_type != value)
        {
          m_type = value;
          OnPropertyChanged(nameof(TypeText));
        }
      }
    }

    public string FallOff
    {
      get { return m_falloff; }
      set
      {
        if (m_falloff == null || m_falloff != value)
        {
          m_falloff = value;
          OnPropertyChanged(nameof(FallOff));
        }
      }
    }

    public double? HotSpot
    {
      get { return m_hot_spot; }
      set
      {
        // The early return applies only while a value is held. While the value is null, every set
        // raises the event, including a set to null. On a group row the stored value is put back
        // to null, but the change is still reported.
        if (m_hot_spot.HasValue && m_hot_spot == value)
          return;
        m_hot_spot = value;
        if (Expandable)
          m_hot_spot = null;
        OnPropertyChanged(nameof(HotSpot));
      }
    }

    public double? Intensity
    {
      get { return m_intensity; }
      set
      {
        // Same rule as HotSpot.
        if (m_intensity.HasValue && m_intensity == value)
          return;
        m_intensity = value;
        if (Expandable)
          m_intensity = null;
        OnPropertyChanged(nameof(Intensity));
      }
    }

    public double? ShadowIntensity
    {
      get { return m_shadow_intensity; }
      set
      {
        if (m_shadow_intensity.HasValue && m_shadow_intensity == value)
          return;
        m_shadow_intensity = value;
        if (Expandable)
          m_shadow_intensity = null;
        OnPropertyChanged(nameof(ShadowIntensity));
      }
    }

    public double? Radius
    {
      get { return m_radius; }
      set
      {
        // A lifted nullable comparison, so setting null over null raises nothing, unlike HotSpot.
        if (m_radius != value)
        {
          m_radius = value;
          if (Expandable)
            m_radius = null;
          OnPropertyChanged(nameof(Radius));
        }
      }
    }

    public double? Width
    {
      get { return m_width; }
      set
      {
        if (m_width != value)
        {
          m_width = value;
          if (Expandable)
            m_width = null;
          OnPropertyChanged(nameof(Width));
        }
      }
    }

    public double? Length
    {
      get { return m_length; }
      set
      {
        if (m_length != value)
        {
          m_length = value;
          if (Expandable)
            m_length = null;
          OnPropertyChanged(nameof(Length));
        }
      }
    }

    public string IntensityText
    {
      get 
      {
        // The getter formats the stored Intensity and never returns the text last set. For
        // example, 3.14159 gives "3.14".
        if (m_intensity.HasValue)
          return string.Format("{0:0.00}", m_intensity);
        return string.Empty;
      }
      set
      {
        // Compares against the text last set, not against the formatted getter text.
        if (!value.Equals(m_intensity_text))
        {
          m_intensity_text = value;

          double val = 0.0;
          // Text that parses is clamped to 0..100000000. For example, "250000000" gives 100000000
          // and "-5" gives 0. Unparsable text leaves Intensity as it was. The field is written
          // directly, so no Intensity change is raised and the group null rule is skipped.
          if (double.TryParse(m_intensity_text, out val))
          {
            if (val > 100000000.0)
              m_intensity = 100000000.0;
            else if (val < 0.0)
              m_intensity = 0.0;
            else
              m_intensity = val;
          }

          OnPropertyChanged(nameof(IntensityText));
        }
      }
    }

    public Guid Id
    {
      get { return m_id; }
      set
      {
        m_id = value;
      }
    }

    /// <summary>
    /// Gets or sets whether this element represents a sun
    /// </summary>
    public bool IsSun
    {
      get { return m_is_sun; }
      set
      {
        m_is_sun = value;
      }
    }

    /// <summary>
    /// Gets or sets whether this element represents a skylight
    /// </summary>
    public bool IsSkyLight
    {
      get { return m_is_skylight; }
      set
      {
        m_is_skylight = value;
      }
    }

    /// <summary>
    /// Gets or sets whether this item is the add button item
    /// </summary>
    public bool IsAddButton
    {
      get { return m_is_add_button; }
      set
      {
        m_is_add_button = value;
      }
    }

    /// <summary>
    /// Gets or sets whether the light will be enabled or disabled
    /// true = ON, false = OFF, null = Indeterminate
    /// </summary>
    public bool? Enabled
    {
      get { return m_enabled; }
      set
      {
        // Raises nothing, so IntensityReadOnly bindings are not told when this changes.
        m_enabled = value;
      }
    }

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
  }
}
