/*
 * Carries the data for one drag-and-drop event in the thumbnail list: the modifier keys, whether
 * the drop lands before or after an item, the dragged data, the target item and control, and a
 * render content. Pos starts as None.
 */
using System;
using Rhino;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.UI; 
using Eto;
using Eto.Threading;
using Eto.Drawing;
using Eto.Forms;  

namespace RDK.Controls.Thumbnaillist
{
	using RenderContent = Rhino.Render.RenderContent;
	/// <summary>
	/// DragDropEventArgs
	/// </summary>
	internal class DragDropEventArgs : System.EventArgs
	{
    public Keys Modifiers;
    
    public Position Pos = Position.None;
    /// <summary>
    /// Before and After place the drop relative to Item.
    /// </summary>
    public enum Position
    {
      None = 0,
      Before = 1,
      After = 2
    }
    
    public DataObject Data;
    public Item Item;
    public Control Control;
    public RenderContent BeforeContent;

	}
}
