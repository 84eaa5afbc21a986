/*
 * Implements Rhino commands that pick out mesh faces connected to the current face selection by an
 * angle threshold, and either select them or add them to the document as new geometry. RunCommand
 * collects the selection, builds an ExtractConnectedMeshFacesViewModel from values stored in the
 * command's Settings, and runs the view model's command line. For the interactive connected-faces
 * commands it then shows an Eto panel, which reads and writes the same view model through its
 * DataContext. Only on success are the settings written back and the results applied. The
 * subclasses set a mode or the ExtractMeshPart flag first and then call the base RunCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Geometry.Collections;

namespace Commands.Commands
{
    /// <summary>
    /// Panel for editing the angle rule and output mode; its buttons and checkboxes do nothing
    /// unless DataContext holds an ExtractConnectedMeshFacesViewModel, because every handler checks
    /// for that type before acting.
    /// </summary>
    class ExtractConnectedMeshFacesDlg : Eto.Forms.Panel
    {
        /// <summary>
        /// Kept as fields because ModeChanged reads and changes both boxes after construction.
        /// </summary>
        readonly Eto.Forms.CheckBox m_border_check_box;
        readonly Eto.Forms.CheckBox m_make_copy_box;

        /// <summary>
        /// The mode decides whether the Border and Copy options are labelled, wired and placed in
        /// the layout.
        /// </summary>
        public ExtractConnectedMeshFacesDlg(double startingIncrement, CommandMode mode)
        {
            // The order-of-magnitude control only supplies the step size for angleEdit; it is not
            // bound to the view model.
            var increment_edit = new NumericUpDownByOrderOfMagnitude();
            increment_edit.SetBaseValue(startingIncrement);

            var comboBox = new Eto.Forms.DropDown();
            comboBox.Items.Add(LOC.STR("(m<ANGLEBETWEEN)Less than"));
            comboBox.Items.Add(LOC.STR("(m<ANGLEBETWEEN)Greater than"));
            // The index maps to the view model's SelectFacesBy: 0 is the first item, "Less than",
            // and 1 is "Greater than".
            comboBox.SelectedIndexBinding.BindDataContext<ExtractConnectedMeshFacesViewModel>(m => m.SelectFacesBy);

            var angleEdit = new Eto.Forms.NumericStepper();
            angleEdit.ValueBinding.BindDataContext<ExtractConnectedMeshFacesViewModel>(m => m.AngleBetweenDegrees);
            angleEdit.DecimalPlaces = 2;
            angleEdit.MaximumDecimalPlaces = 5;
            // The angle is limited to 0 through 180 degrees, the full range of an angle between
            // two normals.
            angleEdit.MinValue = 0;
            angleEdit.MaxValue = 180;
            angleEdit.Increment = increment_edit.Value;

            // Keeps the stepper's step in line with the increment control; for example, an
            // increment of 0.1 makes one arrow click change the angle by 0.1.
            increment_edit.ValueChanged += (sender, args) =>
            {
                angleEdit.Increment = increment_edit.Value;
            };

            var label = new Eto.Forms.Label
            {
                Text = LOC.STR("(m<ANGLEBETWEEN)Increment:"),
                TextAlignment = Eto.Forms.TextAlignment.Right,
                VerticalAlignment = Eto.Forms.VerticalAlignment.Center
            };

            var select_button = new Eto.Forms.Button
            {
                Text = LOC.STR("(m<ANGLEBETWEEN)Select faces to measure angle")
            };

            // The measurement runs inside the callback given to PushPickButton, not directly in
            // the click handler.
            select_button.Click += (sender, e) =>
            {
                this.PushPickButton(
                    (object s, EventArgs e2) =>
                    {
                        AngleBetweenFaces();
                    });
            };

            m_border_check_box = new Eto.Forms.CheckBox();
            m_make_copy_box = new Eto.Forms.CheckBox();
            // In SelectFaces mode both boxes are still created but stay unlabelled and unwired,
            // and the else branch below leaves them out of the layout.
            if (CommandMode.SelectFaces != mode)
            {
                m_border_check_box.Text = LOC.STR("(m<ANGLEBETWEEN)Border only");
                // The initial check states mirror the incoming mode, so at most one box starts
                // checked.
                m_border_check_box.Checked = (CommandMode.Border == mode);
                m_border_check_box.CheckedChanged += (sender, e) =>
                {
                    ModeChanged();
                };

                m_make_copy_box.Text = LOC.STR("(m<ANGLEBETWEEN)Extract a copy");
                m_make_copy_box.Checked = (CommandMode.CopyFaces == mode);
                m_make_copy_box.CheckedChanged += (sender, e) =>
                {
                    ModeChanged();
                };
                // Border output ignores the copy option, so the box starts greyed out, just as
                // ModeChanged does when Border is ticked later.
                if (CommandMode.Border == mode)
                    m_make_copy_box.Enabled = false;
            }

            var edit_button = new Eto.Forms.Button
            {
                Text = LOC.STR("(m<ANGLEBETWEEN)Edit selection")
            };

            edit_button.Click += (sender, e) =>
            {
                this.PushPickButton(
                    (object s, EventArgs e2) =>
                    {
                        EditSelection();
                    });
            };

            var tl = new Eto.Forms.TableLayout();
            tl.Spacing = new Eto.Drawing.Size(5, 5);
            // The first row is the comparison, the angle and its unit; the second row is the
            // increment label, the increment control and an empty cell.
            tl.Rows.Add(new Eto.Forms.TableRow(comboBox, angleEdit,
                new Eto.Forms.Label { Text = LOC.STR("(m<ANGLEBETWEEN)degrees."), TextAlignment = Eto.Forms.TextAlignment.Left, VerticalAlignment = Eto.Forms.VerticalAlignment.Center }));
            tl.Rows.Add(new Eto.Forms.TableRow(label, increment_edit, null));

            var angle_layout = new Eto.Forms.StackLayout{
                Padding = new Eto.Drawing.Padding(14,0,0,0),
                Spacing = 7,
                Items = {
                    new Eto.Forms.StackLayoutItem(tl, false),
                    new Eto.Forms.StackLayoutItem { Control = select_button, Expand = true }
                },
            };
            var options_layout = new Eto.Forms.StackLayout{
                Padding = new Eto.Drawing.Padding(14,0,0,0),
                Spacing = 7,
                Items = {
                    m_border_check_box,
                    m_make_copy_box
                },
            };
            var edit_layout = new Eto.Forms.StackLayout{
                Padding = new Eto.Drawing.Padding(14,0,0,0),
                Spacing = 7,
                Items = {
                    new Eto.Forms.StackLayoutItem(edit_button, false),
                },
            };

            // Only the extract variants show the Border and Copy options; the select variant gets
            // just the angle and edit sections.
            if (CommandMode.SelectFaces != mode)
            {
                Content = new Eto.Forms.StackLayout
                {
                    Padding = 7,
                    Spacing = 7,
                    Items =
                    {
                        LOC.STR("(m<ANGLEBETWEEN)Extract faces connected with angle"),
                        angle_layout,
                        options_layout,
                        edit_layout
                    },
                };
            }
            else
            {
                Content = new Eto.Forms.StackLayout
                {
                    Padding = 7,
                    Spacing = 7,
                    Items =
                    {
                        LOC.STR("(m<ANGLEBETWEEN)Select faces connected with angle"),
                        angle_layout,
                        edit_layout
                    },
                };
            }
        }

        /// <summary>
        /// Runs the view model's command line again in non-scripted form so the user can change the
        /// face selection from the panel.
        /// </summary>
        void EditSelection()
        {
            if (DataContext is ExtractConnectedMeshFacesViewModel viewModel)
                viewModel.CommandLine(false);
        }

        /// <summary>
        /// Asks the view model to measure the angle between the normals of faces the user picks.
        /// </summary>
        void AngleBetweenFaces()
        {
            if (DataContext is ExtractConnectedMeshFacesViewModel viewModel)
                viewModel.GetAngleBetweenFaceNormals();
        }

        /// <summary>
        /// Converts the two checkboxes into a single CommandMode. Border takes priority: ticking it
        /// forces Copy off. Otherwise Copy checked gives CopyFaces, and both unchecked gives
        /// SelectFaces.
        /// </summary>
        void ModeChanged()
        {
            if (DataContext is ExtractConnectedMeshFacesViewModel viewModel)
            {
                if (true == m_border_check_box.Checked)
                {
                    viewModel.Mode = CommandMode.Border;

                    m_make_copy_box.Enabled = false;
                    m_make_copy_box.Checked = false;
                }
                else
                {
                    m_make_copy_box.Enabled = true;
                    viewModel.Mode = (true == m_make_copy_box.Checked) ? CommandMode.CopyFaces : CommandMode.SelectFaces;
                }
            }
        }
    }

    /// <summary>
    /// Entry point shared by all four commands; the subclasses differ only in the preset mode and
    /// the ExtractMeshPart flag.
    /// </summary>
    public class ExtractConnectedMeshFacesCommand : Command
    {
        /// <summary>
        /// Used by script caller to specify whether or not to extract a mesh part.
        /// </summary>
        public bool ExtractMeshPart { get; set; }

        public override string EnglishName { get { return LOC.COMMANDNAME("ExtractConnectedMeshFaces"); } }

        /// <summary>
        /// Indicates if whole disjoint mesh parts should be extracted (all part faces that are at least connected by the angle between value) when "Extract Mesh Part" command is current.
        /// </summary>
        bool WholeDisjointParts
        {
            // Each persisted option falls back to its default (false, 0.0 or 0) until a successful
            // run stores a value.
            get { return Settings.GetBool("WholeDisjointParts", false); }
            set { Settings.SetBool("WholeDisjointParts", value); }
        }

        /// <summary>
        /// Indicates if the final result of the command should be joined, when Extract Mesh Part or Extract Connected Mesh Faces commands are current.
        /// </summary>
        bool JoinOutput
        {
            get { return Settings.GetBool("JoinOutput", false); }
            set { Settings.SetBool("JoinOutput", value); }
        }

        /// <summary>
        /// Record the last used angle between two neighborhood faces.
        /// </summary>
        double AngleBetween
        {
            get { return Settings.GetDouble("AngleBetween", 0.0); }
            set { Settings.SetDouble("AngleBetween", value); }
        }

        /// <summary>
        /// Stored as a bool, although the view model uses an integer index.
        /// </summary>
        bool SelectFacesBy
        {
            get { return Settings.GetBool("SelectFacesBy", false); }
            set { Settings.SetBool("SelectFacesBy", value); }
        }

        protected virtual CommandMode Mode
        {
            // The integer read from Settings is cast straight to CommandMode, so the default 0
            // means the enum member with value 0.
            get { return (CommandMode)Settings.GetInteger("Mode", 0); }
            set { Settings.SetInteger("Mode", (int)value); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Gathers every selected object of any type.
            var enumerator_settings = new ObjectEnumeratorSettings { SelectedObjectsFilter = true, ObjectTypeFilter = ObjectType.AnyObject };

            var objects = doc.Objects.GetObjectList(enumerator_settings).ToList();

            // Keeps the full selection, including the non-face objects deselected below, so the
            // SelectFaces branch can restore it.
            var original_objects = new List<RhinoObject>(objects.Count);
            foreach (var obj in objects)
            {
                original_objects.Add(obj);

                if (ObjectType.MeshFace != obj.ObjectType)
                {
                    // Deselect any object that is not a mesh face.
                    doc.Objects.Select(obj.Id, false);
                }
            }

            // Trace: ExtractMeshPart run interactively with both settings true gives true, true
            // and 2. A plain connected-faces run gives false, false and then 1 or 0 from
            // SelectFacesBy.
            var viewModel = new ExtractConnectedMeshFacesViewModel(doc, AngleBetween,
                ExtractMeshPart ? RunMode.Interactive == mode && WholeDisjointParts : false,
                ExtractMeshPart ? RunMode.Interactive == mode && JoinOutput : false,
                ExtractMeshPart ? 2 : (SelectFacesBy ? 1 : 0), Mode
            );

            // Run interactively, the connected-faces commands open the panel after the command
            // line succeeds. The mesh-part commands never open it.
            var result = viewModel.CommandLine(RunMode.Scripted == mode);
            // Scripted runs and mesh-part runs skip the panel, so their result comes only from the
            // command line.
            if (Result.Success == result && !ExtractMeshPart && RunMode.Interactive == mode)
                result = viewModel.Dialog();

            // Highlights are turned off whatever the result, before the failure return.
            viewModel.DisableHighlights();

            // A cancelled or failed run returns here, so none of the settings below change.
            if (Result.Success != result)
                return result;

            AngleBetween = viewModel.AngleBetweenDegrees;
            // Any non-zero index counts as true, so the index 2 used by the mesh-part path is also
            // stored as true.
            SelectFacesBy = viewModel.SelectFacesBy != 0;
            Mode = viewModel.Mode;
            // The two mesh-part options are only saved from interactive mesh-part runs, the same
            // case in which they are passed to the view model.
            if (RunMode.Interactive == mode && ExtractMeshPart)
            {
                WholeDisjointParts = viewModel.WholeDisjoint;
                JoinOutput = viewModel.JoinOutput;
            }

            // Mode reads back the value stored just above, so this branch follows the view model's
            // final mode.
            if (CommandMode.SelectFaces == Mode)
            {
                // Restores the user's original selection before the view model adds its result
                // faces to it.
                doc.Objects.UnselectAll();
                foreach (var obj in original_objects)
                    obj.Select(true);
                result = viewModel.SelectResultsInDoc();
            }
            else
                result = viewModel.AddResultsToDoc();

            return result;
        }
    }

    /// <summary>
    /// Forces SelectFaces mode before every run, overwriting any stored mode.
    /// </summary>
    public class SelectConnectedMeshFacesCommand : ExtractConnectedMeshFacesCommand
    {
        public override string EnglishName { get { return LOC.COMMANDNAME("SelConnectedMeshFaces"); } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Mode = CommandMode.SelectFaces;
            return base.RunCommand(doc, mode);
        }
    }

    public class ExtractMeshPartCommand : ExtractConnectedMeshFacesCommand
    {
        public override string EnglishName { get { return LOC.COMMANDNAME("ExtractMeshPart"); } }

        /// <summary>
        /// The override has the same body as the base property and stores the mode the same way.
        /// </summary>
        protected override CommandMode Mode
        {
            get { return (CommandMode)Settings.GetInteger("Mode", 0); }
            set { Settings.SetInteger("Mode", (int)value); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Setting the flag before the base call makes the run use the mesh-part arguments and
            // skip the panel.
            ExtractMeshPart = true;
            var result = base.RunCommand(doc, mode);
            return result;
        }
    }

    public class SelectMeshPartCommand : ExtractMeshPartCommand
    {
        public override string EnglishName { get { return LOC.COMMANDNAME("SelMeshPart"); } }

        protected override CommandMode Mode
        {
            get { return (CommandMode)Settings.GetInteger("Mode", 0); }
            set { Settings.SetInteger("Mode", (int)value); }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ExtractMeshPart = true;
            // Combines the mesh-part flag with SelectFaces mode, so results are selected rather
            // than added to the document.
            Mode = CommandMode.SelectFaces;
            return base.RunCommand(doc, mode);
        }
    }

    /// <summary>
    /// Pairs an object id with its mesh, a flip flag and an averaged normal.
    /// </summary>
    class meshset
    {
        public Guid m_id;
        public Mesh m_mesh;
        public bool m_flip;
        /// <summary>
        /// The average normal starts as Vector3d.Unset until code assigns a computed vector.
        /// </summary>
        public Vector3d m_normal_average =Vector3d.Unset;
        public meshset(Guid id, Mesh mesh)
        {
            this.m_id = id;
            this.m_mesh = mesh;
        }
    };
}
