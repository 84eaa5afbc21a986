using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace Tests.Toolbars
{
  /// <summary>
  /// Part 026: the toolbar plug-in's files, commands, forms and hidden commands, run from the host's command line on
  /// a toolbar file made here: group "Drawing" of toolbars "Points" (button Origin) and "Lines" (button Diagonal with a
  /// left and a right macro); macros "Origin point" (with a bitmap), "Diagonal line", "Other diagonal" and "Origin
  /// again" (the same script as "Origin point").
  /// </summary>
  public class ToolbarsTests
  {
    static string Png(int size)
    {
      using (var bitmap = new Bitmap(size, size))
      using (var stream = new MemoryStream())
      {
        using (var g = Graphics.FromImage(bitmap))
          g.Clear(Color.Red);
        bitmap.Save(stream, ImageFormat.Png);
        return Convert.ToBase64String(stream.ToArray());
      }
    }

    static string Bitmaps(string id) => string.Concat(new[] { ("small", 16), ("normal", 24), ("large", 32) }.Select(b =>
      $"<{b.Item1}_bitmap item_width=\"{b.Item2}\" item_height=\"{b.Item2}\"><bitmap_item guid=\"{id}\" index=\"0\" /><bitmap>{Png(b.Item2)}</bitmap></{b.Item1}_bitmap>"));

    static string Macro(string id, string text, string script, string bitmap = null) =>
      $"<macro_item guid=\"{id}\"{(bitmap == null ? "" : $" bitmap_id=\"{bitmap}\"")}><text><locale_1033>{text}</locale_1033></text><tooltip><locale_1033>{text}</locale_1033></tooltip><script>{script}</script></macro_item>";

    /// <summary>Writes the toolbar file NAME.rui (with an id of its own) in a new folder; returns its path.</summary>
    static string Sample(string name)
    {
      var path = Path.Combine(HostSession.Folder(), name + ".rui");
      const string bitmap = "3ca3c26a-9a36-4aa1-bacc-3b1ed5ad9c4d";
      File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<RhinoUI major_ver=""3"" minor_ver=""0"" guid=""{Guid.NewGuid()}"">
  <tool_bar_groups><tool_bar_group guid=""21111111-2222-4333-8444-555555555555""><text><locale_1033>Drawing</locale_1033></text>
    <tool_bar_group_item guid=""31111111-2222-4333-8444-555555555555""><text><locale_1033>Points</locale_1033></text><tool_bar_id>41111111-2222-4333-8444-555555555555</tool_bar_id></tool_bar_group_item>
    <tool_bar_group_item guid=""32111111-2222-4333-8444-555555555555""><text><locale_1033>Lines</locale_1033></text><tool_bar_id>42111111-2222-4333-8444-555555555555</tool_bar_id></tool_bar_group_item>
  </tool_bar_group></tool_bar_groups>
  <tool_bars>
    <tool_bar guid=""41111111-2222-4333-8444-555555555555""><text><locale_1033>Points</locale_1033></text>
      <tool_bar_item guid=""51111111-2222-4333-8444-555555555555""><text><locale_1033>Origin</locale_1033></text><left_macro_id>61111111-2222-4333-8444-555555555555</left_macro_id></tool_bar_item></tool_bar>
    <tool_bar guid=""42111111-2222-4333-8444-555555555555""><text><locale_1033>Lines</locale_1033></text>
      <tool_bar_item guid=""52111111-2222-4333-8444-555555555555""><text><locale_1033>Diagonal</locale_1033></text><left_macro_id>62111111-2222-4333-8444-555555555555</left_macro_id><right_macro_id>63111111-2222-4333-8444-555555555555</right_macro_id></tool_bar_item></tool_bar>
  </tool_bars>
  <macros>{Macro("61111111-2222-4333-8444-555555555555", "Origin point", "_Point 0,0,0", bitmap)}{Macro("62111111-2222-4333-8444-555555555555", "Diagonal line", "_Line 0,0,0 1,1,0")}{Macro("63111111-2222-4333-8444-555555555555", "Other diagonal", "_Line 1,0,0 0,1,0")}{Macro("64111111-2222-4333-8444-555555555555", "Origin again", "_Point 0,0,0")}</macros>
  <bitmaps>{Bitmaps(bitmap)}</bitmaps>
</RhinoUI>");
      return path;
    }

    /// <summary>Runs the lines after opening the file (scripted Toolbar command).</summary>
    static string Run(string file, params string[] lines) => HostSession.Run(new[] { $"-Toolbar Collection Open {file}", "" }.Concat(lines).ToArray());

    static XmlDocument Xml(string path)
    {
      var doc = new XmlDocument();
      doc.Load(path);
      return doc;
    }

    static string Texts(XmlDocument doc, string xpath) => string.Join("|", doc.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText));

    [Fact]
    public void LoadingReadsTheDefaultFileAndAUserFile()
    {
      var file = Sample("load");
      var output = Run(file, "-Toolbar Collection List", "");
      Assert.Contains("\tdefault\t" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "UI", "default.rui"), output);
      Assert.Contains("\tload\t" + file, output);
    }

    [Fact]
    public void InteractiveToolbarShowsItsOptionsPageAndTheSizeAndStylesPageKeepsItsSettings()
    {
      var output = HostSession.Run("Toolbar", "Press OK",
        "OptionsPage \"Size and Styles\"", "Select m_comboButtonSize Large", "Press OK",
        "OptionsPage \"Size and Styles\"", "Controls", "Select m_comboButtonSize Medium", "Press OK");
      Assert.Contains("Dialog \"Options - Toolbars\"", output);
      Assert.Contains("ComboBox m_comboButtonSize \"Large\"", output);
    }

    [Fact]
    public void ShowToolbarShowsAToolbarByName()
    {
      var file = Sample("show");
      var output = Run(file, "ShowToolbar show.Lines", "-Toolbar Group show Show Lines", "", "ShowToolbar Nope");
      Assert.Contains("Show toolbar group \"Lines\"? <Yes>", output);
      Assert.Contains("Unable to locate toolbar Nope", output);
    }

    [Fact]
    public void PopupToolbarFindsTheToolbarByNameAndEndsAtTheScreenDpiQuery()
    {
      var file = Sample("popup");
      var output = Run(file, "PopupToolbar popup.Points", "PopupToolbar Nope");
      Assert.Contains("[Pop-up Toolbar Error] Unable to pop-up toolbar \"popup.Points\"", output);
      Assert.Contains("[Pop-up Toolbar Error] No toolbar or group named \"Nope\"", output);
    }

    [Fact]
    public void ToolbarButtonRunsItsMacroThroughTheHostScript()
    {
      var file = Sample("button");
      var output = Run(file, "New", "ToolbarButton button \"Diagonal line\"", "ToolbarButton button Nope", "List");
      Assert.Contains("No macro \"Nope\" in \"button\".", output);
      Assert.Contains("0: LineCurve \"\" 0,0,0 to 1,1,0", output);
    }

    [Fact]
    public void RuiFileEditFormAddsAButtonToTheSelectedToolbar()
    {
      var file = Sample("edit");
      var output = Run(file, "OptionsPage Toolbars", "Select listBoxFiles edit", "Press toolStripMenuItemEditCollection",
        "Select listViewToolBars Points", "Press toolStripButtonToolBarAddItem", "Press buttonClose", "Press OK", "-Toolbar Collection Save edit", "");
      Assert.Contains("Dialog \"RuiFileEditForm\"", output);
      Assert.Equal(2, Xml(file).SelectNodes("/RhinoUI/tool_bars/tool_bar[text/locale_1033='Points']/tool_bar_item").Count);
    }

    [Fact]
    public void MacroLibraryAddsAMacroWithABitmapAndTheFileIsWrittenBack()
    {
      var file = Sample("macros");
      var image = Path.Combine(Path.GetDirectoryName(file), "blue.png");
      File.WriteAllBytes(image, Convert.FromBase64String(Png(24)));
      var output = Run(file, "MacroLibrary", "Select listFiles macros", "Press OK", "Press buttonNew", "Type textBoxName \"Grid point\"",
        "Type textBoxScript \"_Point 5,5,0\"", "Select listBoxMacros \"Diagonal line\"", "Press buttonBitmap", "Press importBitmapToolStripMenuItem", image,
        "Press buttonOK", "Press buttonOK", "-Toolbar Collection Save macros", "");
      Assert.Contains("Dialog \"BitmapEditor\"", output);
      Assert.Equal("_Point 5,5,0", Xml(file).SelectSingleNode("/RhinoUI/macros/macro_item[text/locale_1033='Grid point']/script").InnerText);
      var macro = Xml(file).SelectSingleNode("/RhinoUI/macros/macro_item[text/locale_1033='Diagonal line']");
      Assert.NotNull(Xml(file).SelectSingleNode($"/RhinoUI/bitmaps/normal_bitmap/bitmap_item[@guid='{macro.Attributes["bitmap_id"].Value}']"));
    }

    [Fact]
    public void ScriptedToolbarMakesOpensSavesAndClosesFiles()
    {
      var file = Sample("script");
      var folder = Path.GetDirectoryName(file);
      var copy = Path.Combine(folder, "scriptcopy.rui");
      File.WriteAllText(Path.Combine(folder, "taken.rui"), "");
      var output = Run(file,
        $"-Toolbar Collection New {Path.Combine(folder, "taken.rui")}", "",
        $"-Toolbar Collection Open {Path.Combine(folder, "missing.rui")}", "",
        "-Toolbar Toolbar script New Extra", "",
        "-Toolbar Toolbar script New Points", "",
        "-Toolbar Group script New Tools", "",
        $"-Toolbar Collection SaveAs script {copy}", "",
        "-Toolbar Collection Close scriptcopy", "",
        "-Toolbar Collection List", "");
      Assert.Contains("File name already in use", output);
      Assert.Contains("File not found", output);
      Assert.Contains("Name is currently in use, choose a different name", output);
      Assert.DoesNotContain("\tscriptcopy\t", output.Substring(output.LastIndexOf("Command: -Toolbar Collection List")));
      var doc = Xml(copy);
      Assert.Equal("Points|Lines|Extra", Texts(doc, "/RhinoUI/tool_bars/tool_bar/text/locale_1033"));
      Assert.Equal("Drawing|Tools", Texts(doc, "/RhinoUI/tool_bar_groups/tool_bar_group/text/locale_1033"));
    }
  }
}
