/*
 * Defines a generic Grasshopper parameter whose value can be injected from outside the normal wire
 * inputs, as a flat list or as a data tree, and which carries prompt and item-count settings.
 * Assigning data stores it in one of two private fields and expires the solution. On the next
 * solve, the collection overrides copy that stored data into the parameter's volatile data, and
 * fall back to the wired sources when nothing was assigned. Subclasses supply the ToT/FromT
 * conversion pair, AutoAssignContextualData and JSON output. Prompt, AtLeast, AtMost and
 * TreeAccess are edited from the context menu with undo records and persist through Write and
 * Read.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Linq;

using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.UI;
using Grasshopper.GUI;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace ContextualComponents
{
  public abstract class ContextualParameter<T> : GH_Param<T>, IGH_ContextualParameter where T : class, IGH_Goo
  {
    /// <summary>
    /// These defaults are also used by Read, which resets to them before looking for stored values,
    /// so files lacking the keys load as exactly one item with no tree access.
    /// </summary>
    private const int defaultAtLeast = 1;
    private const int defaultAtMost = 1;
    private const bool defaultTreeAccess = false;

    public string Prompt { get; protected set; } = string.Empty;
    public int AtLeast { get; protected set; } = defaultAtLeast;
    public int AtMost { get; protected set; } = defaultAtMost;
    public bool TreeAccess { get; protected set; } = defaultTreeAccess;
    /// <summary>
    /// Toggled from a menu item that is only visible with Ctrl held; unlike the other settings it
    /// is not written by Write or restored by Read.
    /// </summary>
    public bool Immediate { get; protected set; } = true;

    /// <summary>
    /// While the flat array is non-null, both collection methods use it and ignore any assigned
    /// tree.
    /// </summary>
    private T[] _contextual;
    private DataTree<T> _contextualDatatree;

    /// <summary>
    /// Registers with item access under the Params &gt; Util tab and panel.
    /// </summary>
    protected ContextualParameter(string name, string nickname, string description)
      : base(name, nickname, description, "Params", "Util", GH_ParamAccess.item)
    {
    }

    public abstract bool AutoAssignContextualData(GH_ParameterContext context);

    // Implement IGH_ContextualParameter

    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

    public override void CreateAttributes()
    {
      m_attributes = new ContextualParameterAttributes<T>(this);
    }

    /// <summary>
    /// Taken from the runtime type, so each concrete subclass reports its own id rather than one
    /// shared by the base class.
    /// </summary>
    public override Guid ComponentGuid => GetType().GUID;

    /// <summary>
    /// Picks the first usable prompt: explicit Prompt, then NickName, then text built from the
    /// count limits. For example, with both names blank and AtLeast = AtMost = 3 it returns "Enter
    /// 3 values", while AtMost = 1 gives "Enter a value" whatever AtLeast is.
    /// </summary>
    public string ImpliedPrompt
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(Prompt))
          return Prompt;

        if (!string.IsNullOrWhiteSpace(NickName))
          return NickName;

        if (AtMost == 1)
          return "Enter a value";

        if (AtLeast == AtMost)
          return $"Enter {AtLeast} values";

        return "Enter one or more values";
      }
    }

    /// <summary>
    /// Lazily converts each stored flat item back through FromT; yields nothing when no flat data
    /// was assigned, and tree data is not included.
    /// </summary>
    public IEnumerable<object> ContextualData
    {
      get
      {
        if (_contextual != null)
        {
          foreach (var item in _contextual)
          {
            yield return FromT(item);
          }
        }
      }
    }

    public DataTree<T> ContextualDataTree => _contextualDatatree;

    /// <summary>
    /// Converts the incoming items to T and stores them as the flat contextual data, then expires
    /// the solution without scheduling a recompute, so the next solve picks them up.
    /// </summary>
    public void AssignContextualData(IEnumerable data)
    {
      var typeData = data.GetType();

      // A JArray whose type name matches but which is not the JArray type this code is built
      // against is round-tripped through its string form and deserialised again before being
      // enumerated.
      if (typeData.FullName.Contains("Newtonsoft") && (typeData.Name.Equals("JArray", StringComparison.Ordinal) && ((data is Newtonsoft.Json.Linq.JArray) == false)))
      {
        var jobj = Newtonsoft.Json.JsonConvert.DeserializeObject(data.ToString());
        data = jobj as IEnumerable;
      }

      var converted = new List<T>();
      foreach (var item in data)
      {
        if (item is T match)
        {
          // if this data is directly castable, don't even try to call 
          // toT, just add it to the list
          converted.Add(match);
        }
        else
        {
          // Items that are not already T go through the subclass conversion, and whatever ToT
          // returns is stored as is.
          converted.Add(ToT(item));
        }
      }

      _contextual = converted.ToArray();
      ExpireSolution(false);
    }

    /// <summary>
    /// Builds a fresh tree that keeps each branch path of the input, converts items to T as
    /// AssignContextualData does, then stores the tree and expires the solution.
    /// </summary>
    public void AssignContextualDataTree(DataTree<T> data)
    {
      var typeData = data.GetType();
      var tree = new DataTree<T>();

      if (typeData.FullName.Contains("Newtonsoft") && (typeData.Name.Equals("JArray", StringComparison.Ordinal) && ((data is Newtonsoft.Json.Linq.JArray) == false)))
      {
        var jobj = Newtonsoft.Json.JsonConvert.DeserializeObject(data.ToString());
        tree = jobj as DataTree<T>;
      }

      // Iterates by branch index so that Paths[i] and Branches[i] stay paired; a branch at {0;2}
      // holding two items lands at {0;2} in the new tree.
      for (var i = 0; i < data.BranchCount; i++)
      {
        var path = data.Paths[i];
        foreach (var item in data.Branches[i])
        {
          if (item is T match)
          {
            // if this data is directly castable, don't even try to call 
            // toT, just add it to the list
            tree.Add(match, path);
          }
          else
          {
            tree.Add(ToT(item), path);
          }
        }
      }

      _contextualDatatree = tree;
      ExpireSolution(false);
    }

    /// <summary>
    /// Initialize an alphabetical names
    /// ["a", "b", ... "y", "z", "aa", "ab", "ac", ... "yz", "za", "zb", "zc", ... "zy", "zz"]
    /// </summary>
    public List<string> InitAlphabet()
    {
      // Produces 26 single letters followed by 676 two-letter pairs, 702 entries in all, so index
      // 26 is "aa" and index 701 is "zz".
      List<string> letters = new List<string>();

      for (char i = 'a'; i <= 'z'; i++)
      {
        letters.Add(i.ToString());
      }

      for (char i = 'a'; i <= 'z'; i++)
      {
        for (char j = 'a'; j <= 'z'; j++)
        {
          letters.Add($"{i}{j}");
        }
      }

      return letters;
    }

    /// <summary>
    /// Assigned data replaces wired input, and the flat array wins over the tree; only when neither
    /// is set does the base class gather from sources.
    /// </summary>
    protected override void CollectVolatileData_FromSources()
    {
      var contextual = _contextual;
      var contextualDataTree = _contextualDatatree;

      if (contextual != null)
      {
        CollectVolatileFromContextual(contextual);
        return;
      }

      if (contextualDataTree != null)
      {
        CollectVolatileFromContextual(contextualDataTree);
        return;
      }

      // If that didn't work, call base class behaviour (for formal input)
      base.CollectVolatileData_FromSources();
    }

    /// <summary>
    /// Uses the same precedence as the sources path, but with nothing assigned it leaves the
    /// volatile data untouched.
    /// </summary>
    protected override void CollectVolatileData_Custom()
    {
      var contextual = _contextual;
      var contextualDataTree = _contextualDatatree;

      if (contextual != null)
      {
        CollectVolatileFromContextual(contextual);
        return;
      }

      if (contextualDataTree != null)
      {
        CollectVolatileFromContextual(contextualDataTree);
      }
    }

    /// <summary>
    /// Puts every flat item into a single branch at path {0}, replacing m_data wholesale rather
    /// than merging into it.
    /// </summary>
    private void CollectVolatileFromContextual(T[] contextual)
    {
      var data = new GH_Structure<T>();

      data.AppendRange(contextual, new GH_Path(0));
      m_data = data;
    }

    /// <summary>
    /// Copies each branch under its own path, so the tree shape of the assigned data reaches
    /// downstream components unchanged.
    /// </summary>
    private void CollectVolatileFromContextual(DataTree<T> contextualDataTree)
    {
      var data = new GH_Structure<T>();

      for (var i = 0; i < contextualDataTree.BranchCount; i++)
      {
        data.AppendRange(contextualDataTree.Branches[i], contextualDataTree.Paths[i]);
      }
      m_data = data;
    }

    // Menu

    public override bool AppendMenuItems(ToolStripDropDown menu)
    {
      // Builds the whole menu from scratch in a fixed order; subclasses add their own entries
      // through Menu_AppendContextualItems.
      Menu_AppendObjectName(menu);
      Menu_AppendPrompt(menu);
      Menu_AppendSeparator(menu);
      Menu_AppendPreviewItem(menu);
      Menu_AppendEnableItem(menu);
      Menu_AppendSeparator(menu);
      Menu_AppendAtLeast(menu);
      Menu_AppendAtMost(menu);
      Menu_AppendTreeAccessToggle(menu);
      Menu_AppendImmediate(menu);
      Menu_AppendContextualItems(menu);
      Menu_AppendSeparator(menu);
      Menu_AppendObjectHelp(menu);

      return true;
    }

    private void Menu_AppendPrompt(ToolStripDropDown menu)
    {
      var item = Menu_AppendItem(menu, "Prompt…", PromptClickedHandler);
      item.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Bold);
      item.ToolTipText = "Set the prompt message to use within the getter context.";
    }

    /// <summary>
    /// Handles Enter in the At least and At most text boxes. Blank At most text means int.MaxValue,
    /// an open upper bound. Negative or unparsable text is ignored. An accepted value is recorded
    /// for undo before it is set. Escape closes the whole menu.
    /// </summary>
    private void MenuKeyDown(GH_MenuTextBox sender, KeyEventArgs e, bool atLeast)
    {
      switch (e.KeyCode)
      {
        case Keys.Return:
          var text = sender.Text;
          e.Handled = true;

          if (!atLeast && string.IsNullOrWhiteSpace(text))
            text = int.MaxValue.ToString();

          if (GH_Convert.ToInt32(text, out var number, GH_Conversion.Primary) && number >= 0)
          {
            if (atLeast)
            {
              this.RecordUndoEvent("Contextual AtLeast");
              AtLeast = number;
            }
            else
            {
              this.RecordUndoEvent("Contextual AtMost");
              AtMost = number;
            }

            this.ExpirePreview(true);
          }
          break;

        case Keys.Escape:
          sender.CloseEntireMenuStructure();
          break;
      }
    }

    private void Menu_AppendAtLeast(ToolStripDropDown menu)
    {
      var item = new ToolStripMenuItem("At least");
      item.ToolTipText = "Lower limit on input items";
      Menu_AppendTextItem(item.DropDown, $"{AtLeast}", (s, e) => MenuKeyDown(s, e, true), null, true, 200, true);
      menu.Items.Add(item);
    }

    private void Menu_AppendAtMost(ToolStripDropDown menu)
    {
      var item = new ToolStripMenuItem("At most");
      item.ToolTipText = "Upper limit on input items";
      // int.MaxValue shows as an empty box, which matches MenuKeyDown turning empty At most text
      // back into int.MaxValue.
      var text = AtMost == int.MaxValue ? "" : $"{AtMost}";
      Menu_AppendTextItem(item.DropDown, text, (s, e) => MenuKeyDown(s, e, false), null, true, 200, true);
      menu.Items.Add(item);
    }

    private void Menu_AppendTreeAccessToggle(ToolStripDropDown menu)
    {
      var item = new ToolStripMenuItem("Tree Access");
      item.ToolTipText = "If set to true, this input will override the At Most value when used with Hops";
      Menu_AppendItem(item.DropDown, "False", Menu_TreeAccessItemClicked, true, !TreeAccess);
      Menu_AppendItem(item.DropDown, "True", Menu_TreeAccessItemClicked, true, TreeAccess);
      menu.Items.Add(item);
    }

    /// <summary>
    /// Shared by both the False and True items; each click records undo and then flips the current
    /// value.
    /// </summary>
    private void Menu_TreeAccessItemClicked(object sender, EventArgs e)
    {
      this.RecordUndoEvent("Set Tree Access");
      TreeAccess = !TreeAccess;
    }

    private void Menu_AppendImmediate(ToolStripDropDown menu)
    {
      var item = Menu_AppendItem(menu, "Immediate", ImmediateClickedHandler, true, Immediate);
      item.ToolTipText = "Controls whether updates are allowed during the picking process.";
      // Only shown when Ctrl is held as the menu is built.
      item.Visible = Control.ModifierKeys.HasFlag(Keys.Control);
    }

    protected virtual void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      // nothing to add here
    }

    private void PromptClickedHandler(object sender, EventArgs e)
    {
      EditPromptDialog();
    }

    private void ImmediateClickedHandler(object sender, EventArgs e)
    {
      this.RecordUndoEvent("Contextual Immediacy");
      Immediate = !Immediate;
    }

    public void EditPromptDialog()
    {
      // The prompt changes only when the dialog is confirmed and the text differs, so cancelling
      // or re-entering the same prompt leaves no undo record.
      if (Dialogs.ShowEditBox("Contextual prompt", "Specify the prompt message to be displayed while setting these values.", Prompt, false, out string text) && !string.Equals(Prompt, text))
      {
        RecordUndoEvent("Prompt");
        Prompt = text;
      }
    }

    /// <summary>
    /// Returns a copy of the bitmap, leaving the input unmodified. On the copy it fills a purple
    /// band over rows 16–22 of columns 0–23. It then sets white pixels: three horizontal lines over
    /// columns 1–8, dots at odd columns 11–21 on row 21, and a short mark around column 12 in rows
    /// 17–20.
    /// </summary>
    internal static System.Drawing.Bitmap ContextualiseIcon(System.Drawing.Bitmap bitmap)
    {
      var icon = (System.Drawing.Bitmap)bitmap.Clone();

      using (var graphics = System.Drawing.Graphics.FromImage(icon))
      {
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
        graphics.FillRectangle(System.Drawing.Brushes.Purple, 0, 16, 24, 7);
      }

      var white = System.Drawing.Color.White;

      for (int column = 1; column < 9; ++column)
      {
        icon.SetPixel(column, 17, white);
        icon.SetPixel(column, 19, white);
        icon.SetPixel(column, 21, white);
      }

      // Dots.
      for (int column = 11; column < 22; column += 2)
      {
        icon.SetPixel(column, 21, white);
      }

      icon.SetPixel(11, 17, white);
      icon.SetPixel(13, 17, white);
      icon.SetPixel(12, 18, white);
      icon.SetPixel(12, 19, white);
      icon.SetPixel(12, 20, white);

      return icon;
    }

    /// <summary>
    /// Integer wrapper over the double prompt: int.MinValue and int.MaxValue open the box empty via
    /// NaN, and results are clamped to the int range, so 1e12 becomes int.MaxValue and 2.7
    /// truncates to 2. Returns true only when the picked value differs from initial.
    /// </summary>
    protected bool PromptNumber(string title, string prompt, int initial, out int picked)
    {
      picked = initial;
      var val = (double)initial;

      if (initial == int.MinValue || initial == int.MaxValue)
        val = double.NaN;

      if (!PromptNumber(title, prompt, val, out var result))
        return false;

      if (result <= int.MinValue)
        picked = int.MinValue;
      else if (result >= int.MaxValue)
        picked = int.MaxValue;
      else
        picked = (int)result;

      return initial != picked;
    }

    /// <summary>
    /// Returns false when the dialog is cancelled, the text is unchanged, the text does not parse
    /// as a number, or it parses to the initial value. picked stays at initial unless a numeric
    /// result was parsed.
    /// </summary>
    protected bool PromptNumber(string title, string prompt, double initial, out double picked)
    {
      picked = initial;
      // The round-trip format keeps the full value, so an unedited box compares equal to
      // initialStr and is rejected before any parsing.
      var initialStr = initial.ToString("R");

      if (initial == double.MinValue || initial == double.MaxValue || double.IsNaN(initial))
        initialStr = string.Empty;

      if (!Dialogs.ShowEditBox(title, prompt, initialStr, false, out var numberText))
        return false;

      if (string.Equals(initialStr, numberText, StringComparison.Ordinal))
        return false;

      var value = GH_Convert.ParseExpression(numberText, true);

      if (!value.IsNumeric)
        return false;

      picked = value._Double;

      if (picked.Equals(initial))
        return false;

      return true;
    }

    /// <summary>
    /// Stores the four settings before the base data; a null Prompt is written as an empty string.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetString("Prompt", Prompt ?? string.Empty);
      writer.SetInt32("AtLeast", AtLeast);
      writer.SetInt32("AtMost", AtMost);
      writer.SetBoolean("TreeAccess", TreeAccess);
      return base.Write(writer);
    }

    public abstract string VolatileDataToJsonArray(int padding);

    /// <summary>
    /// Resets to the defaults, then applies the legacy Singular flag (true gives 1..1, false gives
    /// 1..int.MaxValue), then lets explicit AtLeast and AtMost keys override it. A file carrying
    /// all three keys therefore ends up with the explicit counts.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      Prompt = reader.GetString("Prompt");
      AtLeast = defaultAtLeast;
      AtMost = defaultAtMost;
      TreeAccess = defaultTreeAccess;

      var singular = false;
      if (reader.TryGetBoolean("Singular", ref singular))
      {
        if (singular)
        {
          AtLeast = 1;
          AtMost = 1;
        }
        else
        {
          AtLeast = 1;
          AtMost = int.MaxValue;
        }
      }

      var atLeast = 0;
      if (reader.TryGetInt32("AtLeast", ref atLeast))
      {
        AtLeast = atLeast;
      }

      var atMost = 0;
      if (reader.TryGetInt32("AtMost", ref atMost))
      {
        AtMost = atMost;
      }

      var treeAccess = false;
      if (reader.TryGetBoolean("TreeAccess", ref treeAccess))
      {
        TreeAccess = treeAccess;
      }

      return base.Read(reader);
    }

    /// <summary>
    /// Conversion pair used by assignment (ToT, for items not already T) and by ContextualData
    /// (FromT).
    /// </summary>
    protected abstract T ToT(object value);
    protected abstract object FromT(T value);
  }
}
