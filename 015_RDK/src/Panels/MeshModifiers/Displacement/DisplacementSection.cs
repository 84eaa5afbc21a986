using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render;
using RDK;
using Rhino;

namespace RDK.Panels.MeshModifiers.Displacement
{
    /// <summary>
    /// Properties panel holding the basic and advanced displacement settings, a progress label and
    /// two tips that explain why controls are disabled.
    /// </summary>
    internal class DisplacementSection : MeshModifierSection
    {
        /// <summary>
        /// Only records the bound state. No handlers are attached through it.
        /// </summary>
        bool m_hooks = false;

        // All is done in a CollapsibleSectionHolder "m_holder".
        private EtoCollapsibleSectionHolder m_holder;
        private BasicSection m_basic_section;
        private AdvancedSection m_advanced_section;
        /// <summary>
        /// Ids of the objects the page shows. The owning page fills it before DisplayData.
        /// </summary>
        public List<System.Guid> m_list = new List<System.Guid>();
        private DisplacementPropertiesPage m_page;
        /// <summary>
        /// Snapshot of the parameters taken by CopyData. ResetData restores from it.
        /// </summary>
        private DisplacementParameters m_data_copy;
        private Eto.Forms.UITimer m_timer;
        private Label m_progress_label;
        /// <summary>
        /// Starts out complete, so the label stays green until a displacement provider reports
        /// work.
        /// </summary>
        private bool displacement_complete = true;
        private string displacement_text = "";
        private TipCtrl m_tip1;
        private TipCtrl m_tip2;

        public DisplacementSection(DisplacementPropertiesPage page)
        {
            m_hooks = false;
            m_page = page;
            InitializeControls();
            InitializeLayout();
        }

        private void DisposeTimers()
        {
            if (m_timer is not null)
            {
                m_timer.Stop();
                m_timer.Elapsed -= OnTimer;
                m_timer.Dispose();
                m_timer = null;
            }
        }

        private void InitializeControls()
        {
            m_timer = new Eto.Forms.UITimer();
            // Polls mesh provider progress every half second. It starts at once, and PageOpening
            // stops it or starts it again.
            m_timer.Interval = 0.5;
            m_timer.Elapsed += OnTimer;
            m_timer.Start();

            // Create the holder and add the sections.
            m_holder = new EtoCollapsibleSectionHolder();
            m_holder.UseScrollbars = false;
            m_basic_section = new BasicSection(m_page);
            m_advanced_section = new AdvancedSection(m_page);

            m_holder.Add(m_basic_section);
            m_holder.Add(m_advanced_section);

            // Display displacement complete or not
            m_progress_label = new Label();
            m_progress_label.Text = "Displacement complete";
            m_progress_label.TextAlignment = TextAlignment.Center;
            m_progress_label.TextColor = Colors.Black;
            m_progress_label.Wrap = WrapMode.Word;
            m_progress_label.BackgroundColor = Colors.LightGreen;

            // Tip Controls
            m_tip1 = new TipCtrl();
            m_tip1.SetCustomColors();
            m_tip1.LabelText = Localization.LocalizeString("Object properties displacement is disabled on this object as it has a material assignment which causes displacement.", 2171);
            m_tip1.Visible = false;

            m_tip2 = new TipCtrl();
            m_tip2.SetCustomColors();
            m_tip2.LabelText = Localization.LocalizeString("Object properties displacement is disabled on this sub-object as it has a material assignment which causes displacement.", 2172);
            m_tip2.Visible = false;
        }

        private void InitializeLayout()
        {
            var tip_layout = new TableLayout
            {
                Rows = { new TableRow(new TableCell(m_tip1))
                , new TableRow(new TableCell(m_tip2))
                , null   // Assume that this last line expands to fill any extra space.
                }
            };

            var layout = new RhinoPropertiesPageTableLayout()
            {
                Rows = { new TableRow(new TableCell(m_holder))
                , new TableRow(new TableCell(m_progress_label))
                , null // Assume that this last line expands to fill any extra space.
                }
            };

            Content = new TableLayout
            {
                Rows = { new TableRow(new TableCell(tip_layout))
                , new TableRow(new TableCell(layout))
                , null // Assume that this last line expands to fill any extra space.
                }
            };
        }

        /// <summary>
        /// Snapshots the document's displacement parameters. If none exist, any earlier copy is
        /// kept, and if there is none, ResetData does nothing.
        /// </summary>
        public void CopyData(Rhino.RhinoDoc doc)
        {
            DisplacementDynamicAccess rdm_display_access = new DisplacementDynamicAccess();
            var rdm_display = rdm_display_access.DisplacementParameters(doc.RuntimeSerialNumber);
            if (rdm_display != null)
            {
                m_data_copy = new DisplacementParameters(rdm_display);
            }
        }

        /// <summary>
        /// This function checks if the input object has a material with a non-zero displacement texture
        /// on it: it checks the selected subobjects first, then all subobject material components to see
        /// if they all have a displacement texture on them, and lastly the whole object.
        /// 
        /// The reason the UI will have disabled elements is because mesh modifiers will NOT be applied when there
        /// is a render material that does displacement on any part of the mesh. As such the UI will gray out any
        /// portion of the UI that makes no difference for mesh parameters.
        /// </summary>
        public bool HasActivePbrDisplacement(RhinoObject obj)
        {
            // Assume that no tips will be shown
            m_tip1.Visible = false;
            m_tip2.Visible = false;

            // Assume that no elements will be disabled.
            bool has_mmp = false;

            // Get the selected subobjects (if any)
            var cindices = obj.GetSelectedSubObjects();
            // The first selected subobject with active displacement disables everything and ends
            // the check.
            if(cindices is not null && cindices.Count() > 0)
            {
                // There are selected subobjects.
                foreach(var cindex in cindices)
                {
                    has_mmp = HasActivePbrDisplacement(obj, cindex);
                    if(has_mmp)
                    {
                        // There is a subobject with active displacement
                        m_tip2.Visible = true;
                        m_basic_section.DisableAll(true);
                        m_advanced_section.DisableAll(true);
                        return true;
                    }
                }

                // Material components are checked only in the branch where subobjects are
                // selected.
                var ci_materials = obj.SubobjectMaterialComponents;
                if(ci_materials is not null)
                {
                    // There are subobjects with additional render material assignments.
                    foreach(var cim in ci_materials)
                    {
                        has_mmp = HasActivePbrDisplacement(obj, cim);
                        if(has_mmp)
                        {
                            // There is a subobject with active displacement
                            m_tip2.Visible = true;
                            m_basic_section.DisableAll(true);
                            m_advanced_section.DisableAll(true);
                            return true;
                        }
                    }
                }
            }

            // There are no selected subobjects (or if there are then they have no rm assignment)

            // Check for subobjects on the object:
            var objs = obj.GetSubObjects();
            // Only mesh, brep and surface subobjects count. They are compared with the subobjects
            // whose material displaces.
            int num_surfs = 0;
            if (objs is not null)
            {
                foreach(var item in objs)
                {
                    if(item.ObjectType == ObjectType.Mesh || item.ObjectType == ObjectType.Brep || item.ObjectType == ObjectType.Surface)
                    {
                        num_surfs++;
                    }
                }
            }

            // Check for subobject render materials:
            int num_subrm = 0;
            var ci_table = obj.SubobjectMaterialComponents;
            if (ci_table is not null)
            {
                foreach (var cis in ci_table)
                {
                    has_mmp = HasActivePbrDisplacement(obj, cis);
                    if (has_mmp)
                    {
                        num_subrm++;
                    }
                }
            }

            // Example: with 3 surfaces of which 1 has a displacing material, tip 1 shows and only
            // the top controls are disabled. With 3 of 3, tip 2 shows and both sections are
            // disabled.
            if (num_subrm > 0)
            {
                if (num_subrm != num_surfs)
                {
                    // Not all subobjects have displacement render materials. Tip 1
                    m_tip1.Visible = true;
                    m_basic_section.DisableTop(true);
                    return true;
                }
                else
                {
                    // All subobjects have displacement render materials. Tip 2
                    m_tip2.Visible = true;
                    m_basic_section.DisableAll(true);
                    m_advanced_section.DisableAll(true);
                    return true;
                }
            }

            // Neither object nor any subobject (or any selected subobject) has a render material.
            // Check the whole object with no ci override.
            has_mmp = HasActivePbrDisplacement(obj, ComponentIndex.Unset);
            if (has_mmp)
            {
                // Object rm assigned. Tip 1
                m_tip1.Visible = true;
                m_basic_section.DisableTop(true);
                return true;
            }
            else
            {
                // Nothing
                m_basic_section.DisableAll(false);
                m_advanced_section.DisableAll(false);
                return false;
            }
        }

        /// <summary>
        /// Checks the render material and then the rhino material of the object (or of the given component)
        /// for an active displacement texture.
        /// </summary>
        public bool HasActivePbrDisplacement(RhinoObject obj, ComponentIndex ci)
        {
            // First Check the render material:
            RenderMaterial rm = null;
            // An unset index means the whole object, so the render material is looked up through
            // the overload that takes a bool.
            if (ci != ComponentIndex.Unset)
            {
                rm = obj?.GetRenderMaterial(ci);
            }
            else
            {
                rm = obj?.GetRenderMaterial(true);
            }

            if (rm is not null)
            {
                // Get the displacement texture, if any..
                var texture = rm.GetTextureFromUsage(RenderMaterial.StandardChildSlots.Pbr_Displacement);
                if (texture is not null)
                {
                    var slotname = texture.ChildSlotName;
                    if (rm.ChildSlotOn(slotname))
                    {
                        double d = rm.ChildSlotAmount(slotname);
                        // Tolerance 0.001: an amount of 0.0005 counts as no displacement.
                        if (!(RhinoMath.EpsilonEquals(d, 0.0, 0.001)))
                        {
                            return true;
                        }
                    }
                }
            }

            // Now check the rhino material:
            var mat = obj?.GetMaterial(ci);

            if (mat is not null)
            {
                // Get the displacement texture, if any..
                Texture texture = mat.GetTexture(TextureType.PBR_Displacement); // Texture type displacement
                if (texture is not null && texture.Enabled)
                {
                    double dAlpha = 0;
                    double d1, d2, d3, d4;
                    texture.GetAlphaBlendValues(out dAlpha, out d1, out d2, out d3, out d4);
                    // Only the alpha value decides. The other four blend values are ignored.
                    if (!(RhinoMath.EpsilonEquals(dAlpha, 0.0, 0.001)))
                    {
                        return true;
                    }
                }
            }

            // Nothing:
            return false;
        }

        /// <summary>
        /// Only flips m_hooks. No events are attached or removed.
        /// </summary>
        private void EnableBindings(bool enable)
        {
            if (enable)
            {
                if (!m_hooks)
                {
                    m_hooks = true;
                    // We don't want updates here since data gets shifted around so much by the user,
                    // instead we use the "save" button to sync the object with the document
                }
            }
            else
            {
                if (m_hooks)
                {
                    // Unhook stuff
                    m_hooks = false;
                }
            }
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // Reset on every tick, so if no displacement entry is reported, the label shows
            // complete.
            displacement_complete = true;

            if (m_doc is not null && m_list is not null)
            {
                // On macOS progress is queried for all objects (null list). Elsewhere it is
                // queried only for the listed ids.
                RenderMeshProviderProgress[] pr = Rhino.Runtime.HostUtils.RunningOnOSX ? RenderMeshProvider.ProgressForAll(m_doc, (null)) : RenderMeshProvider.ProgressForAll(m_doc, m_list.ToArray());

                foreach (var item in pr)
                {
                    // If several displacement entries arrive, the last one decides the label.
                    if(item.ProviderId == MeshProviderIds.Displacement)
                    {
                        if(item.IsComplete)
                        {
                            displacement_complete = true;
                            displacement_text = "";
                        }
                        else
                        {
                            displacement_complete = false;
                            displacement_text = item.Text;
                        }
                    }
                }

                UpdateProgress();
            }
        }

        private void UpdateProgress()
        {
            if(displacement_complete)
            {
                m_progress_label.Text = "Displacement complete";
                m_progress_label.BackgroundColor = Colors.LightGreen;
            }
            else
            {
                m_progress_label.Text = "Displacement not complete: " + displacement_text;
                m_progress_label.BackgroundColor = Colors.Orange;
            }
        }

        /// <summary>
        /// Gets rid of changes
        /// </summary>
        public void ResetData(uint doc_serial)
        {
            DisplacementDynamicAccess rdm_display_access = new DisplacementDynamicAccess();
            DisplacementParameters rdm_display = rdm_display_access.DisplacementParameters(doc_serial);
            if (rdm_display is null) return;
            if (m_data_copy is null) return;
            rdm_display.SetOn(m_data_copy.GetOn());
            rdm_display.SetTextureId(m_data_copy.GetTextureId());
            rdm_display.SetMappingChannel(m_data_copy.GetMappingChannel());
            rdm_display.SetBlackPoint(m_data_copy.GetBlackPoint());
            rdm_display.SetWhitePoint(m_data_copy.GetWhitePoint());
            rdm_display.SetInitialQuality(m_data_copy.GetInitialQuality());
            rdm_display.SetMaxFaces(m_data_copy.GetMaxFaces());
            rdm_display.SetFairing(m_data_copy.GetFairing());
            rdm_display.SetFairingOn(m_data_copy.GetFairingOn());
            rdm_display.SetMaxFacesOn(m_data_copy.GetMaxFacesOn());
            rdm_display.SetPostWeldAngle(m_data_copy.GetPostWeldAngle());
            rdm_display.SetMeshMemoryLimit(m_data_copy.GetMeshMemoryLimit());
            rdm_display.SetRefineSteps(m_data_copy.GetRefineSteps());
            rdm_display.SetRefineSensitivity(m_data_copy.GetRefineSensitivity());
        }

        public override void DisplayData(Rhino.RhinoDoc doc)
        {
            if (m_holder is null) return;

            DisplacementDynamicAccess rdm_display_access = new DisplacementDynamicAccess();
            DisplacementParameters rdm_display =  rdm_display_access.DisplacementParameters(doc.RuntimeSerialNumber);
            // The plugin warning is updated before the null check, so it shows even when there are
            // no parameters.
            UpdatePluginNotLoadedWarning();
            if (rdm_display is null) return;
            m_basic_section.DisplayData(rdm_display, doc);
            m_advanced_section.DisplayData(rdm_display, doc);

            // Stops at the first object that triggers a tip. When none does, each check re-enables
            // all controls.
            foreach (var guid in m_list)
            {
                var obj = doc.Objects.FindId(guid);
                if (obj is not null && HasActivePbrDisplacement(obj))
                {
                    break;
                }
            }

            // Stored for the progress timer.
            m_doc = doc;
        }

        // Called when the page opens the control


        public override void PageOpening(bool bOpening)
        {
            // Opening binds the view model and resumes polling. Closing unbinds it and stops the
            // timer.
            if (bOpening)
            {
                m_basic_section.HookViewModel();
                if (!m_timer.Started) m_timer.Start();
            }
            else
            {
                m_basic_section.UnHookViewModel();
                m_timer.Stop();
            }
        }

        bool disposed = false;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The disposed flag keeps a second Dispose call from touching controls that are
                // already released.
                if (disposed)
                {
                    return;
                }
                disposed = true;
                DisposeTimers();
                if (m_holder is not null)
                {
                    m_holder.Dispose();
                    m_holder = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the basic section's resources and the holder, but not the timer.
        /// </summary>
        public override void CleanUp()
        {
            m_basic_section.CleanUp();
            if (m_holder is not null)
            {
                m_holder.Dispose();
                m_holder = null;
            }
        }
    }
}
