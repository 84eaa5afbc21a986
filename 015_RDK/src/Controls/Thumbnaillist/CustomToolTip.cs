/*
 * Draws a multi-line tooltip box into a Graphics that the owning control supplies, rather than
 * acting as a control itself. DrawControl does nothing unless DrawNow is set and the text is not
 * null. It sizes the box from the widest and tallest measured lines, places it at Point, shifts it
 * to stay within VisibleRect, adds a fading shadow on Windows, and then draws the text centred.
 * The text is set only in the constructor, but each draw rewrites its line endings in place.
 */
using System;
using Rhino;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.Commands;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms; 

namespace RDK.Controls.Thumbnaillist
{
	/// <summary>
	/// CustomToolTip
	/// </summary>
	internal class CustomToolTip
	{	
    private string m_text;
    /// <summary>
    /// Recomputed on every draw; it holds the box last drawn.
    /// </summary>
    private Rectangle m_rect;
    private Point m_point;
    private Rectangle m_visible_rect;
    private bool bDrawNow;
    private bool bTinyIcon;
    
    public bool TinyIcon
    {
      get { return bTinyIcon; }
      set { bTinyIcon = value; }
    }
    
    public bool DrawNow
    {
      get { return bDrawNow;  }
      set { bDrawNow = value; }
    }
    
    public Rectangle VisibleRect
    {
      get { return m_visible_rect; }
      set { m_visible_rect = value; }
    }
    
    public Point Point
    {
      get { return m_point; }
      set { m_point = value; }
    }
    
    public string Text
    {
      get {  return m_text; }
    }

    Font m_font = SystemFonts.Default();


		/// <summary>
		/// Constructor
		/// </summary>
		public CustomToolTip(string text)
		{
      m_text = text;
		}
		
		/// <summary>
		/// Register the event listeners for this UI control
		/// </summary>
		private void RegisterControlEvents()
		{
		}
		
		/// <summary>
		/// Un-Register the event listeners for this UI control
		/// </summary>
		private void UnRegisterControlEvents()
		{
		}

    public void DrawControl(Graphics g)
    {
      if (!bDrawNow)
        return;

      if (m_text == null) return;
	    // "\r\n" is replaced first so that it is not turned into two breaks; every ending then
	    // becomes Environment.NewLine, which Split uses below.
	    m_text = m_text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
      // c grows with each line break and later multiplies the single-line height.
      int c = m_text.Length - m_text.Replace(Environment.NewLine, string.Empty).Length;
      c++;

      string[] strings = m_text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

      float height = 0;
      float width = 0;

      // Every line is given the height of the tallest line, and the box takes the width of the
      // widest line.
      foreach (string line in strings)
      {
        SizeF sz = g.MeasureString(m_font, line);

        if (sz.Height > height) height = sz.Height;
        if (sz.Width > width) width = sz.Width;
      }

      float h = height + 1;
      float w = width + 2;


      // Box height is h*c plus c; for example, h 15 and c 3 give 48. Width adds 2 pixels to the
      // widest line.
      m_rect = new Rectangle(Point.X, Point.Y, (int)w, (int)(h * c + c * 1));


      // Space left between Point and the right and bottom edges of VisibleRect.
      int visw = VisibleRect.Width - Point.X;
      int vish = VisibleRect.Bottom - Point.Y;

      // Moves the box left by the overflow; for example, 50 pixels of space and a box width of 80
      // move X left by 30.
      if (visw < w)
      {
        int d = (int)w - visw;
        m_rect = new Rectangle(Point.X - d, Point.Y, (int)w, (int)(h*c + c*1));
      }
      // Moves the box up by the amount one line height overflows the space below; for example, 5
      // pixels of space and h 15 move it up by 10.
      if (vish < h)
      {
        int d = (int)h - vish;
        m_rect = new Rectangle(m_rect.X, m_rect.Y - d, (int)w, (int)(h*c + c*1));
      }

      using (SolidBrush linebrush = new SolidBrush(SystemColors.ControlText))
      using (SolidBrush backbrush = new SolidBrush(SystemColors.WindowBackground))
      using (Pen linepen = new Pen(SystemColors.Control, 1))
      {
        // Four offset copies are painted, at 4, 3, 2 and 1 pixels, with alpha divided by the
        // offset, so an alpha of 255 gives 63, 85, 127 and 255. The box is drawn over them
        // afterwards.
        if (HostUtils.RunningOnWindows)
        {
          for (int i = 4; i > 0; i -= 1)
          {
            Rectangle shadowrect = new Rectangle(m_rect);
            shadowrect.Offset(i, i);
            var c1 = SystemColors.ControlText;
            c1.A /= i;
            using (SolidBrush shadowbrush = new SolidBrush(c1))
            {
              g.FillRectangle(shadowbrush, shadowrect);
            }
          }
        }

        g.FillRectangle(backbrush, m_rect);
        g.DrawRectangle(linepen, m_rect);
        // Inflate widens the box by 1 pixel on each side and Offset moves it back right by 1, so
        // the text area keeps its left edge and gains 2 pixels of width.
        m_rect.Inflate(1, 0);
        m_rect.Offset(1, 0);
        g.DrawText(m_font, linebrush, m_rect, m_text, FormattedTextWrapMode.Character, FormattedTextAlignment.Center, FormattedTextTrimming.WordEllipsis);
      }
    }
  }
}
