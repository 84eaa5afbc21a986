/*
 * Holds one editable value as a Variant, together with its id, UI hint, icon and disabled flag,
 * and raises a change event carrying itself when the value is set with notification. It starts
 * with an empty Variant, so GetValue returns a non-null Variant unless SetValue is given null.
 */
using Eto.Drawing;
using Rhino.Render;
using System;

namespace RDK
{
  namespace Panels
  {
    class VariantProperty
    {
      Variant m_variant;
      Guid m_id = System.Guid.Empty;
      PropertyInfo.UiHints m_ui_hint;
      Eto.Drawing.Image m_image;
      bool m_disabled;

      public VariantProperty()
      {

        m_variant = new Variant();
      }
      public delegate void VariantPropertyChangedHandler(object sender, VariantPropertyEventArgs e);
      public event VariantPropertyChangedHandler OnVariantPropertyChanged;


      public Guid Id
      {
        get { return m_id; }
        set { m_id = value; }
      }

      public PropertyInfo.UiHints UiHint
      {
        get { return m_ui_hint; }
        set { m_ui_hint = value; }
      }

      public Image Image
      {
        get { return m_image; }
        set { m_image = value; }
      }

      public bool Disabled
      {
        get { return m_disabled; }
        set { m_disabled = value; }
      }

      /// <summary>
      /// Replaces the value without comparing it to the old one, so notify true raises the event
      /// even for an equal value; VariantDrawable relies on this for color properties that have a
      /// UI hint.
      /// </summary>
      public void SetValue(Variant var, bool notify)
      {
        m_variant = var;

        if (notify)
          OnPropertyChanged();
      }

      /// <summary>The position of the value in its item's property list.</summary>
      public int Index { get; set; }

      /// <summary>Sets the value and tells the listeners.</summary>
      public void SetValueFireEvent(Variant var) => SetValue(var, true);

      /// <summary>
      /// Returns the stored Variant instance itself, not a copy.
      /// </summary>
      public Variant GetValue()
      {
        return m_variant;
      }

      /// <summary>
      /// Does nothing when no handler is attached.
      /// </summary>
      protected virtual void OnPropertyChanged()
      {
        OnVariantPropertyChanged?.Invoke(this, new VariantPropertyEventArgs(this));
      }

      public class VariantPropertyEventArgs : EventArgs
      {
        internal VariantPropertyEventArgs(VariantProperty vp)
        {
          Property = vp;
        }

        public VariantProperty Property { get; private set; }

      }

    }
  }
}
