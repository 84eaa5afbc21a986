/*
 * Builds Eto controls that show a thumbnail above an editable page name, bound through the data
 * context to a Layout's Thumbnail, PageName and IsActiveLayout. A hidden Rhino command makes
 * active the page view whose runtime serial number a caller stored on its shared Instance, then
 * clears that number. A collection subclass lets callers raise a Reset notification so bound
 * controls reload.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Resources;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using Command = Rhino.Commands.Command;
using Font = Eto.Drawing.Font;

namespace Commands.Commands.Layouts
{
  class ThumbnailTable : TableLayout
  {
    public ThumbnailTable()
    {
      var imageView = new ImageView().BindDataContext((ImageView c) => c.Image, (Layout m) => m.Thumbnail);
      var textBox = new TextBox { ShowBorder = false, TextAlignment = TextAlignment.Center }.BindDataContext((TextBox c) => c.Text, (Layout m) => m.PageName);

      // Passing false keeps the image cell from scaling horizontally.
      Rows.Add(new TableRow(new TableCell(imageView, false)));
      Rows.Add(new TableRow { Cells = { textBox } });
    }
  }

  class ThumbnailCell : CustomCell
  {
    static Font NormalFont => EtoFonts.NormalFont;
    /// <summary>
    /// A new bold Font is built on every read, from whatever the normal font is at that moment.
    /// </summary>
    static Font BoldFont
    {
      get
      {
        var normal = NormalFont;
        return new Font(normal.Family, normal.Size, FontStyle.Bold);
      }
    }

    protected override Control OnCreateCell(CellEventArgs args)
    {
      var imageView = new ImageView().BindDataContext((ImageView c) => c.Image, (Layout m) => m.Thumbnail);
      // The page name turns bold when the Layout reports it is the active layout.
      var textBox = new TextBox { ShowBorder = false, TextAlignment = TextAlignment.Center }.BindDataContext((TextBox c) => c.Text, (Layout m) => m.PageName)
        .BindDataContext((TextBox c) => c.Font, Binding.Property((Layout m) => m.IsActiveLayout).Convert(r => r ? BoldFont : NormalFont));
      textBox.BackgroundColor = Colors.Transparent;
      // The text color follows the grid's cell text color, which can differ for a selected row.
      var colorBinding = textBox.Bind((TextBox c) => c.TextColor, args, (CellEventArgs a) => a.CellTextColor);
      textBox.GotFocus += (sender, e) =>
      {
        // While editing, the binding is set to Manual so the grid's cell color does not override
        // the system text color set below.
        colorBinding.Mode = DualBindingMode.Manual;
        textBox.BackgroundColor = SystemColors.ControlBackground;
        textBox.TextColor = SystemColors.ControlText;
      };
      textBox.LostFocus += (sender, e) =>
      {
        textBox.BackgroundColor = Colors.Transparent;
        // Restoring TwoWay and calling Update puts the current cell color back after editing ends.
        colorBinding.Mode = DualBindingMode.TwoWay;
        colorBinding.Update();
      };

      var tableLayout = new TableLayout();
      tableLayout.Rows.Add(new TableRow(new TableCell(imageView, false)));
      tableLayout.Rows.Add(new TableRow { Cells = { textBox } });
      return tableLayout;
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      base.OnConfigureCell(args, control);
    }
  }

  [CommandStyle(Style.Hidden | Style.Transparent | Style.DoNotRepeat)]
  public class SetActiveLayoutCommand : Command
  {
    public SetActiveLayoutCommand()
    {
      // Callers reach the command through Instance, set PageViewRuntimeSerialNumber, then run it.
      Instance = this;
      PageViewRuntimeSerialNumber = 0;
    }

    public static SetActiveLayoutCommand Instance { get; private set; }

    public override string EnglishName => LOC.COMMANDNAME("SetActiveLayout");

    public uint PageViewRuntimeSerialNumber { get; set; }

    static bool m_run_once = false;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The static flag limits the never-repeat list update to the first run in the process, and
      // the name is added only if it is absent.
      if (!m_run_once)
      {
        var never = ApplicationSettings.NeverRepeatList.CommandNames().ToList();
        if (!never.Contains(EnglishName))
        {
          never.Add(EnglishName);
          ApplicationSettings.NeverRepeatList.SetList(never.ToArray());
        }
        m_run_once = true;
      }

      // Zero means no page view was requested; the value goes back to zero afterwards so a later
      // run does nothing.
      if (PageViewRuntimeSerialNumber > 0)
      {
        var pageviews = doc.Views.GetPageViews();
        if (pageviews != null && pageviews.Length > 0)
        {
          // If no page view matches, the active view stays unchanged and the command still reports
          // Success.
          var pageview = pageviews.FirstOrDefault(s => s.RuntimeSerialNumber == PageViewRuntimeSerialNumber);
          if (pageview != null)
          {
            doc.Views.ActiveView = pageview;
          }
        }
        PageViewRuntimeSerialNumber = 0;
      }
      
      return Result.Success;
    }
  }

  class UndoRedoRecord : Dictionary<uint, int>
  {
  }


  class LayoutCollection : FilterCollection<Layout>
  {
    public void SetCollectionChanged()
    {
      // Reset tells listeners that the whole collection changed, not a single item.
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
  }
}
