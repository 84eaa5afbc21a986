/*
 * Exports one loaded RUI file's toolbar buttons as a folder of HTML pages with PNG icons.
 * RunCommand asks the user to pick a loaded RUI file by alias and an output folder. It clears and
 * refills image/Command_Icons with one PNG for each macro that has a toolbar bitmap, then clears
 * the HTML folder. For every distinct left-click macro on any toolbar, it groups the buttons that
 * use that macro on their left or right click and writes one page. The grouping reaches
 * WriteNewHandler through m_macro, m_lr and m_rl, which are set just before each
 * FileWriter.WriteNew call and cleared after it, while m_bitmap_dictionary holds the icon map for
 * the whole run.
 */
using System;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Rhino.UI.Controls;
using System.Drawing.Imaging;
using System.Drawing;

namespace Toolbars.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CommandDocumentToolBarButtons : Command
    {
        /// <summary>
        /// Output folder offered in the folder dialog; kept on the command instance so the next run
        /// starts in the last folder chosen, and seeded with the user's Personal folder when empty
        /// or whitespace.
        /// </summary>
        string m_sDefaultFolder;

        /// <summary>
        /// Macro whose page WriteNewHandler is writing; non-null only during a WriteNew call.
        /// </summary>
        Macro m_macro = null;

        /// <summary>
        /// Maps a macro ID to the full path of the PNG saved for it, so pages can show the icon of
        /// a button's left macro; macros without a bitmap have no entry.
        /// </summary>
        Dictionary<Guid, string> m_bitmap_dictionary = null;

        /// <summary>
        /// Groups of buttons whose left macro is the current macro, keyed by "leftId;rightId", so
        /// buttons that share both macros land in one section.
        /// </summary>
        Dictionary<string, List<ToolBarItem>> m_lr = null;
        /// <summary>
        /// Groups of buttons whose right macro is the current macro, keyed the same
        /// "leftId;rightId" way.
        /// </summary>
        Dictionary<string, List<ToolBarItem>> m_rl = null;

        public override string EnglishName { get { return "DocumentToolBarButtons"; } }

        /// <summary>
        /// Replaces each character reported by Path.GetInvalidFileNameChars with an underscore,
        /// e.g. "Line/Arc" becomes "Line_Arc"; results can still collide, which callers resolve by
        /// numbering.
        /// </summary>
        static string MakeValidFileName(string s)
        {
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidFileNameChars)
            {
                s = s.Replace(c, '_');
            }
            return s;
        }

        /// <summary>
        /// Returns the prompt's own result when the alias prompt does not succeed, Cancel when no
        /// option was picked or the folder dialog is dismissed, Failure when the alias matches no
        /// file, and Success once export starts.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (string.IsNullOrWhiteSpace(m_sDefaultFolder))
            {
                m_sDefaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            Result rc = Result.Cancel;

            using(FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Each loaded RUI file is offered as a command-line option named by its alias; the
                // picked option's English name is looked up again below to recover the file.
                GetOption get_file_go = new GetOption();
                get_file_go.SetCommandPrompt("File to process");
                foreach (RuiFile rui_file in RuiEnvironment.FileCollection)
                {
                    get_file_go.AddOption(rui_file.FileAlias);
                }
                get_file_go.Get();
                if (get_file_go.CommandResult() != Result.Success)
                {
                    return get_file_go.CommandResult();
                }

                CommandLineOption option = get_file_go.Option();
                if(null == option)
                {
                    return Result.Cancel;
                }

                RhinoApp.WriteLine("Option: Name(" + option.EnglishName + ")");
                // FileAliasIndex turns the alias back into an index and FileFrom returns the file;
                // a null result ends the command with Failure.
                RuiFile rui_file_selected = RuiEnvironment.FileCollection.FileFrom(RuiEnvironment.FileCollection.FileAliasIndex(option.EnglishName));
                if (null == rui_file_selected)
                {
                    return Result.Failure;
                }

                dialog.Description = "Output Folder";
                dialog.SelectedPath = m_sDefaultFolder;
                if(dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    m_sDefaultFolder = dialog.SelectedPath;

                    rc = Result.Success;

                    // Icons go to <output>/image/Command_Icons, the folder the pages reference as
                    // ../image/Command_Icons/ from the HTML folder.
                    string icon_folder_path = dialog.SelectedPath + Path.DirectorySeparatorChar + "image" + Path.DirectorySeparatorChar + "Command_Icons";
                    {
                        if (!Directory.Exists(icon_folder_path))
                        {
                            Directory.CreateDirectory(icon_folder_path);
                        }

                        // Existing PNGs are deleted first, so any name clash in the loop below
                        // comes only from macros exported in this run.
                        string[] fileList = System.IO.Directory.GetFiles(icon_folder_path, "*.png");
                        if(null != fileList && 0 != fileList.Length)
                        {
                            foreach(string file in fileList)
                            {
                                File.Delete(file);
                            }
                        }

                        // The trailing separator lets file names be appended directly.
                        icon_folder_path += Path.DirectorySeparatorChar;
                    }

                    Dictionary<Guid, string> bitmap_dictionary = new Dictionary<Guid, string>();

                    foreach(Macro macro in rui_file_selected.Macros)
                    {
                        // Only the toolbar-size bitmap is exported; a macro with no such bitmap
                        // gets no PNG and no dictionary entry.
                        Bitmap bitmap = rui_file_selected.Bitmaps.CachedExtractedBitmap(RuiSettings.ToolBar, macro.BitmapId);
                        if(null != bitmap)
                        {
                            string file_name = icon_folder_path + MakeValidFileName(macro.TextString);
                            string file_path = file_name + ".png";

                            // Numbers clashing names: if "Circle.png" exists the next try is
                            // "Circle1.png", then "Circle2.png".
                            int ki = 0;
                            while(File.Exists(file_path))
                            {
                                file_path = file_name + ++ki + ".png";
                            }

                            bitmap.Save(file_path, ImageFormat.Png);

                            bitmap_dictionary.Add(macro.ID, file_path);
                        }
                    }

                    // Pages go to <output>/HTML, a sibling of the image folder; .htm files already
                    // there are deleted.
                    string html_folder_path = dialog.SelectedPath + Path.DirectorySeparatorChar + "HTML";
                    {
                        if (!Directory.Exists(html_folder_path))
                        {
                            Directory.CreateDirectory(html_folder_path);
                        }
                        if (!Directory.Exists(html_folder_path))
                        {
                            Directory.CreateDirectory(html_folder_path);
                        }

                        string[] fileList = System.IO.Directory.GetFiles(html_folder_path, "*.htm");
                        if (null != fileList && 0 != fileList.Length)
                        {
                            foreach (string file in fileList)
                            {
                                File.Delete(file);
                            }
                        }

                        html_folder_path += Path.DirectorySeparatorChar;
                    }

                    // Published before the page loop because WriteNewHandler reads icons from this
                    // field, not from the local.
                    m_bitmap_dictionary = bitmap_dictionary;
                    {
                        // Records each left macro ID that already has a page, so a command placed
                        // on several toolbars yields one page.
                        Dictionary<Guid, ToolBarItem> map = new Dictionary<Guid, ToolBarItem>();

                        for (int i = 0; i < rui_file_selected.ToolBars.Count; i++)
                        {
                            ToolBar parent_toolbar = rui_file_selected.ToolBars.Item(i);
                            for (int j = 0; j < parent_toolbar.Count; j++)
                            {
                                ToolBarItem item = parent_toolbar[j];

                                Macro macro = item.LeftMacro;
                                // Buttons with no left macro, or whose left macro already has a
                                // page, are skipped.
                                if (null != macro && !map.ContainsKey(macro.ID))
                                {
                                    Dictionary<string, List<ToolBarItem>> lr = new Dictionary<string, List<ToolBarItem>>();
                                    Dictionary<string, List<ToolBarItem>> rl = new Dictionary<string, List<ToolBarItem>>();
                                    // The first group is seeded with the button that introduced
                                    // the macro; every list added to lr or rl starts with one
                                    // item, so WriteNewHandler can read pair.Value[0].
                                    List<ToolBarItem> list = new List<ToolBarItem>();
                                    list.Add(item);
                                    lr.Add(macro.ID + ";" + item.RightMacroId, list);
                                    map.Add(macro.ID, item);

                                    // Page names use the same sanitizing and numbering as the
                                    // icons, with a .html extension.
                                    string file_name = html_folder_path + MakeValidFileName(macro.TextString);
                                    string file_path = file_name + ".html";
                                    int ki = 0;
                                    while (File.Exists(file_path))
                                    {
                                        file_path = file_name + ++ki + ".html";
                                    }

                                    // Scans every button on every toolbar again to find the others
                                    // that use this macro on either click.
                                    for (int k = 0; k < rui_file_selected.ToolBars.Count; k++)
                                    {
                                        ToolBar scanned_toolbar = rui_file_selected.ToolBars.Item(k);
                                        for (int l = 0; l < scanned_toolbar.Count; l++)
                                        {
                                            ToolBarItem scanned_item = scanned_toolbar[l];
                                            if(scanned_item.ID == parent_toolbar.ID && scanned_toolbar.ID == parent_toolbar.ID)
                                            {
                                                continue;
                                            }

                                            // A button whose left macro is this macro joins the lr
                                            // group for its right macro, creating that group on
                                            // first sight.
                                            if(macro.ID == scanned_item.LeftMacroId)
                                            {
                                                string key = macro.ID + ";" + scanned_item.RightMacroId;
                                                if(lr.ContainsKey(key))
                                                {
                                                    lr[key].Add(scanned_item);
                                                }
                                                else
                                                {
                                                    List<ToolBarItem> items = new List<ToolBarItem>();
                                                    items.Add(scanned_item);
                                                    lr.Add(key, items);
                                                }
                                            }
                                            else if(macro.ID == scanned_item.RightMacroId)
                                            {
                                                // Keyed by the button's left macro, so each
                                                // distinct left macro gets its own rl section.
                                                string key = scanned_item.LeftMacroId + ";" + macro.ID;
                                                if (rl.ContainsKey(key))
                                                {
                                                    rl[key].Add(scanned_item);
                                                }
                                                else
                                                {
                                                    List<ToolBarItem> items = new List<ToolBarItem>();
                                                    items.Add(scanned_item);
                                                    rl.Add(key, items);
                                                }
                                            }
                                        }
                                    }

                                    // WriteNew's callback receives only the XmlWriter, so the page
                                    // data travels through these fields and is cleared right after
                                    // the write.
                                    m_macro = macro;
                                    m_lr = lr;
                                    m_rl = rl;
                                    Rhino.UI.XML.FileWriter.WriteNew(file_path, System.Text.Encoding.UTF8, WriteNewHandler);
                                    m_macro = null;
                                    m_lr = null;
                                    m_rl = null;
                                }
                            }
                        }
                    }
                }
            }
            // Reached after success and after a cancelled folder dialog; the earlier returns
            // inside the block skip it. Clearing the fields keeps no state into the next run.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            m_bitmap_dictionary = null;

            m_macro = null;
            m_lr = null;
            m_rl = null;

            return rc;
        }

        /// <summary>
        /// Writes one page as html/body: the macro's text, a "Toolbars" heading, then one section
        /// per group, first every lr group and then every rl group. Each section has an empty
        /// Option-Title paragraph, a paragraph linking the distinct toolbars that hold the group's
        /// buttons, an icon paragraph, and one row for each non-null left and right macro of the
        /// group's first button.
        /// </summary>
        private void WriteNewHandler(XmlWriter writer)
        {
            writer.WriteStartElement("html");
            {
                writer.WriteStartElement("body");
                {
                    writer.WriteElementString("p", m_macro.TextString);

                    writer.WriteStartElement("p");
                    {
                        writer.WriteAttributeString("class", "Option-Head");
                        writer.WriteString("Toolbars");
                    }
                    writer.WriteEndElement(); // </p>

                    for (int i = 0; i < 2; i++)
                    {
                        // A null dictionary is skipped, so with neither set only the text and
                        // heading are written.
                        Dictionary<string, List<ToolBarItem>> dic = (0 == i) ? m_lr : m_rl;
                        if (null != dic)
                        {
                            foreach (KeyValuePair<string, List<ToolBarItem>> pair in dic)
                            {
                                writer.WriteStartElement("p");
                                {
                                    writer.WriteAttributeString("class", "Option-Title");
                                }
                                writer.WriteEndElement(); // </p>

                                // Collects the distinct parent toolbars of the group's buttons in
                                // first-seen order.
                                List<ToolBar> toolbars = new List<ToolBar>();
                                for (int j = 0; j < pair.Value.Count; j++)
                                {
                                    if (!toolbars.Contains(pair.Value[j].ParentItem))
                                    {
                                        toolbars.Add(pair.Value[j].ParentItem);
                                    }
                                }

                                writer.WriteStartElement("p");
                                {
                                    writer.WriteAttributeString("class", "Option-Title");

                                    // Separators are normal-weight spans: "and " before the last
                                    // toolbar and ", " before each other toolbar after the first.
                                    for (int j = 0; j < toolbars.Count; j++)
                                    {
                                        if (0 != j)
                                        {
                                            writer.WriteStartElement("span");
                                            writer.WriteAttributeString("style", "font-weight: normal;");
                                            writer.WriteString((j == (toolbars.Count - 1)) ? "and " : ", ");
                                            writer.WriteEndElement(); // </span>
                                        }

                                        writer.WriteStartElement("a");
                                        writer.WriteAttributeString("href", "../ToolbarMap/" + toolbars[j].TextString + "_Toolbar.htm");
                                        writer.WriteAttributeString("style", "font-weight: bold; position: relative;");
                                        writer.WriteString(toolbars[j].TextString);
                                        writer.WriteEndElement(); // </a>
                                    }
                                }
                                writer.WriteEndElement(); // </p>

                                writer.WriteStartElement("p");
                                {
                                    writer.WriteAttributeString("class", "Option-Description");

                                    // The icon belongs to the left macro of the group's first
                                    // button and is referenced by file name only; no img is
                                    // written when that macro had no bitmap.
                                    if (null != m_bitmap_dictionary && m_bitmap_dictionary.ContainsKey(pair.Value[0].LeftMacroId))
                                    {
                                        writer.WriteStartElement("img");
                                        {
                                            writer.WriteAttributeString("src", "../image/Command_Icons/" + Path.GetFileName(m_bitmap_dictionary[pair.Value[0].LeftMacroId]));
                                            writer.WriteAttributeString("alt", "");
                                            writer.WriteAttributeString("style", "border: none;");
                                            writer.WriteAttributeString("width", "24");
                                            writer.WriteAttributeString("height", "24");
                                            writer.WriteAttributeString("border", "0");
                                        }
                                        writer.WriteEndElement(); // </img>
                                    }
                                }
                                writer.WriteEndElement(); // </p>

                                // Pass 0 writes the left-click row and pass 1 the right-click row,
                                // each with its mouse image; a button with no right macro gets
                                // only the left row.
                                for (int j = 0; j < 2; j++)
                                {
                                    Macro macro = (0 == j) ? pair.Value[0].LeftMacro : pair.Value[0].RightMacro;
                                    if (null != macro)
                                    {
                                        writer.WriteStartElement("p");
                                        {
                                            writer.WriteAttributeString("class", "Option-Description-2");

                                            writer.WriteStartElement("img");
                                            {
                                                writer.WriteAttributeString("src", (0 == j) ? "../image/Keys_Mice/tooltipmouseleft.png" : "../image/Keys_Mice/tooltipmouseright.png");
                                                writer.WriteAttributeString("alt", "");
                                                writer.WriteAttributeString("style", "border: none;");
                                                writer.WriteAttributeString("width", "13");
                                                writer.WriteAttributeString("height", "11");
                                                writer.WriteAttributeString("border", "0");
                                            }
                                            writer.WriteEndElement(); // </img>
                                            writer.WriteString(macro.TextString);
                                        }
                                        writer.WriteEndElement(); // </p>
                                    }
                                }
                            }
                        }

                    }
                }
                writer.WriteEndElement(); // </body>
            }
            writer.WriteEndElement(); // </html>
        }
    }
}
