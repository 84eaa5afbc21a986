/*
 * Provides a color for a color button and stores changes to it, in one of three modes fixed at
 * construction. In content mode it reads and writes the parameter named by m_param on each
 * selected render content, or on a named child of each one. In render-settings mode it reads and
 * writes the background top color, the background bottom color or the ambient light. In local mode
 * it keeps the color in the object itself. Reads and writes go through a GenericController, whose
 * data sources come from CopyDataSourcesFromSection or CopyDataSourcesFromController; StartUndo
 * and EndUndo wrap a change in an undo record.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Eto.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime.InteropWrappers;

using RDK.Controls;
using RDK.Utilities;

namespace RDK.DataSources
{
    class ColorData : Rhino.UI.Controls.ColorDataSourceBase
    {
        /// <summary>
        /// Created by both constructors; every provider lookup (selection, content lookup,
        /// settings) goes through it, and Dispose releases it.
        /// </summary>
        private GenericController m_con;
        /// <summary>
        /// Name of the content parameter and of the Fields entry read for it; the render-settings
        /// constructor leaves it null.
        /// </summary>
        private string m_param;
        /// <summary>
        /// None selects content or local mode; any other value picks which render-settings color is
        /// read and written.
        /// </summary>
        private RDK.Controls.ColorButtonRenderSettingsColor m_rendersettings_color_type;
        /// <summary>
        /// Local-mode color; it starts as a default Color4f, so local-mode reads return a value
        /// even before any set.
        /// </summary>
        private Color4f? m_color = new Color4f();
        /// <summary>
        /// Null means no content is involved; an empty string means the parameter sits on each
        /// selected content itself; any other text names the child slot holding the parameter.
        /// </summary>
        private string m_childslotname;
        /// <summary>
        /// Undo record kept open from StartUndo until EndUndo disposes it.
        /// </summary>
        private GenericController.NewUndoRecord m_undo_record;

        /// <summary>
        /// Content mode with the default empty slot name; passing null as the slot name gives local
        /// mode instead, because every method tests m_childslotname against null.
        /// </summary>
        public ColorData(string data_parameter, string color_childslotname = "")
        {
            m_childslotname = color_childslotname;
            m_con = new GenericController();
            m_param = data_parameter;
            m_rendersettings_color_type = RDK.Controls.ColorButtonRenderSettingsColor.None;
        }
        /// <summary>
        /// Render-settings mode for any type other than None; with None, the null slot name gives
        /// local mode.
        /// </summary>
        public ColorData(RDK.Controls.ColorButtonRenderSettingsColor type)
        {
            m_con = new GenericController();
            m_childslotname = null;
            m_rendersettings_color_type = type;
        }
        /// <summary>
        /// Copies the native section's data sources into this controller so that GetData can find
        /// the selection and settings providers; without this step the reads return defaults and
        /// the writes return false.
        /// </summary>
        public void CopyDataSourcesFromSection(IntPtr pSection)
        {
            UnsafeNativeMethods.UISectionCopyDataSources(pSection, m_con.CppPointer);
        }
        public void CopyDataSourcesFromController(IntPtr pController)
        {
            UnsafeNativeMethods.ControllerCopyDataSources(pController, m_con.CppPointer);
        }

        /// <summary>
        /// Result depends on the mode; in content mode one value is returned only when every
        /// matching content agrees, and null signals "none" or "mixed". Example: three selected
        /// contents holding red, red and blue give two distinct values, so the result is null; red,
        /// red and red give red.
        /// </summary>
        public override Color4f? GetColor()
        {
            // Default color returned when the controller or a provider is missing; in
            // render-settings mode it is also the fallback when no settings are found.
            Color4f col = new Color4f();

            if (m_con == null)
            {
                return col;
            }

            // Content mode: collects one color per matching selected content before deciding the
            // result.
            if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.None && m_childslotname != null)
            {
                RenderContentCollection sel_contents = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection) as RenderContentCollection;
                List<Object> color_list = new List<Object>();

                if (sel_contents == null)
                {
                    return col;
                }

                // The iterator is walked with First and Next until it returns null.
                var it = sel_contents.Iterator();
                var sel_content = it.First();
                while (sel_content != null)
                {
                    //check if child slot exits
                    if (!m_childslotname.Equals(string.Empty))
                    {
                        // A selected content without that child adds nothing, so it neither
                        // matches nor conflicts.
                        var child_content = sel_content.FindChild(m_childslotname);
                        if (child_content != null)
                        {
                            object a = child_content.GetParameter(m_param);
                            // The collected value is the one read from the content's Fields under
                            // m_param.
                            child_content.Fields.TryGetValue(m_param, out col);
                            color_list.Add(col);
                        }
                    }
                    else
                    {
                        object a = sel_content.GetParameter(m_param);
                        sel_content.Fields.TryGetValue(m_param, out col);
                        color_list.Add(col);
                    }
                    sel_content = it.Next();
                }
                if (it != null)
                {
                    it.Dispose();
                }

                // An empty list means no content was selected or none had the child; it returns
                // null, the same as a mixed selection.
                if (color_list.Count > 0)
                {
                    // Skip(1).Any() after Distinct is true only when at least two different colors
                    // were collected.
                    if (color_list.Distinct().Skip(1).Any())
                    {
                        // multiple values are returned -- they differ
                        return null;
                    }
                    else
                    {
                        return (Color4f)color_list[0];
                    }
                }
                else
                {
                    return null;
                }
            }

            else if (m_rendersettings_color_type != ColorButtonRenderSettingsColor.None)
            {
                // Render-settings mode: the chosen document color goes through
                // RdkUtilities.ConvertToEtoColor and its R, G, B and A are copied into a Color4f;
                // if the provider or the settings are missing, the default col is returned.
                RhinoSettings rSet = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings) as Rhino.Render.DataSources.RhinoSettings;
                if (rSet != null)
                {
                    RenderSettings rs = rSet.GetRenderSettings();
                    if (rs != null)
                    {
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.BackgroundColorTop);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.BackgroundColorBottom);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsAmbient)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.AmbientLight);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                    }
                }
                return col;
            }
            else if (m_childslotname == null && m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.None)
            {
                // set and get the color locally
                return m_color;
            }

            return col;
        }
        /// <summary>
        /// Like GetColor, but returns the colors uncollapsed: content mode gives one entry per
        /// matching content in selection order, render-settings mode exactly one entry (the default
        /// color when no settings are found), and local mode one entry at most.
        /// </summary>
        public List<Color4f> GetColors()
        {
            List<Color4f> color_list = new List<Color4f>();

            if (m_con == null)
            {
                return color_list;
            }

            Color4f col = new Color4f();

            if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.None && m_childslotname != null)
            {
                RenderContentCollection sel_contents = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection) as RenderContentCollection;

                if (sel_contents == null)
                {
                    return color_list;
                }

                // Same walk as in GetColor, but mixed values are kept as separate entries instead
                // of becoming null.
                var it = sel_contents.Iterator();
                var sel_content = it.First();
                while (sel_content != null)
                {
                    //check if child slot exits
                    if (!m_childslotname.Equals(string.Empty))
                    {
                        var child_content = sel_content.FindChild(m_childslotname);
                        if (child_content != null)
                        {
                            object a = child_content.GetParameter(m_param);
                            child_content.Fields.TryGetValue(m_param, out col);
                            color_list.Add(col);
                        }
                    }
                    else
                    {
                        object a = sel_content.GetParameter(m_param);
                        sel_content.Fields.TryGetValue(m_param, out col);
                        color_list.Add(col);
                    }
                    sel_content = it.Next();
                }
                if (it != null)
                {
                    it.Dispose();
                }

                return color_list;
            }
            else if (m_rendersettings_color_type != ColorButtonRenderSettingsColor.None)
            {
                RhinoSettings rSet = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings) as Rhino.Render.DataSources.RhinoSettings;
                if (rSet != null)
                {
                    RenderSettings rs = rSet.GetRenderSettings();
                    if (rs != null)
                    {
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.BackgroundColorTop);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.BackgroundColorBottom);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsAmbient)
                        {
                            Eto.Drawing.Color etocol = RdkUtilities.ConvertToEtoColor(rs.AmbientLight);
                            col = new Color4f(etocol.R, etocol.G, etocol.B, etocol.A);
                        }
                    }
                }
                // Added even when no settings were read, so callers in this mode always get a list
                // of length one.
                color_list.Add(col);
                return color_list;
            }
            // set and get the color locally
            else if (m_rendersettings_color_type == ColorButtonRenderSettingsColor.None && m_childslotname == null)
            {
                // Only a null m_color leaves the list empty; its initial value is non-null.
                if (m_color != null)
                {
                    color_list.Add((Color4f)m_color);
                }
                return color_list;
            }

            return color_list;
        }
        /// <summary>
        /// Opens a named undo record through the controller; EndUndo must follow to close it. For
        /// content and local modes the name comes from m_param: "diffuse-color" loses every
        /// "-color", gets a capital first letter and becomes "Diffuse color changed". A null or
        /// empty m_param gives " color changed".
        /// </summary>
        public void StartUndo()
        {
            if (m_con == null)
            {
                return;
            }

            if (m_rendersettings_color_type == ColorButtonRenderSettingsColor.None)
            {
                string undo_name = "";
                if (!string.IsNullOrEmpty(m_param))
                {
                    undo_name = m_param.Replace("-color", "");
                    if (undo_name.Length > 0)
                        undo_name = Char.ToUpper(undo_name[0]) + undo_name.Substring(1);
                }
                // Unlike the three render-settings names, this name is built at run time and is
                // not passed through Localization.
                m_undo_record = m_con.NewUndoHelper(undo_name + " color changed");
            }
            else if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop)
            {
                m_undo_record = m_con.NewUndoHelper(Localization.LocalizeString("Background solid color changed", 1126));
            }
            else if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom)
            {
                m_undo_record = m_con.NewUndoHelper(Localization.LocalizeString("Background gradient color changed", 1127));
            }
            else if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsAmbient)
            {
                m_undo_record = m_con.NewUndoHelper(Localization.LocalizeString("Ambient light changed", 1128));
            }
        }

        /// <summary>
        /// Disposing the record ends the undo step; clearing the field makes a second call do
        /// nothing.
        /// </summary>
        public void EndUndo()
        {
            if (m_undo_record != null)
            {
                m_undo_record.Dispose();
                m_undo_record = null;
            }
        }

        /// <summary>
        /// Writes the color according to the mode and returns true once the write path for that
        /// mode is reached. It returns false when the controller is null or when the
        /// content-selection provider is missing.
        /// </summary>
        public override bool SetColor(Color4f col)
        {
            if (m_con == null) 
                return false;

            if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.None && m_childslotname != null)
            {
                // Content writes use the provider meant for setting parameters, and they are
                // committed once after the loop.
                RenderContentCollection sel_contents = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams, true, true) as RenderContentCollection;

                if (sel_contents == null)
                {
                    return false;
                }

                var it = sel_contents.Iterator();
                var sel_content = it.First();
                Rhino.RhinoDoc doc = null;
                while (sel_content != null)
                {
                    //check if child slot exits
                    if (!m_childslotname.Equals(string.Empty))
                    {
                        var child_content = sel_content.FindChild(m_childslotname);
                        if (child_content != null)
                        {
                            // For a child slot, the document's copy of the child is looked up by
                            // Id through the content-lookup provider and changed there, with a
                            // commit for each child.
                            var lookup = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup;
                            if (lookup != null)
                            {
                                var doc_content = lookup.LookUpContent(child_content.Id); 
                                doc_content.SetParameter(m_param, col);
                                m_con.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
                                // Only the document of the last content changed is kept, so views
                                // are redrawn once after the loop.
                                doc = doc_content.DocumentOwner;
                            }
                        }
                    }
                    else
                    {
                        sel_content.SetParameter(m_param, col);
                        doc = sel_content.DocumentOwner;
                    }
                    sel_content = it.Next();
                }
                // Committing after the loop applies the changes to every selected content
                // together.
                m_con.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                if (it != null)
                {
                    it.Dispose();
                }
                if (doc != null)
                {
                    doc.Views.Redraw();
                }
                return true;
            }
            else if (m_rendersettings_color_type != ColorButtonRenderSettingsColor.None)
            {
                // Render-settings mode reads the settings, changes one color (converted with
                // AsSystemColor) and writes them back. The commit and the true result follow even
                // when the settings could not be read.
                RhinoSettings rSet = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings, true, true) as Rhino.Render.DataSources.RhinoSettings;
                if (rSet != null)
                {
                    RenderSettings rs = rSet.GetRenderSettings();
                    if (rs != null)
                    {
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop)
                        {
                            rs.BackgroundColorTop = col.AsSystemColor();
                            rSet.SetRenderSettings(rs);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom)
                        {
                            rs.BackgroundColorBottom = col.AsSystemColor();
                            rSet.SetRenderSettings(rs);
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsAmbient)
                        {
                            rs.AmbientLight = col.AsSystemColor();
                            rSet.SetRenderSettings(rs);
                        }
                    }
                }
                m_con.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings);
                return true;
            }
            // set and get the color locally
            else if (m_rendersettings_color_type == ColorButtonRenderSettingsColor.None && m_childslotname == null)
            {
                // Local mode only stores the value; nothing is committed or redrawn.
                m_color = col;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Pairs colors with selected contents by position, so the i-th color goes to the i-th
        /// content. Example: three selected contents and two colors set the first two contents and
        /// leave the third unchanged; extra colors are ignored. Unlike SetColor, child parameters
        /// are set directly on the child found in the selection, and no views are redrawn.
        /// </summary>
        public bool SetColors(List<Color4f> col)
        {
            if (m_con == null) 
                return false;

            if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.None && m_childslotname != null)
            {
                RenderContentCollection sel_contents = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams, true, true) as RenderContentCollection;

                if (sel_contents == null)
                {
                    return false;
                }

                var it = sel_contents.Iterator();
                var sel_content = it.First();
                int i = 0;
                while (sel_content != null)
                {
                    // i advances for every selected content, including one without the child, so a
                    // color's position matches the content's position in the selection.
                    if (i < col.Count())
                    {
                        //check if child slot exits
                        if (!m_childslotname.Equals(string.Empty))
                        {
                            var child_content = sel_content.FindChild(m_childslotname);
                            if (child_content != null)
                            {
                                child_content.SetParameter(m_param, col[i]);
                            }
                        }
                        else
                        {
                            sel_content.SetParameter(m_param, col[i]);
                        }
                    }
                    sel_content = it.Next();
                    i++;
                }
                m_con.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
                if (it != null)
                {
                    it.Dispose();
                }
                return true;
            }
            else if (m_rendersettings_color_type != ColorButtonRenderSettingsColor.None)
            {
                RhinoSettings rSet = m_con.GetData(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings, true, true) as Rhino.Render.DataSources.RhinoSettings;
                // i is never advanced, so only the first color is used; an empty list leaves the
                // settings unchanged, but the commit and the true result still follow.
                int i = 0;
                if (rSet != null)
                {
                    RenderSettings rs = rSet.GetRenderSettings();
                    if (rs != null)
                    {
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorTop)
                        {
                            if (i < col.Count)
                            {
                                rs.BackgroundColorTop = col[i].AsSystemColor();
                                rSet.SetRenderSettings(rs);
                            }
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsColorBottom)
                        {
                            if (i < col.Count)
                            {
                                rs.BackgroundColorBottom = col[i].AsSystemColor();
                                rSet.SetRenderSettings(rs);
                            }
                        }
                        if (m_rendersettings_color_type == RDK.Controls.ColorButtonRenderSettingsColor.RenderSettingsAmbient)
                        {
                            if (i < col.Count)
                            {
                                rs.AmbientLight = col[i].AsSystemColor();
                                rSet.SetRenderSettings(rs);
                            }
                        }
                    }
                }
                m_con.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings);
                return true;
            }
            else if (m_rendersettings_color_type == ColorButtonRenderSettingsColor.None && m_childslotname == null)
            {
                // An empty list leaves m_color unchanged and still reports success.
                if (col.Count > 0)
                {
                    m_color = col[0];
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Declares the single data kind this source provides: the RDK color data identifier.
        /// </summary>
        public override void SupportedUuidData(ref SimpleArrayGuid aSimpleUuid)
        {
            aSimpleUuid.Append(RdkUUIDs.uuidData_RdkColorData);
        }
        /// <summary>
        /// Reports that alpha is part of the color, matching the A channel copied on reads.
        /// </summary>
        public override bool UsesAlpha()
        {
            return true;
        }
        /// <summary>
        /// Releases the controller before the base class runs its own disposal.
        /// </summary>
        public override void Dispose(bool bDisposing)
        {
            m_con.Dispose();
            base.Dispose(bDisposing);
        }
    }
}
