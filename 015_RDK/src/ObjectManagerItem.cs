/*
 * Builds a tree-grid row from an RDK object-manager item. It copies the name (falling back to
 * "Unnamed"), the instance and client ids, a 16-pixel icon and a 100x100 preview. Only visible
 * properties whose value is Boolean, Color4f or Integer are kept, as VariantProperty objects keyed
 * by their index in the source item. A change to any kept property is passed on as an item change
 * event that carries the property. Setting Name raises the same event with a null property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.UI;


namespace RDK
{
  namespace Panels
  {
    class ObjectManagerItem : TreeGridItem
    {
      string m_name;
      string m_id;
      System.Guid m_client;
      /// <summary>
      /// Keys are source property indices, not positions in the dictionary, so skipped properties
      /// leave gaps: if property 1 is hidden, the keys are 0 and 2.
      /// </summary>
      Dictionary<int, VariantProperty> m_properties;
      Eto.Drawing.Image m_image;
      int m_selection_index;
      bool m_selected;

      Eto.Drawing.Bitmap m_preview_image; 

      public delegate void ObjectManagerItemChangedHandler(object sender, ObjectManagerItemEventArgs e);
      public event ObjectManagerItemChangedHandler OnObjectManagerItemChanged;

      /// <summary>
      /// Returns null when no property was kept at that index, which covers hidden properties,
      /// unsupported value types and out-of-range indices.
      /// </summary>
      public VariantProperty VariantPropertyAtIndex(int index)
      {
        VariantProperty prop = null;
        bool res = m_properties.TryGetValue(index, out prop);
        if (!res)
          return null;
        return prop;
      }

      public ObjectManagerItem(RdkObjectManagerItem item, uint doc_id)
      {
        m_properties = new Dictionary<int, VariantProperty>();

        m_name = item.Name;
        if (string.IsNullOrEmpty(m_name))
          m_name = "Unnamed";

        m_id = item.InstanceId();
        m_client = item.ClientId();
        m_image = EtoExtensions.ToEto(item.Icon(16));
        m_preview_image = EtoExtensions.ToEto(item.GetPreview(new System.Drawing.Size(100, 100)));

        // Only selectable items copy the source's selected state; the others stay unselected.
        if (item.IsSelectable())
        {
          if (item.Selected)
            Selected = true;
        }

        int count = item.PropertyCount();
        if (count > 0)
        {
          for (int i = 0; i < count; i++)
          {
            Guid prop_type = item.Property(i);
            PropertyInfo pi = item.PropertyInfo(prop_type, new System.Drawing.Size(16, 16));

            bool visible = pi.Visible();
            if (!visible)
              continue;

            Variant current_value = pi.Value();

            // These are the three value types VariantDrawable knows how to draw and edit.
            var vt = current_value.Type;
            if (Variant.VariantTypes.Boolean != vt
            && Variant.VariantTypes.Color4f != vt
            && Variant.VariantTypes.Integer != vt)
              continue;

            var property = new VariantProperty();
            property.UiHint = pi.UiHint();
            // The initial value is stored without notification, so building the item raises no
            // change events.
            property.SetValue(current_value, false);
            property.Image = item.PropertyIcon(prop_type, 16).ToEto();
            property.Id = prop_type;
            property.Disabled = pi.Disabled();
            // Every stored property is subscribed before it is added, so each one forwards its
            // changes through VariantPropertyChanged.
            property.OnVariantPropertyChanged += VariantPropertyChanged;
            m_properties.Add(i, property);
          }
        }
      }
      
      /// <summary>
      /// Repackages a property change as an item change named "VariantProperty", so listeners on
      /// the item receive the changed property.
      /// </summary>
      public void VariantPropertyChanged(object sender, VariantProperty.VariantPropertyEventArgs e)
      {
        OnPropertyChanged(new ObjectManagerItemEventArgs(@"VariantProperty", e.Property));
      }

      /// <summary>
      /// Only stored here; the constructor never sets it from the source item.
      /// </summary>
      public int Index
      {
        get { return m_selection_index; }
        set { m_selection_index = value; }
      }

      public Eto.Drawing.Image Image
      {
        get { return m_image; }
        set
        {
          if (value != m_image)
          {
            m_image = value;
          }
        }
      }

      public Eto.Drawing.Bitmap PreviewImage
      {
        get { return m_preview_image; }
        set
        {
          if (value != m_preview_image)
          {
            m_preview_image = value;
          }
        }
      }

      /// <summary>
      /// Unlike the other setters, Name raises a change event on every set, even when the value is
      /// unchanged, and its Property is null.
      /// </summary>
      public string Name
      {
        get { return m_name; }
        set
        {
          m_name = value;
          OnPropertyChanged(new ObjectManagerItemEventArgs(@"Name", null));
        }
      }

      public string Id
      {
        get { return m_id; }
        set
        {
          if (value != m_id)
          {
            m_id = value;
          }
        }
      }

      public System.Guid Client
      {
        get { return m_client; }
        set
        {
          if (value != m_client)
          {
            m_client = value;
          }
        }
      }

      /// <summary>
      /// Changing Selected raises no event.
      /// </summary>
      public bool Selected
      {
        get { return m_selected; }
        set
        {
          if (value != m_selected)
          {
            m_selected = value;
          }
        }
      }

      /// <summary>
      /// Does nothing when no handler is attached.
      /// </summary>
      protected virtual void OnPropertyChanged(ObjectManagerItemEventArgs e)
      {
        OnObjectManagerItemChanged?.Invoke(this, e);
      }

      public class ObjectManagerItemEventArgs : EventArgs
      {
        internal ObjectManagerItemEventArgs(string name, VariantProperty vp)
        {
          Property = vp;
          ValueName = name;
        }

        public VariantProperty Property { get; private set; }
        public string ValueName { get; private set; }
      }
    }
  }
}
