/*
 * Pairs a render content with an expanded flag; the content is fixed at construction, while the
 * flag can change later.
 */
using Rhino;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;  

namespace RDK.Controls.Thumbnaillist
{
	using RenderContent = Rhino.Render.RenderContent;
	/// <summary>
	/// ExpandedItem class
	/// </summary>
	internal class ExpandedItem
	{		
    private bool m_expanded;
    private RenderContent m_content;
    
    public ExpandedItem(RenderContent content, bool expanded)
		{
      m_content = content;
      m_expanded = expanded;
		}
    
    public RenderContent Content
    {
      get { return m_content; }
    }

    public bool Expanded
    {
      get { return m_expanded; }
      set
      {
        // Writes only when the value differs, and no event or repaint follows.
        if (value != m_expanded)
        {
          m_expanded = value;
        }
      }

    }
	}
}
