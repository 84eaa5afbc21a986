/*
 * Builds toolbar files here, opens them in host sessions through the plug-in's scripted Toolbar
 * command, drives its forms with Press, Select and Type lines, and then reads the saved XML back.
 * Sample writes a fixed set of groups, toolbars, buttons and macros whose ids later tests name
 * directly, and AddToLines with Button adds buttons to it by text replacement. Files written
 * beside a sample, such as bitmaps, pages and copies, go into the sample's own folder. Tests that
 * close or delete the default file open or write it again before they end.
 */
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
    /// <summary>
    /// Fills a square bitmap with red and returns it as base64 PNG text, the form the bitmap
    /// elements hold.
    /// </summary>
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

    /// <summary>
    /// Builds the small, normal and large strips at 16, 24 and 32 pixels, each holding one image at
    /// index 0 under the given bitmap id.
    /// </summary>
    static string Bitmaps(string id) => string.Concat(new[] { ("small", 16), ("normal", 24), ("large", 32) }.Select(b =>
      $"<{b.Item1}_bitmap item_width=\"{b.Item2}\" item_height=\"{b.Item2}\"><bitmap_item guid=\"{id}\" index=\"0\" /><bitmap>{Png(b.Item2)}</bitmap></{b.Item1}_bitmap>"));

    /// <summary>
    /// The bitmap_id attribute is written only when a bitmap id is given; the tooltip repeats the
    /// text.
    /// </summary>
    static string Macro(string id, string text, string script, string bitmap = null) =>
      $"<macro_item guid=\"{id}\"{(bitmap == null ? "" : $" bitmap_id=\"{bitmap}\"")}><text><locale_1033>{text}</locale_1033></text><tooltip><locale_1033>{text}</locale_1033></tooltip><script>{script}</script></macro_item>";

    /// <summary>Writes the toolbar file NAME.rui (with an id of its own) in a new folder; returns its path.</summary>
    static string Sample(string name)
    {
      // The file name without its extension becomes the collection name later commands use, as in
      // show.Lines.
      var path = Path.Combine(HostSession.Folder(), name + ".rui");
      // The one macro with a bitmap and the bitmap strips share this id.
      const string bitmap = "3ca3c26a-9a36-4aa1-bacc-3b1ed5ad9c4d";
      // Only the file's own guid is new on every call; every other id is fixed so tests can name
      // it.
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

    /// <summary>Adds the buttons to toolbar "Lines" of a file made by Sample.</summary>
    static void AddToLines(string file, params string[] buttons)
    {
      // The insert point is the exact closing text of the Diagonal button that Sample writes; in
      // any other file Replace finds nothing and the file is left as it was.
      const string last = "<right_macro_id>63111111-2222-4333-8444-555555555555</right_macro_id></tool_bar_item>";
      File.WriteAllText(file, File.ReadAllText(file).Replace(last, last + string.Concat(buttons)));
    }

    /// <summary>A button of macro ids LEFT and RIGHT (or none), with the XML MORE after them.</summary>
    static string Button(string id, string text, string left, string right = null, string more = "") =>
      $"<tool_bar_item guid=\"{id}\"><text><locale_1033>{text}</locale_1033></text><left_macro_id>{left}</left_macro_id>" +
      (right == null ? "" : $"<right_macro_id>{right}</right_macro_id>") + more + "</tool_bar_item>";

    /// <summary>Runs the lines after opening the file (scripted Toolbar command).</summary>
    static string Run(string file, params string[] lines) => HostSession.Run(new[] { $"-Toolbar Collection Open {file}", "", "" }.Concat(lines).ToArray());

    /// <summary>
    /// Loads a saved file for the XPath queries the tests make.
    /// </summary>
    static XmlDocument Xml(string path)
    {
      var doc = new XmlDocument();
      doc.Load(path);
      return doc;
    }

    /// <summary>
    /// Joins the inner text of every matching node with "|", in document order, so one string
    /// compares a whole list.
    /// </summary>
    static string Texts(XmlDocument doc, string xpath) => string.Join("|", doc.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText));

    [Fact]
    public void LoadingReadsTheDefaultFileAndAUserFile()
    {
      var file = Sample("load");
      var old = Path.Combine(Path.GetDirectoryName(file), "old.rui");
      // The copy differs only in its major version, 1 instead of 3.
      File.WriteAllText(old, File.ReadAllText(file).Replace("major_ver=\"3\"", "major_ver=\"1\""));
      // The List lines show each open file's name and path separated by tabs.
      var output = Run(file, $"-Toolbar Collection Open {old}", "", "", "-Toolbar Collection List", "", "");
      Assert.Contains("\tdefault\t" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "UI", "default.rui"), output);
      Assert.Contains("\tload\t" + file, output);
      // The old version is refused with this exception text, and the run goes on.
      Assert.Contains($"Error loading toolbar file \"{old}\".\nSystem.Exception: Invalid file version\nError reading file", output);
    }

    [Fact]
    public void InteractiveToolbarShowsItsOptionsPageAndTheSizeAndStylesPageKeepsItsSettings()
    {
      // The size is set to Large, then read back through Controls after the page is reopened, and
      // set to Medium again.
      var output = HostSession.Run("Toolbar", "Press OK",
        "OptionsPage \"Size and Styles\"", "Select m_comboButtonSize Large", "Press OK",
        "OptionsPage \"Size and Styles\"", "Controls", "Select m_comboButtonSize Medium", "Press OK");
      Assert.Contains("Dialog \"Options - Toolbars\"", output);
      // Controls shows the combo box still at Large.
      Assert.Contains("ComboBox m_comboButtonSize \"Large\"", output);
    }

    [Fact]
    public void ShowToolbarShowsAToolbarByName()
    {
      var file = Sample("show");
      // show.Lines names toolbar Lines of file show; the Group line's prompts are answered with
      // empty lines.
      var output = Run(file, "ShowToolbar show.Lines", "-Toolbar Group show Show Lines", "", "", "", "ShowToolbar Nope");
      Assert.Contains("Show toolbar group \"Lines\"? <Yes>", output);
      Assert.Contains("Unable to locate toolbar Nope", output);
    }

    [Fact]
    public void ToolbarNamePromptListsTheToolbars()
    {
      var file = Sample("names");
      var output = Run(file, "-Toolbar Toolbar names Show List", "Cancel");
      // Answering List prints each toolbar of the file, in file order.
      Assert.Contains("Toolbar name ( List ): List\nPoints\nLines\n", output);
    }

    [Fact]
    public void PopupToolbarFindsTheToolbarByNameAndEndsAtTheScreenDpiQuery()
    {
      var file = Sample("popup");
      // Both lookups end in an error: one for a toolbar that exists and one for a name that does
      // not.
      var output = Run(file, "PopupToolbar popup.Points", "PopupToolbar Nope");
      Assert.Contains("[Pop-up Toolbar Error] Unable to pop-up toolbar \"popup.Points\"", output);
      Assert.Contains("[Pop-up Toolbar Error] No toolbar or group named \"Nope\"", output);
    }

    [Fact]
    public void ToolbarButtonRunsItsMacroThroughTheHostScript()
    {
      var file = Sample("button");
      // A macro Bad running the unknown _Nothing is added to file button; ToolbarButton then runs
      // one macro by its text, the broken one and a missing one.
      var output = Run(file, "New", "MacroLibrary", "Select listFiles button", "Press OK", "Press buttonNew", "Type textBoxName Bad",
        "Type textBoxScript _Nothing", "Press buttonOK", "ToolbarButton button \"Diagonal line\"", "ToolbarButton button Bad", "ToolbarButton button Nope", "List");
      Assert.Contains("Macro: Bad\nUnknown command: Nothing", output);
      Assert.Contains("No macro \"Nope\" in \"button\".", output);
      // Diagonal line's script made a line from 0,0,0 to 1,1,0, the only object after New.
      Assert.Contains("0: LineCurve \"\" 0,0,0 to 1,1,0", output);
    }

    [Fact]
    public void RuiFileEditFormAddsAButtonAndAMacro()
    {
      var file = Sample("edit");
      // A button is added to Points and a new macro Browsed is made; the file is saved afterwards
      // so its XML shows both.
      var output = Run(file, "OptionsPage Toolbars", "Select listBoxFiles edit", "Press toolStripMenuItemEditCollection",
        "Select listViewToolBars Points", "Press toolStripButtonToolBarAddItem",
        "Press buttonNew", "Type textBoxName Browsed", "Type textBoxScript _List", "Select listBoxMacros \"Origin point\"",
        "Press buttonClose", "Press OK", "-Toolbar Collection Save edit", "", "");
      Assert.Contains("Dialog \"RuiFileEditForm\"", output);
      // Points held only Origin, so two items means one was added.
      Assert.Equal(2, Xml(file).SelectNodes("/RhinoUI/tool_bars/tool_bar[text/locale_1033='Points']/tool_bar_item").Count);
      Assert.Equal("_List", Xml(file).SelectSingleNode("/RhinoUI/macros/macro_item[text/locale_1033='Browsed']/script").InnerText);
    }

    [Fact]
    public void MacroLibraryAddsAMacroWithABitmapAndTheFileIsWrittenBack()
    {
      var file = Sample("macros");
      var image = Path.Combine(Path.GetDirectoryName(file), "blue.png");
      // The image is a 24 pixel red square made by Png.
      File.WriteAllBytes(image, Convert.FromBase64String(Png(24)));
      // The new macro Grid point is made, then Diagonal line is chosen and given the imported
      // image.
      var output = Run(file, "MacroLibrary", "Select listFiles macros", "Press OK", "Press buttonNew", "Type textBoxName \"Grid point\"",
        "Type textBoxScript \"_Point 5,5,0\"", "Select listBoxMacros \"Diagonal line\"", "Press buttonBitmap", "Press importBitmapToolStripMenuItem", image,
        "Press buttonOK", "Press buttonOK", "-Toolbar Collection Save macros", "", "");
      Assert.Contains("Dialog \"BitmapEditor\"", output);
      Assert.Equal("_Point 5,5,0", Xml(file).SelectSingleNode("/RhinoUI/macros/macro_item[text/locale_1033='Grid point']/script").InnerText);
      var macro = Xml(file).SelectSingleNode("/RhinoUI/macros/macro_item[text/locale_1033='Diagonal line']");
      // The id written on Diagonal line must match an item in the normal strip, the 24 pixel one.
      Assert.NotNull(Xml(file).SelectSingleNode($"/RhinoUI/bitmaps/normal_bitmap/bitmap_item[@guid='{macro.Attributes["bitmap_id"].Value}']"));
    }

    [Fact]
    public void PropertiesFormsShowAFilesCountsAndATabsName()
    {
      var file = Sample("props");
      // The file properties form is read through Controls, then the macro library is opened on the
      // same file and cancelled.
      var output = Run(file, "OptionsPage Toolbars", "Select listBoxFiles props", "Press toolStripMenuItemFileProperties", "Controls", "Press buttonCancel",
        "Press OK", "MacroLibrary", "Select listFiles props", "Press OK", "Press buttonCancel");
      Assert.Contains("Dialog \"RuiFilePropertiesForm\"", output);
      Assert.Contains("TextBox textBoxFileName \"" + file + "\"", output);
      // The sample holds two toolbars, Points and Lines.
      Assert.Contains("TextBox textBoxTBs \"2\"", output);
    }

    [Fact]
    public void MenuEditorOpensFromTheOptionsPage()
    {
      var file = Sample("menus");
      var output = Run(file, "OptionsPage Toolbars", "Select listBoxFiles menus", "Press toolStripMenuItemMenuEditor", "Press buttonOK", "Press OK");
      Assert.Contains("Dialog \"MenuEditorFormEx\"", output);
      // The log shows the OK press passing from the menu editor to the options dialog.
      Assert.Contains("MenuEditorFormEx: Press buttonOK\nButton: buttonOK\nOptions - Toolbars: Press OK", output);
    }

    [Fact]
    public void FindDuplicateMacrosKeepsOneMacroOfAScript()
    {
      var file = Sample("dupes");
      var defaultFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "UI", "default.rui");
      // The form looks at the first open file only.
      var output = HostSession.Run("-Toolbar Collection CloseAll", "", "", $"-Toolbar Collection Open {file}", "", "", "TestFindDuplicateMacros",
        "Select listBox1 \"POINT 0,0,0\"", "Press buttonDefault", "Press buttonClose", "-Toolbar Collection Save dupes", "", "",
        $"-Toolbar Collection Open {defaultFile}", "", "");
      Assert.Contains("Dialog \"FindDuplicateMacrosForm\"", output);
      // Origin again had the same script as Origin point and is gone; the three other macros stay
      // in order.
      Assert.Equal("Origin point|Diagonal line|Other diagonal", Texts(Xml(file), "/RhinoUI/macros/macro_item/text/locale_1033"));
    }

    [Fact]
    public void ToolbarResetClosesTheFilesAndDeletesTheDefaultFile()
    {
      var defaultFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "UI", "default.rui");
      // The default file's text is kept so it can be written back once the reset has deleted it.
      var kept = File.ReadAllText(defaultFile);
      // The first reset is cancelled; the second is confirmed and leaves no file open.
      var output = HostSession.Run("ToolbarReset", "Press Cancel", "ToolbarReset", "Press OK", "-Toolbar Collection List", "", "");
      Assert.False(File.Exists(defaultFile));
      File.WriteAllText(defaultFile, kept);
      // Writing the text back and opening the file again restores the default file for later
      // tests.
      HostSession.Run($"-Toolbar Collection Open {defaultFile}", "", "");
      Assert.Contains("ToolbarReset: Cancel", output);
      Assert.Contains("[Toolbar Reset] You must restart rhino for the Toolbars to finish resetting.", output);
      Assert.Contains("No open RUI files", output);
    }

    [Fact]
    public void ExtractRuiBitmapsWritesAPngOfEachMacroBitmap()
    {
      var file = Sample("extract");
      var folder = Path.GetDirectoryName(file);
      // The PNGs go into a subfolder named after the file, extract.
      Run(file, $"ExtractRuiBitmaps {folder} 1 1 1 1");
      using (var png = new Bitmap(Path.Combine(folder, "extract", "Origin point.png")))
        Assert.Equal(new Size(26, 26), png.Size);
      // Only Origin point has a bitmap, so exactly one PNG is written.
      Assert.Single(Directory.GetFiles(Path.Combine(folder, "extract")));
    }

    [Fact]
    public void DocumentToolBarButtonsWritesButtonImagesAndPages()
    {
      var file = Sample("document");
      var folder = Path.GetDirectoryName(file);
      // Images go to image/Command_Icons and pages to HTML, both under the folder given.
      Run(file, $"DocumentToolBarButtons document {folder}");
      Assert.True(File.Exists(Path.Combine(folder, "image", "Command_Icons", "Origin point.png")));
      Assert.Contains("Origin point", File.ReadAllText(Path.Combine(folder, "HTML", "Origin point.html")));
    }

    [Fact]
    public void DocumentToolBarButtonsWritesOnePageAMacroWithASectionForEachLeftMacroBesideIt()
    {
      var file = Sample("pages");
      var folder = Path.GetDirectoryName(file);
      const string origin = "61111111-2222-4333-8444-555555555555";
      // Origin point now sits on three more buttons: alone on the left, and on the right beside
      // Diagonal line and beside Other diagonal.
      AddToLines(file, Button("53111111-2222-4333-8444-555555555555", "Origin too", origin),
        Button("54111111-2222-4333-8444-555555555555", "Diagonal or origin", "62111111-2222-4333-8444-555555555555", origin),
        Button("55111111-2222-4333-8444-555555555555", "Other or origin", "63111111-2222-4333-8444-555555555555", origin));
      Run(file, $"DocumentToolBarButtons pages {folder}");
      // No numbered second page is made for Origin point, though several buttons use it.
      Assert.False(File.Exists(Path.Combine(folder, "HTML", "Origin point1.html")));
      var page = File.ReadAllText(Path.Combine(folder, "HTML", "Origin point.html"));
      // The page carries a section for each left macro the origin macro sits beside.
      Assert.Contains(">Diagonal line</p>", page);
      Assert.Contains(">Other diagonal</p>", page);
    }

    [Fact]
    public void TestMenuAssignBitmapsOpensItsFormAndEndsWithoutHostMenus()
    {
      var output = HostSession.Run("TestMenuAssignBitmaps", "Press buttonOK");
      Assert.Contains("Dialog \"AssignRhinoMenuBitmaps\"", output);
      Assert.Contains("System.Xml.XmlException: Invalid XML document. The document does not have a root element.", output);
    }

    [Fact]
    public void TestRuiCreateLibraryFileSplitsTheMacrosIntoALibrary()
    {
      var file = Sample("library");
      // split.rui keeps the toolbars, and its macros go to split.rui_lib beside it.
      var target = Path.Combine(Path.GetDirectoryName(file), "split.rui");
      HostSession.Run($"-TestRuiCreateLibraryFile {file} {target}");
      Assert.Empty(Xml(target).SelectNodes("/RhinoUI/macros/macro_item"));
      // All four macros of the sample move to the library.
      Assert.Equal(4, Xml(Path.ChangeExtension(target, ".rui_lib")).SelectNodes("/RhinoUI/macros/macro_item").Count);
    }

    [Fact]
    public void TranslationFilesAreWrittenAndCombined()
    {
      var file = Sample("english");
      var folder = Path.GetDirectoryName(file);
      // The first command writes texts.xml beside texts.rui; the second, with no language file
      // yet, stops with the message checked below.
      var output = HostSession.Run($"-TestRuiToEnglishXML {file} {Path.Combine(folder, "texts.rui")}",
        $"-TestRuiCombineWithXML {file} {Path.Combine(folder, "combined.rui")}");
      Assert.Contains("You must specify one or more language files", output);
      var texts = Path.Combine(folder, "texts.xml");
      Assert.Contains("English=\"Diagonal line\"", File.ReadAllText(texts));
      // A language file for 1036 is made by copying texts.xml and changing one Localized value.
      File.WriteAllText(Path.Combine(folder, "english_1036.xml"), File.ReadAllText(texts).Replace("Localized=\"Diagonal line\"", "Localized=\"Ligne diagonale\""));
      HostSession.Run($"-TestRuiCombineWithXML {file} {Path.Combine(folder, "combined.rui")}");
      // The combined file carries the changed text under locale_1036 of the same macro.
      Assert.Equal("Ligne diagonale", Xml(Path.Combine(folder, "combined.rui")).SelectSingleNode("//macro_item[text/locale_1033='Diagonal line']/text/locale_1036").InnerText);
    }

    [Fact]
    public void MacroStringsAreExtractedToAndImportedFromCsv()
    {
      var file = Sample("strings");
      // The extract command writes its CSV to a folder on the desktop, not beside the toolbar
      // file.
      var csv = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "TestExtractToolbarMacroStrings", "strings.csv");
      var edited = Path.Combine(Path.GetDirectoryName(file), "strings.csv");
      Run(file, "TestExtractToolbarMacroStrings");
      // Each row holds a macro's id, text, script and tooltip.
      Assert.Contains("\"62111111-2222-4333-8444-555555555555\",\"Diagonal line\",\"_Line 0,0,0 1,1,0\",\"Diagonal line\"", File.ReadAllText(csv));
      // The value replaced is Diagonal line followed by an empty field, which the check below
      // reads back as the tooltip.
      File.WriteAllText(edited, File.ReadAllText(csv).Replace("\",\"Diagonal line\",\"\"", "\",\"Draws a diagonal\",\"\""));
      // The CSV's file name picks the toolbar file, so nofile.csv names no open file.
      File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), "nofile.csv"), File.ReadAllText(edited));
      var output = HostSession.Run($"TestImportToolbarMacroStrings {Path.Combine(Path.GetDirectoryName(file), "nofile.csv")}",
        $"TestImportToolbarMacroStrings {edited}", "-Toolbar Collection Save strings", "", "");
      Assert.Contains("Can't find tool bar file \"nofile\"", output);
      Assert.Equal("Draws a diagonal", Xml(file).SelectSingleNode("//macro_item[text/locale_1033='Diagonal line']/tooltip/locale_1033").InnerText);
    }

    [Fact]
    public void ScriptedToolbarMakesOpensSavesAndClosesFiles()
    {
      var file = Sample("script");
      var folder = Path.GetDirectoryName(file);
      var copy = Path.Combine(folder, "scriptcopy.rui");
      // An empty taken.rui makes New refuse the name; missing.rui is never written, so Open cannot
      // find it.
      File.WriteAllText(Path.Combine(folder, "taken.rui"), "");
      // A toolbar Extra and a group Tools are added, a second Points is refused, and the file is
      // saved as a copy that is then closed.
      var output = Run(file,
        $"-Toolbar Collection New {Path.Combine(folder, "taken.rui")}", "", "",
        $"-Toolbar Collection Open {Path.Combine(folder, "missing.rui")}", "", "",
        "-Toolbar Toolbar script New Extra", "", "",
        "-Toolbar Toolbar script New Points", "", "",
        "-Toolbar Group script New Tools", "", "",
        $"-Toolbar Collection SaveAs script {copy}", "", "",
        "-Toolbar Collection Close scriptcopy", "", "",
        "-Toolbar Collection List", "", "");
      Assert.Contains("File name already in use", output);
      Assert.Contains("File not found", output);
      Assert.Contains("Name is currently in use, choose a different name", output);
      // Only the List that follows the Close is searched.
      Assert.DoesNotContain("\tscriptcopy\t", output.Substring(output.LastIndexOf("Command: -Toolbar Collection List")));
      var doc = Xml(copy);
      // The copy holds the new toolbar after the two from Sample, and the refused Points added
      // none.
      Assert.Equal("Points|Lines|Extra", Texts(doc, "/RhinoUI/tool_bars/tool_bar/text/locale_1033"));
      Assert.Equal("Drawing|Tools", Texts(doc, "/RhinoUI/tool_bar_groups/tool_bar_group/text/locale_1033"));
    }

    [Fact]
    public void AnUnlinkedButtonThatNamesAToolbarIsSavedUnlinked()
    {
      var file = Sample("unlinked");
      var copy = Path.Combine(Path.GetDirectoryName(file), "unlinkedcopy.rui");
      // The button's link element names toolbar Points with the style unlinked.
      AddToLines(file, Button("56111111-2222-4333-8444-555555555555", "More points", "61111111-2222-4333-8444-555555555555",
        more: "<link style=\"unlinked\">41111111-2222-4333-8444-555555555555</link>"));
      Run(file, $"-Toolbar Collection SaveAs unlinked {copy}", "", "");
      // The saved copy keeps that style.
      Assert.Equal("unlinked", Xml(copy).SelectSingleNode("//tool_bar_item[text/locale_1033='More points']/link/@style").Value);
    }
  }
}
