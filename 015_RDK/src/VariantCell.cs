/*
 * Supplies the grid cell for one property column. Each cell hosts a VariantDrawable bound to the
 * row's item and to this column's property index. When a control is configured for a row, it is
 * rebound to that row's item and repainted.
 */
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.Render;
using Rhino.UI;


namespace RDK
{
  namespace Panels
  {
    class VariantCell : CustomCell
    {
      int m_property_index;
      /// <summary>
      /// Holds only the drawable created most recently.
      /// </summary>
      VariantDrawable m_drawable;

      public VariantCell(int property_index)
      {
        m_property_index = property_index;
      }

      protected override Eto.Forms.Control OnCreateCell(CellEventArgs e)
      {
        ObjectManagerItem item = e.Item as ObjectManagerItem;
        m_drawable = new VariantDrawable(item, m_property_index);
        return m_drawable;
      }


      protected override void OnConfigureCell(CellEventArgs args, Eto.Forms.Control control)
      {
        base.OnConfigureCell(args, control);

        ObjectManagerItem item = args.Item as ObjectManagerItem;
        VariantDrawable drawable = control as VariantDrawable;

        if (item != null && drawable != null)
        {
          drawable.Item = item;
          drawable.PropertyIndex = m_property_index;
        }

        drawable?.Invalidate();

      }


    }
  }
}
