/*
 * Paints one side of a rectangular frame as a thin Drawable strip whose side is fixed at
 * construction. When neither Selected nor ChildSelected is set, it draws a 1-pixel ControlText
 * line; when either is set, it uses a 2-pixel Highlight pen, and ChildSelected also turns the line
 * into dashes. The two flags only store values, so the owner must trigger a repaint for a change
 * to show; Enabled does invalidate.
 */
using Rhino;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.Commands;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;  
using BorderType = RDK.Controls.BreadCrumb.BorderType;


namespace RDK.Controls.Thumbnaillist
{
	/// <summary>
	/// Border control
	/// </summary>
	internal class Border : Drawable
	{	
		private BorderType m_border_type;
		private Size m_size;
		
		public bool Selected
		{
			get
			{
				return m_selected;
			}
			
			set
			{
				// Stores the flag only; there is no Invalidate, so the new look appears on the
				// next repaint.
				if(value!=m_selected)
				{
					m_selected=value;
				}
			}
		}
		
		
		public bool ChildSelected
		{
			get
			{
				return m_child_selected;
			}
			
			set
			{
				if(value!=m_child_selected)
				{
					m_child_selected = value;
				}
			}
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		public Border(BorderType type, Size size)
		{
			// Every strip starts at 2x2 pixels, with MinimumSize pinned to that.
			Width = 2;
      Height = 2;
      MinimumSize = new Size(Width, Height);

			m_border_type = type;
			m_size = size;
			
			// Vertical sides take the full height of the given size, while horizontal sides keep
			// their 2-pixel height.
			if((type == BorderType.Left)||(type == BorderType.Right))
				Height = m_size.Height;
		}	
		
		public override bool Enabled
		{
			set
			{
				// Skips the repaint when the value is unchanged.
				if (Enabled == value) return;
				
				base.Enabled = value;
				Invalidate();
			}
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DrawLine(e.Graphics);			
		}
		
		
		private bool m_selected;
		private bool m_child_selected;


		internal void DrawLine(Graphics g)
		{
			Pen pen;
			if(m_selected == false && m_child_selected == false)
			{
        pen = new Pen(SystemColors.ControlText, 1);
			}
			else
      {
        pen = new Pen(SystemColors.Highlight, 2);
      }
			RectangleF rect = new RectangleF(ClientSize);
			// Dashes repeat every 20 pixels along the strip. Horizontal dashes run from pos+1 to
			// pos+8, so at pos 20 one is drawn from 21 to 28; vertical dashes run from pos to
			// pos+11.
			if(m_child_selected)
			{
        float pos = 0;
				if(m_border_type == BorderType.Top)
				{
					while(pos < rect.Width)
					{
            g.DrawLine(pen, 1 + pos, 1, pos + 10 - 2, 1);
						pos += 20;
					}
				}
        pos = 0;
				if(m_border_type == BorderType.Bottom)
				{
					while(pos < rect.Width)
					{
            g.DrawLine(pen, 1 + pos, 0, pos + 10 - 2, 0);
            pos += 20;
					}
				}
        pos = 0;
				if(m_border_type == BorderType.Left)
				{
					while(pos < rect.Height)
					{
            g.DrawLine(pen, 1, pos, 1, pos + 10 + 1);
						pos += 20;
					}
				}
        pos = 0;
				if(m_border_type == BorderType.Right)
				{
					while(pos < rect.Height)
					{
            g.DrawLine(pen, 0, pos, 0, pos + 10 + 1);
            pos += 20;
					}
				}
				// Returning here keeps the solid line from being drawn over the dashes.
				return;
			}

      // Each side draws on the row or column that faces the framed area: y 1 for Top, y 0 for
      // Bottom, x 1 for Left and x 0 for Right. Horizontal lines are inset 1 pixel at each end.
      if(m_border_type == BorderType.Top)
      {
        g.DrawLine(pen, 1, 1, rect.Width - 2, 1);
      }
      if(m_border_type == BorderType.Bottom)
			{
        g.DrawLine(pen, 1, 0, rect.Width - 2, 0);
      }
      if(m_border_type == BorderType.Left)
			{
        g.DrawLine(pen, 1, 0, 1, rect.Height + 1);
      }
      if(m_border_type == BorderType.Right)
			{
        g.DrawLine(pen, 0, 0, 0, rect.Height + 1);
      }
		}
	}
}
