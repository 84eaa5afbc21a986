/*
 * Writes the user-string attributes of picked block instances to a CSV file. A GetObject subclass
 * limits picking to block instances that carry at least one user string. The command merges their
 * keys into a sorted dictionary, lets the user untick keys in interactive mode and asks for a file
 * path. It then writes a header row plus one row per picked instance. Values holding text-field
 * markup are evaluated against the instance before they are written.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.Commands.TestCommands
{
    /// <summary>
    /// This picking filter accepts an object only when it is a block instance whose attributes hold
    /// at least one user string.
    /// </summary>
    class GetBlockWithAttribute : GetObject
    {
        public override bool CustomGeometryFilter(RhinoObject obj, GeometryBase geom, ComponentIndex ci)
        {
            bool rc = false;

            InstanceObject instance = obj as InstanceObject;
            if (null != instance)
            {
                var user_data = instance.Attributes.GetUserStrings();
                if (user_data != null && user_data.Count > 0)
                {
                    rc = true;
                }
            }

            return rc;
        }
    }

    static class KeyValuePairEnumerableExtensions
    {
        /// <summary>
        /// Copies the pairs into a SortedDictionary; when a key repeats, the later pair's value
        /// replaces the earlier one.
        /// </summary>
        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TKey, TValue>(
            this IEnumerable<KeyValuePair<TKey, TValue>> l)
        {
            var dic = new SortedDictionary<TKey, TValue>();

            foreach (var pair in l)
            {
                dic[pair.Key] = pair.Value;
            }

            return dic;
        }

    }

    [CommandStyle(Style.Hidden)]
    public class TestExportBlockAttributes : Command
    {

        public override string EnglishName => "TestExportBlockAttributes";

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            var block_with_attribute = new GetBlockWithAttribute();
            block_with_attribute.SetCommandPrompt("Select blocks with attributes to export");
            // At least one instance must be picked, and a maximum of 0 sets no upper limit.
            block_with_attribute.GetMultiple(1, 0);

            if (block_with_attribute.CommandResult() != Result.Success)
                return block_with_attribute.CommandResult();

            // Keys from every picked instance are merged here. Each value starts true, meaning the
            // key will be exported, and the sorting fixes the column order.
            SortedDictionary<string, bool> all_attribute_keys = new SortedDictionary<string, bool>();
            foreach (var obj_ref in block_with_attribute.Objects())
            {
                InstanceObject instance = obj_ref.Object() as InstanceObject;
                if (null != instance)
                {
                    var user_data = instance.Attributes.GetUserStrings();
                    if (user_data != null && user_data.Count > 0)
                    {
                        foreach (string key in user_data.AllKeys)
                        {
                            all_attribute_keys[key] = true;
                        }
                    }
                }
            }

            // In scripted mode no list is shown, so every collected key stays selected.
            if (mode == RunMode.Interactive)
            {
                var select_keys = Rhino.UI.Dialogs.ShowCheckListBox("Export Block Attributes", "Check the blocks attributes to export.", all_attribute_keys.Keys.ToList(), all_attribute_keys.Values.ToList());
                // The checked states come back in the same sorted key order that was passed in; a
                // null or wrong-length result is treated as a cancel.
                if (null == select_keys || select_keys.Length != all_attribute_keys.Count)
                    return Result.Cancel;

                int select_idx = 0;
                foreach(string key in all_attribute_keys.Keys.ToList())
                {
                    // Keys and checks are paired by position, e.g. keys {Color, Part} with checks
                    // {false, true} export only Part.
                    all_attribute_keys[key] = select_keys[select_idx++];
                }

            }

            string file_path = null;
            if (mode == RunMode.Interactive)
            {
                var dlg = new Rhino.UI.SaveFileDialog
                {
                    Title = EnglishName,
                    Filter = "Comma-Separated Value (*.csv)|*.csv||",
                    DefaultExt = "csv"
                };
                if (!dlg.ShowSaveDialog())
                    return Result.Cancel;

                file_path = dlg.FileName;

            }
            else
            {
                var rc = RhinoGet.GetString("Save file name", false, ref file_path);
                if (rc != Result.Success)
                    return rc;
            }

            // Surrounding spaces are removed before the emptiness test, so a blank entry ends the
            // command with Nothing.
            file_path = file_path.Trim();
            if (String.IsNullOrEmpty(file_path))
                return Result.Nothing;
            // A name without an extension gets .csv added, e.g. "parts" becomes "parts.csv"; an
            // existing extension such as ".txt" is kept.
            if (!Path.HasExtension(file_path))
                file_path = Path.ChangeExtension(file_path, ".csv");

            // Only keys left checked become columns, and they stay in sorted order.
            var selected_attribute_keys = all_attribute_keys.Where(x => x.Value).ToSortedDictionary<string,bool>();
            var attribute_key_list = selected_attribute_keys.Keys.ToList();

            var sep = ",";
            var sb = new StringBuilder();

            List<string> headers = new List<string>();
            headers.Add("BlockName");
            headers.AddRange(attribute_key_list);            
            // Every header and every cell is wrapped in double quotes and joined with commas.
            sb.AppendLine(String.Join(sep, headers.Select(f => $"\"{f}\"")));

            // Rows follow the order of the picked objects, one row per instance, with the block
            // definition name in the first column.
            foreach (var obj_ref in block_with_attribute.Objects())
            {
                List<string> entries = new List<string>();
                RhinoObject rh_obj = obj_ref.Object();
                if (null != rh_obj)
                {
                    InstanceObject instance = obj_ref.Object() as InstanceObject;
                    if (null != instance)
                    {
                        entries.Add(instance.InstanceDefinition.Name);

                        foreach (var key in attribute_key_list)
                        {
                            // An instance that lacks a key gets an empty cell, so the columns stay
                            // aligned, e.g. keys {Color, Part} and an instance "Bolt" with only
                            // Part "A1 " gives "Bolt","","A1".
                            var value = instance.Attributes.GetUserString(key);
                            if (!String.IsNullOrEmpty(value))
                            {
                                value = value.Trim();
                            }

                            if (String.IsNullOrEmpty(value))
                            {
                                entries.Add(String.Empty);
                            }
                            else if (value.Contains("%<") && value.Contains(">%"))
                            {
                                // A value containing both "%<" and ">%" is treated as a text-field
                                // formula and evaluated with this instance as context; an empty
                                // evaluation becomes an empty cell.
                                var parse_value = RhinoApp.ParseTextField(value, rh_obj, null);
                                if (String.IsNullOrEmpty(parse_value))
                                {
                                    entries.Add(String.Empty);
                                }
                                else
                                {
                                    entries.Add(parse_value);
                                }
                            }
                            else
                            {
                                entries.Add(value);
                            }
                        }

                        sb.AppendLine(String.Join(sep, entries.Select(f => $"\"{f}\"")));
                        
                    }
                }
            }

            // The whole file is built in memory and written in one call, which replaces any
            // existing file at that path.
            File.WriteAllText(file_path, sb.ToString());

            return Result.Success;
        }
    }
}
