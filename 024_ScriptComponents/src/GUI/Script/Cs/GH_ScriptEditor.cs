/*
 * A floating Eto form edits a script object's code in up to three code editors: using/imports,
 * script and overrides. It also tracks whether the owning object and its document still exist,
 * keeps timestamped backups on disk, and asks a host callback for code completions. SetSourceCode
 * fills the editors and picks a layout. The OK button writes a backup, saves the window size and
 * raises SourceCodeChanged, and a listener then reads the text back with GetSourceCode. Handlers
 * on the document and the document server move the private EditorState between Valid,
 * MissingScriptComponent and MissingGrasshopperDocument, and the WinForms toolbar panel repaints
 * its owner icon and message from that state. Backups are binary .cache files named by tick count;
 * they are listed, trimmed to CacheLimit and restored into the script editor.
 */
using Eto.CodeEditor;
using Eto.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.MRU;
using Grasshopper.Kernel;
using Grasshopper.My.Resources;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.SqlServer.Server;
using Microsoft.VisualBasic;
using BorderStyle = System.Windows.Forms.BorderStyle;
using Button = Eto.Forms.Button;
using Cursor = System.Windows.Forms.Cursor;
using DockStyle = System.Windows.Forms.DockStyle;
using LinkButton = Eto.Forms.LinkButton;
using MouseButtons = System.Windows.Forms.MouseButtons;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Padding = System.Windows.Forms.Padding;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;
using ToolStripControlHost = System.Windows.Forms.ToolStripControlHost;
using ToolStripDropDownMenu = System.Windows.Forms.ToolStripDropDownMenu;

namespace GUI.Script.Cs
{
    [System.ComponentModel.DesignerCategory("")]
    public class GH_ScriptEditor : Eto.Forms.Form
    {
        // ReSharper disable InconsistentNaming

        private Action<string> logger;
        /// <summary>
        /// Completion callback taking the full text, a caret offset into that text and the typed
        /// character. If it or GetTextAndLengths is null, CodeEditor_CharAdded never asks for
        /// completions.
        /// </summary>
        Func<string, int, char, Task<List<string>>> GetCompletions;
        /// <summary>
        /// Returns the offsets at which the using, script and additional blocks start inside the
        /// full text, plus that full text. CodeEditor_CharAdded adds one of these offsets to the
        /// local caret.
        /// </summary>
        Func<Tuple<int, int, int, string>> GetTextAndLengths;

        // ReSharper restore InconsistentNaming
        public static readonly List<GH_ScriptEditor> InstanceTable = new List<GH_ScriptEditor>();
        /// <summary>
        /// Starts as None, and only the owner constructor sets it to Valid. An editor built without
        /// an owner therefore never draws an owner icon or status message.
        /// </summary>
        private EditorState m_editorState = EditorState.None;
        /// <summary>
        /// Kept after m_document is cleared, so ServerDocumentAdded can recognise the same document
        /// when it is loaded again.
        /// </summary>
        private Guid m_documentId = Guid.Empty;
        /// <summary>
        /// Null while the owning document is unloaded; the tooltip and RenderMessage check for that
        /// before looking up the owner.
        /// </summary>
        private GH_Document m_document;
        /// <summary>
        /// InstanceGuid of the owning object; FindScriptEditor and the document handlers match on
        /// it.
        /// </summary>
        private Guid m_objectId = Guid.Empty;

        /// <summary>
        /// Captured once at construction and drawn in every state except None, even after the owner
        /// is gone.
        /// </summary>
        private System.Drawing.Bitmap m_objectIcon;
        private GH_ScriptLanguage m_language;
        /// <summary>
        /// Each toolbar slot is a 32 pixel square. The owner icon takes the leftmost slot and the
        /// buttons fill slots from the right edge.
        /// </summary>
        private const int ButtonSize = 32;
        private const int ButtonPadding = 2;
        /// <summary>
        /// Largest number of .cache files meant to be kept; LimitScriptCache trims above it.
        /// </summary>
        public const int CacheLimit = 500;

        /// <summary>
        /// Raised from OKButton_Click and on every typed character; in the second case InCharAdded
        /// is true while handlers run.
        /// </summary>
        public delegate void SourceCodeChangedEventHandler(GH_ScriptEditor sender);
        public event SourceCodeChangedEventHandler SourceCodeChanged;
        /// <summary>
        /// Linear search of the open editors; returns the first one bound to the owner's
        /// InstanceGuid, or null.
        /// </summary>
        public static GH_ScriptEditor FindScriptEditor(IGH_DocumentObject owner)
        {
            foreach (GH_ScriptEditor item in InstanceTable)
            {
                if (item.m_objectId == owner.InstanceGuid)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// A change of state repaints the toolbar through the State setter. Deleting the owner
        /// switches Valid to MissingScriptComponent, and re-adding it switches back. Unloading the
        /// document switches to MissingGrasshopperDocument, and reloading it with the owner inside
        /// returns to Valid.
        /// </summary>
        private enum EditorState
        {
            None,
            Valid,
            MissingScriptComponent,
            MissingGrasshopperDocument
        }

        /// <summary>
        /// Wired to UnLoad, so an editor stays in InstanceTable from construction until the form
        /// unloads.
        /// </summary>
        private void GH_ScriptEditor_Disposed(object sender, EventArgs e)
        {
            InstanceTable.Remove(this);
        }

        /// <summary>
        /// Order matters: the first button added is laid out rightmost and is hit-tested first.
        /// </summary>
        private readonly List<GH_ScriptEditorButton> Buttons = new List<GH_ScriptEditorButton>();
        /// <summary>
        /// Bounds of the button drawn with a hover box, or Rectangle.Empty when none is.
        /// </summary>
        private Rectangle m_hover = Rectangle.Empty;

        /// <summary>
        /// Registers the form in InstanceTable and builds its controls, then restores the last size
        /// that OKButton_Click saved, with 700 by 500 as the fallback.
        /// </summary>
        public GH_ScriptEditor(GH_ScriptLanguage language,
            Func<string, int, char, Task<List<string>>> getCompletions = null,
            Func<Tuple<int, int, int, string>> getTextAndLengths = null,
            Action<string> logger = null)
        {
            m_language = language;

            this.logger = logger;

            Closing += GH_ScriptEditor_FormClosing;
            Load += GH_ScriptEditor_Load;
            UnLoad += GH_ScriptEditor_Disposed;

            InstanceTable.Add(this);
            InitializeComponent(getCompletions, getTextAndLengths);

            this.Width = Instances.Settings.GetValue("ScriptEditor:Width", 700);
            // The default size is 700 by 500.
            this.Height = Instances.Settings.GetValue("ScriptEditor:Height", 500);
        }
        /// <summary>
        /// Binds the editor to an owning object. Throws ArgumentNullException if the owner is null
        /// or does not belong to a document.
        /// </summary>
        public GH_ScriptEditor(GH_ScriptLanguage language, IGH_DocumentObject owner,
                               Func<string, int, char, Task<List<string>>> getCompletions = null,
                               Func<Tuple<int, int, int, string>> getTextAndLengths = null,
                               Action<string> logger = null)
          : this(language, getCompletions, getTextAndLengths, logger)
        {
            // Store Owner data.
            if (owner == null)
                throw new ArgumentNullException("owner");
            m_objectId = owner.InstanceGuid;
            m_objectIcon = owner.Icon_24x24;
            m_document = owner.OnPingDocument();
            if (m_document == null)
                throw new ArgumentNullException("owner.OnPingDocument()");
            m_documentId = m_document.DocumentID;
            // Called only once the document is known, because it returns early when m_document is
            // null.
            AddDocumentHandlers();

            // Set last: the State setter invalidates ToolPanel, which exists only after
            // InitializeComponent has run in the chained constructor.
            State = EditorState.Valid;
        }
        /// <summary>
        /// Mirrors GH_ScriptEditor_Load: document handlers are detached and every button is told
        /// the form handle is gone.
        /// </summary>
        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
            RemoveDocumentHandlers();

            foreach (var item in Buttons)
                item.FormHandleDestroyed(this);
        }
        /// <summary>
        /// Only buttons added before Load receive FormHandleCreated here. LayoutToolbar runs again
        /// only when the panel is resized.
        /// </summary>
        private void GH_ScriptEditor_Load(object sender, EventArgs e)
        {
            Instances.DocumentServer.DocumentRemoved += ServerDocumentRemoved;
            Instances.DocumentServer.DocumentAdded += ServerDocumentAdded;

            foreach (var item in Buttons)
                item.FormHandleCreated(this);

            LayoutToolbar();
        }
        /// <summary>
        /// Undoes the document server subscriptions made in GH_ScriptEditor_Load; OKButton_Click
        /// reaches this through Close.
        /// </summary>
        private void GH_ScriptEditor_FormClosing(object sender, CancelEventArgs e)
        {
            Instances.DocumentServer.DocumentRemoved -= ServerDocumentRemoved;
            Instances.DocumentServer.DocumentAdded -= ServerDocumentAdded;
        }

        /// <summary>
        /// The setter always invalidates ToolPanel, even when the value is unchanged, so the owner
        /// icon and message follow the state.
        /// </summary>
        private EditorState State
        {
            get { return m_editorState; }
            set
            {
                m_editorState = value;
                ToolPanel.Invalidate();
            }
        }

        #region Document observation
        /// <summary>
        /// Removes the handlers first so that repeated calls never subscribe the same handler
        /// twice.
        /// </summary>
        private void AddDocumentHandlers()
        {
            RemoveDocumentHandlers();
            if (m_document == null)
                return;
            m_document.ObjectsDeleted += DocumentObjectsDeleted;
            m_document.ObjectsAdded += DocumentObjectsAdded;
        }
        /// <summary>
        /// Does nothing while m_document is null.
        /// </summary>
        private void RemoveDocumentHandlers()
        {
            if (m_document == null)
                return;
            m_document.ObjectsDeleted -= DocumentObjectsDeleted;
            m_document.ObjectsAdded -= DocumentObjectsAdded;
        }
        /// <summary>
        /// Reacts only while the owner is marked missing; an added object with the owner's
        /// InstanceGuid brings the state back to Valid.
        /// </summary>
        private void DocumentObjectsAdded(object sender, GH_DocObjectEventArgs e)
        {
            if (State == EditorState.MissingScriptComponent)
            {
                foreach (var item in e.Objects)
                {
                    if (item.InstanceGuid == m_objectId)
                    {
                       State = EditorState.Valid;
                       return;
                    }
                }
            }
        }
        /// <summary>
        /// Reacts only in Valid; deleting the object with the owner's InstanceGuid marks the script
        /// as orphaned.
        /// </summary>
        private void DocumentObjectsDeleted(object sender, GH_DocObjectEventArgs e)
        {
            if (State == EditorState.Valid)
            {
                foreach (var item in e.Objects)
                {
                    if (item.InstanceGuid == m_objectId)
                    {
                        State = EditorState.MissingScriptComponent;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Both the DocumentID must match and the owner's guid must appear among the document's
        /// objects before m_document is rebound and the state returns to Valid.
        /// </summary>
        private void ServerDocumentAdded(GH_DocumentServer sender, GH_Document doc)
        {
            if (State == EditorState.MissingGrasshopperDocument && doc.DocumentID == m_documentId)
            {
                foreach (var item in doc.Objects)
                {
                    if (item.InstanceGuid == m_objectId)
                    {
                        m_document = doc;
                        State = EditorState.Valid;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Compares by reference with the bound document, and it applies from any state once that
        /// document is removed.
        /// </summary>
        private void ServerDocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            if (m_document == null)
                return;
            if (doc == m_document)
            {
                m_document = null;
                State = EditorState.MissingGrasshopperDocument;
            }
        }
        #endregion
        public GH_ScriptLanguage Language
        {
            get { return m_language; }
        }

        public System.Drawing.Point CurrentPosition
        {
            get
            {
                return System.Drawing.Point.Empty;
            }
        }
        public void SetCurrentPosition(System.Drawing.Point position)
        {
        }


        #region Assembly Location Code
        /// <summary>
        /// Each entry is the assembly that defines the listed marker type. Two marker types from
        /// one assembly give duplicate entries, which nothing removes. On macOS the ObjCRuntime
        /// assembly is appended.
        /// </summary>
        public static List<Assembly> DefaultAssemblies()
        {
            var assemblies = new List<Assembly>();

            assemblies.Add(Assembly.GetAssembly(typeof(Uri)));
            assemblies.Add(Assembly.GetAssembly(typeof(Grasshopper.Utility)));
            assemblies.Add(Assembly.GetAssembly(typeof(GH_IO.GH_ISerializable)));
            assemblies.Add(Assembly.GetAssembly(typeof(Rhino.RhinoApp)));
            assemblies.Add(Assembly.GetAssembly(typeof(XmlNode)));
            assemblies.Add(Assembly.GetAssembly(typeof(XText)));
            assemblies.Add(Assembly.GetAssembly(typeof(System.Linq.IQueryable)));
            assemblies.Add(Assembly.GetAssembly(typeof(System.Windows.Forms.Appearance)));
            assemblies.Add(Assembly.GetAssembly(typeof(System.Drawing.Color)));
            assemblies.Add(Assembly.GetAssembly(typeof(DataTable)));
            assemblies.Add(Assembly.GetAssembly(typeof(WebRequest)));
            assemblies.Add(Assembly.GetAssembly(typeof(VBMath)));
            assemblies.Add(Assembly.GetAssembly(typeof(SqlContext)));

            if (HostUtils.RunningOnOSX)
                assemblies.Add(Assembly.GetAssembly(typeof(ObjCRuntime.Runtime)));

            return assemblies;
        }

        /// <summary>
        /// Paths come from Assembly.Location. On macOS the System.Drawing and System.Windows.Forms
        /// entries are swapped for a file of the same name in the folder of the core library (the
        /// assembly defining object), but only if that file exists.
        /// </summary>
        public static List<string> DefaultAssemblyLocations()
        {
            var assemblyLocations = new List<string>();

            var folderName = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(typeof(object)).Location);

            foreach (var assembly in DefaultAssemblies())
            {
                var assemblyLocation = assembly.Location;

                if (HostUtils.RunningOnOSX)
                {
                    var path = System.IO.Path.Combine(folderName, "System.Drawing.dll");
                    if (assembly == typeof(System.Drawing.Color).Assembly && System.IO.File.Exists(path))
                        assemblyLocation = path;

                    path = System.IO.Path.Combine(folderName, "System.Windows.Forms.dll");
                    if (assembly == typeof(System.Windows.Forms.Appearance).Assembly && System.IO.File.Exists(path))
                        assemblyLocation = path;
                }

                assemblyLocations.Add(assemblyLocation);
            }

            return assemblyLocations;
        }

        public void RegisterAssemblies(List<GH_CustomReference> customReferences = null)
        {

        }
        #endregion

        /// <summary>
        /// Read-only blocks are dropped before counting, and at least one writable block is
        /// required, since codeBlocks[0] is read directly. One block goes to the script editor in
        /// the single-editor layout. Two or more blocks fill the using and script editors, in that
        /// order. A third block goes to the overrides editor, and any further blocks are ignored.
        /// </summary>
        public void SetSourceCode(GH_CodeBlocks code)
        {
            var codeBlocks = code.Where(r => !r.ReadOnly).ToList(); // Logic to exclude parameters editors

            SetCodeEditors(codeBlocks.Count);

            if (codeBlocks.Count == 1)
                CodeEditorScriptCode.Text = String.Join(Environment.NewLine, codeBlocks[0].Lines);
            else
            {
                CodeEditorUsingCode.Text = String.Join(Environment.NewLine, codeBlocks[0].Lines);
                CodeEditorScriptCode.Text = String.Join(Environment.NewLine, codeBlocks[1].Lines);
            }

            // The overrides editor is visible here only because SetCodeEditors made it visible for
            // two or more blocks.
            if (codeBlocks.Count > 2 & CodeEditorAdditionalCode.Visible)
            {
                CodeEditorAdditionalCode.Text = String.Join(Environment.NewLine, codeBlocks[2].Lines);
            }

            FocusOnSource();
        }

        /// <summary>
        /// Always returns the using and script blocks, plus the overrides block when that editor is
        /// visible, all marked writable. Even after a single-block load, an empty using block comes
        /// first. Text is split only on Environment.NewLine, so other line breaks stay inside one
        /// line.
        /// </summary>
        public GH_CodeBlocks GetSourceCode()
        {
            GH_CodeBlocks code = new GH_CodeBlocks();

            var usingCodeLines = CodeEditorUsingCode.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            code.Add(new GH_CodeBlock(usingCodeLines, false));

            var scriptLines = CodeEditorScriptCode.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            code.Add(new GH_CodeBlock(scriptLines, false));

            if (CodeEditorAdditionalCode.Visible)
            {
                var overridesLines = CodeEditorAdditionalCode.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                code.Add(new GH_CodeBlock(overridesLines, false));
            }

            return code;
        }

        public void FocusOnSource()
        {
            
        }

        /// <summary>
        /// Appends to the overrides editor. AppendLine only ends the last existing line, so
        /// existing "A" plus code ["B","C"] becomes "A", "B", "C" with a trailing newline. A blank
        /// line appears only when the existing text already ended with a newline.
        /// </summary>
        public void AppendSourceCode(List<string> code)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(CodeEditorAdditionalCode.Text);

            if (!string.IsNullOrWhiteSpace(sb.ToString()))
                sb.AppendLine();

            sb.AppendLine(string.Join(Environment.NewLine, code));

            CodeEditorAdditionalCode.Text = sb.ToString();
        }

        #region Events

        /// <summary>
        /// The backup is written before listeners run. Listeners are expected to call GetSourceCode
        /// while handling SourceCodeChanged, because the form closes right after.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            RemoveDocumentHandlers();
            CacheCurrentScript();
            Instances.Settings.SetValue("ScriptEditor:Width", this.Width);
            Instances.Settings.SetValue("ScriptEditor:Height", this.Height);

            SourceCodeChanged?.Invoke(this);
            this.Close();
        }

        private void CacheButton_Click(object sender, EventArgs e)
        {
            CacheCurrentScript();
        }

        /// <summary>
        /// Lists the backups in a GH_TimeLine inside a 250 by 800 drop-down opened at the cursor.
        /// Picking one calls CacheMenuItemClicked. With no backups nothing is shown.
        /// </summary>
        private void RestoreCacheLabel_LinkClicked(object sender, EventArgs e)
        {
            var cacheFiles = GetAllCacheFiles();

            if (cacheFiles == null) return;
            if (cacheFiles.Count == 0) return;

            var menu = new ToolStripDropDownMenu();
            menu.AutoSize = false;
            menu.Width = 250;
            menu.Height = 800;
            menu.AutoClose = true;
            menu.Padding = new Padding(0);
            menu.Margin = new Padding(0);
            menu.Renderer = null;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = false;

            var timeline = new GH_TimeLine();
            timeline.BackColor = System.Drawing.SystemColors.Window;
            timeline.BorderStyle = BorderStyle.None;
            timeline.Margin = new Padding(0);
            timeline.SetupTimeline(cacheFiles);
            timeline.Width = 250;
            timeline.Height = 800;
            timeline.FileSelected += CacheMenuItemClicked;

            GH_DocumentObject.Menu_AppendCustomItem(menu, timeline);

            // Menu_AppendCustomItem wraps the timeline in a control host at index 0. That host is
            // stretched to the menu's display area because the menu itself does not auto-size.
            var host = (ToolStripControlHost)menu.Items[0];
            host.AutoSize = false;
            host.Width = menu.DisplayRectangle.Width;
            host.Height = menu.DisplayRectangle.Height;

            // The Eto link is converted to a WinForms control so the WinForms menu has a parent to
            // open against.
            var parent = RestoreCacheLabel.ToSwf(false);
            menu.Show(parent, parent.PointToClient(System.Windows.Forms.Cursor.Position));
        }

        /// <summary>
        /// Read or parse failures are swallowed, and the editor keeps its text, because
        /// ByteArrayToScript assigns the text only after every line was read.
        /// </summary>
        private void CacheMenuItemClicked(object sender, string path)
        {
            try
            {
                var data = File.ReadAllBytes(path);
                ByteArrayToScript(data);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Only records the button; it is positioned by the next LayoutToolbar call and drawn on
        /// the next repaint.
        /// </summary>
        public void AddButton(GH_ScriptEditorButton button)
        {
            if (button == null)
                throw new ArgumentNullException("button");
            Buttons.Add(button);
        }

        #region Tool panel and buttons

        private void ToolPanel_SizeChanged(object sender, EventArgs e)
        {
            LayoutToolbar();
            ToolPanel.Invalidate();
        }
        /// <summary>
        /// Places the buttons right to left in 32 pixel slots, shrunk by the padding and one more
        /// pixel. With a client right edge of 829, the first slot 797..829 becomes X 799, Y 2, 27
        /// by 27, and the second starts at X 767.
        /// </summary>
        private void LayoutToolbar()
        {
            int right = ToolPanel.ClientRectangle.Right;
            int left = right - ButtonSize;
            int top = ToolPanel.ClientRectangle.Top;
            int bottom = top + ButtonSize;

            foreach (var button in Buttons)
            {
                Rectangle frame = Rectangle.FromLTRB(left, top, right, bottom);
                frame.Inflate(-ButtonPadding, -ButtonPadding);
                frame.Width -= 1; frame.Height -= 1;

                button.Bounds = frame;

                left -= ButtonSize;
                right -= ButtonSize;
            }
        }

        /// <summary>
        /// The leftmost slot, shaped like a button frame: at a client origin of 0,0 it is X 2, Y 2,
        /// 27 by 27.
        /// </summary>
        private Rectangle OwnerBounds
        {
            get
            {
                Rectangle frame = ToolPanel.ClientRectangle;
                frame.Width = ButtonSize;
                frame.Inflate(-ButtonPadding, -ButtonPadding);
                frame.Height -= 1; frame.Width -= 1;

                return frame;
            }
        }
        /// <summary>
        /// The strip between the owner slot and the buttons. For width 829 and two buttons: X 32,
        /// width 829-32-64=733, then inset to X 37, width 723, with 2 pixels trimmed top and
        /// bottom.
        /// </summary>
        private Rectangle MessageBounds
        {
            get
            {
                Rectangle frame = ToolPanel.ClientRectangle;
                frame.X += ButtonSize;
                frame.Width -= ButtonSize;
                frame.Width -= ButtonSize * Buttons.Count;
                frame.Inflate(-5, -ButtonPadding);

                return frame;
            }
        }

        /// <summary>
        /// Checked in order: owner slot, then message strip, then buttons, and the first hit wins.
        /// Over the owner slot the tooltip stays empty when the owner cannot be found. The message
        /// strip gets text only in the two missing states.
        /// </summary>
        private void GH_Tooltip_PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
        {
            if (m_objectId != Guid.Empty && m_document != null)
            {
                if (OwnerBounds.Contains(e.Point))
                {
                    var owner = m_document.FindObject(m_objectId, true); // First try to find the top object.
                    if (owner != null)
                    {
                        e.Icon = owner.Icon_24x24;
                        e.Title = "Script owner: " + owner.NickName;
                        e.Text = string.Format(
                          "This Script window is associated with the {0} object called {1}",
                          owner.Name,
                          owner.NickName);
                    }

                    return;
                }
            }
            if (MessageBounds.Contains(e.Point))
            {
                switch (State)
                {
                    case EditorState.MissingScriptComponent:
                        e.Title = "Missing Object";
                        e.Text = "The target script object no longer exists." + Environment.NewLine + "The script cannot be written back to the document.";
                        break;
                    case EditorState.MissingGrasshopperDocument:
                        e.Title = "Missing Document";
                        e.Text = "The document which contains the target script object" + Environment.NewLine + "is no longer loaded in Grasshopper.";
                        break;
                }
                return;
            }

            foreach (var button in Buttons)
            {
                if (button.Bounds.Contains(e.Point))
                {
                    button.PopulateTooltip(sender, e);
                    return;
                }
            }
        }

        /// <summary>
        /// Only left clicks count, and only the first button containing the point responds,
        /// followed by a repaint.
        /// </summary>
        private void ToolPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            foreach (var button in Buttons)
            {
                if (button.Bounds.Contains(e.Location))
                {
                    button.RespondToMouseDown(this, e);
                    ToolPanel.Invalidate();
                    return;
                }
            }
        }
        /// <summary>
        /// Repaints only when the hovered rectangle actually changes, so moving within one button
        /// causes no redraw.
        /// </summary>
        private void ToolPanel_MouseMove(object sender, MouseEventArgs e)
        {
            foreach (var button in Buttons)
            {
                if (button.Bounds.Contains(e.Location))
                {
                    if (button.HighlightOnHover)
                    {
                        if (m_hover == button.Bounds)
                            return;
                        m_hover = button.Bounds;
                        ToolPanel.Invalidate();
                    }
                    return;
                }
            }

            // No buttons are hovered at this point so erase the hover state.
            if (!m_hover.IsEmpty)
            {
                m_hover = Rectangle.Empty;
                ToolPanel.Invalidate();
            }
        }
        /// <summary>
        /// Clears any hover box when the pointer leaves the panel.
        /// </summary>
        private void ToolPanel_MouseLeave(object sender, EventArgs e)
        {
            if (!m_hover.IsEmpty)
            {
                m_hover = Rectangle.Empty;
                ToolPanel.Invalidate();
            }
        }

        /// <summary>
        /// Drawn in layers: background, owner icon, status text, then highlight boxes, with button
        /// icons last so they sit on top. HighQuality smoothing is set after the text, so it
        /// applies only to the boxes and button icons.
        /// </summary>
        private void ToolPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(ToolPanel.BackColor);
            RenderOwnerIcon(e.Graphics);
            RenderMessage(e.Graphics);

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            if (!m_hover.IsEmpty)
            {
                GH_GraphicsUtil.RenderHighlightBox(e.Graphics, m_hover, 2);
            }
            foreach (var button in Buttons)
            {
                if (button.Highlight)
                {
                    GH_GraphicsUtil.RenderHighlightBox(e.Graphics, button.Bounds, 2);
                }
            }

            foreach (var button in Buttons)
            {
                GH_GraphicsUtil.RenderIcon(e.Graphics, button.Bounds, button.Icon);
            }
        }
        /// <summary>
        /// None draws nothing. Both missing states draw the owner icon and overlay a delete icon in
        /// the same bounds.
        /// </summary>
        private void RenderOwnerIcon(Graphics graphics)
        {
            switch (State)
            {
                case EditorState.None:
                    default:
                    return;
                case EditorState.Valid:
                    if (m_objectIcon != null)
                    {
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);
                    }
                    break;
                case EditorState.MissingScriptComponent:
                    // Render a Delete icon over the owner icon.
                    if (m_objectIcon != null)
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);

                    GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, Res_GUI.LayoutDeleteActive_20x20);
                    break;
                case EditorState.MissingGrasshopperDocument:
                    if (m_objectIcon != null)
                        GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, m_objectIcon);
                    GH_GraphicsUtil.RenderIcon(graphics, OwnerBounds, Res_GUI.LayoutDeleteActive_20x20);
                    break;
            }
        }
        /// <summary>
        /// In Valid the owner is looked up again on every paint. If it has vanished, the state
        /// switches to MissingScriptComponent inside the paint, and the setter's invalidate then
        /// triggers another paint. Valid with no document draws an empty string.
        /// </summary>
        private void RenderMessage(Graphics graphics)
        {
            if (State == EditorState.None) return;

            string message = string.Empty;

            switch (State)
            {
                case EditorState.Valid:
                    // Find owner component and append name to message.
                    if (m_document != null)
                    {
                        var owner = m_document.FindObject(m_objectId, true);
                        if (owner == null)
                        {
                            State = EditorState.MissingScriptComponent;
                            message = "Script is no longer part of the document";
                        }
                        else
                            message = "Script component: " + owner.NickName;
                    }
                    break;
                case EditorState.MissingScriptComponent:
                    message = "Script is no longer part of the document";
                    break;
                case EditorState.MissingGrasshopperDocument:
                    message = "The relevant document is no longer loaded";
                    break;
            }
            graphics.TextRenderingHint = GH_TextRenderingConstants.GH_CrispText;
            graphics.DrawString(message, ToolPanel.Font, SystemBrushes.ControlText, MessageBounds, GH_TextRenderingConstants.NearCenter);
        }
        #endregion

        #region Script Cache

        /// <summary>
        /// Creates the ScriptBackup folder under the app data folder on every access if it is
        /// missing. A failed creation is ignored and the path is still returned, so later file
        /// calls fail inside their own try blocks.
        /// </summary>
        public static string Cache_AppDataDirectory
        {
            get
            {
                string path = Path.Combine(Folders.AppDataFolder, "ScriptBackup");
                try
                {
                    if (!Directory.Exists(path))
                    {
                        var _ = Directory.CreateDirectory(path);
                    }
                }
                catch (Exception) { }
                return path;
            }
        }

        /// <summary>
        /// Never returns null; a directory error gives an empty list. Only top-level *.cache files
        /// whose name without extension parses as a long are kept, read as DateTime ticks. FileName
        /// is then overwritten with a "time (date)" label, and LimitScriptCache deletes through
        /// FilePath.
        /// </summary>
        public static List<GH_MRU_Entry> GetAllCacheFiles()
        {
            var entries = new List<GH_MRU_Entry>();

            try
            {
                var files = Directory.GetFiles(Cache_AppDataDirectory, "*.cache", SearchOption.TopDirectoryOnly);

                for (int i = 0; i <= files.Length - 1; i++)
                {
                    try
                    {
                        if (long.TryParse(Path.GetFileNameWithoutExtension(files[i]), out long ticks))
                        {
                            var date = new DateTime(ticks);
                            var fileName = files[i];
                            var storeName = string.Format("{0} ({1})", date.ToLongTimeString(), date.ToShortDateString());

                            var entry = new GH_MRU_Entry(date, fileName);
                            entry.FileName = storeName;
                            entries.Add(entry);
                        }
                    }
                    catch (Exception) { }
                }

                return entries;
            }
            catch (Exception)
            {
                return entries;
            }
        }

        /// <summary>
        /// Names the file after the current tick count so GetAllCacheFiles can parse it back, then
        /// trims the folder. Any exception is reported through Tracing.Assert and returns false.
        /// </summary>
        public bool CacheCurrentScript()
        {
            try
            {
                var data = this.ScriptToByteArray();
                if (data == null) return false;

                var cache = string.Format("{0}.cache", DateTime.Now.Ticks);
                cache = Path.Combine(Cache_AppDataDirectory, cache);
                System.IO.File.WriteAllBytes(cache, data);

                LimitScriptCache();

                return true;
            }
            catch (Exception ex)
            {
                Tracing.Assert(new Guid("{7EA71613-FCE5-440d-AE8E-23458A229178}"), ex);
                return false;
            }
        }
        /// <summary>
        /// The loop deletes indices 0 through Count-CacheLimit of the sorted list. With 501 entries
        /// it runs for i = 0 and 1, deletes two files and leaves 499. Which files come first
        /// depends on how GH_MRU_Entry sorts. Each delete failure is skipped.
        /// </summary>
        private void LimitScriptCache()
        {
            var entries = GetAllCacheFiles();
            if (entries == null)
                return;
            if (entries.Count <= CacheLimit)
                return;

            entries.Sort();
            for (int i = 0; i <= entries.Count - CacheLimit; i++)
            {
                try
                {
                    File.Delete(entries[i].FilePath);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Cache file format is:
        /// BinaryString [signature]
        /// BinaryInt64 [ticks]
        /// BinaryInt32 [line count]
        /// BinaryString [line], BinaryBoolean [read only] for each line
        /// </summary>
        private byte[] ScriptToByteArray()
        {
            // Block boundaries are not stored: the count is the total line count over all blocks,
            // and each line only carries its block's ReadOnly flag, which is always false for
            // blocks from GetSourceCode. BinaryWriter writes strings length-prefixed in UTF-8.
            var stream = new MemoryStream();
            var writer = new System.IO.BinaryWriter(stream);
            writer.Write("ScriptCache");
            writer.Write(DateTime.Now.Ticks);
            #region File Format 0xCA
            var blocks = this.GetSourceCode();
            writer.Write(blocks.Sum(r => r.Lines.Count()));
            foreach (var block in blocks)
            {
                var lines = block.Lines.ToList();
                for (int j = 0; j <= lines.Count - 1; j++)
                {
                    var line = lines[j];
                    writer.Write(line);
                    writer.Write(block.ReadOnly);
                }
            }
            #endregion
            var bytes = stream.ToArray();
            writer.Close();
            stream.Dispose();
            return bytes;
        }

        /// <summary>
        /// Checks if the array of bytes contains a ScriptCache format.
        /// </summary>
        private bool ByteArrayToScript(byte[] data)
        {
            // Matches the signature case-insensitively and discards the timestamp. The read-only
            // flags are read only to stay aligned with the stream. Every line goes into the script
            // editor, so a backup with 3 using lines and 5 script lines restores as 8 script
            // lines, each ending in a newline. Truncated data returns false with the editor
            // unchanged.
            if (data == null)
                return false;
            if (data.Length == 0)
                return false;

            var reader = new BinaryReader(new MemoryStream(data, false));
            try
            {
                if (!reader.ReadString().Equals("ScriptCache", StringComparison.OrdinalIgnoreCase))
                {
                    return false; // ScriptCache signature not found.
                }
                var _ = new DateTime(reader.ReadInt64()); // Ignored for now.

                #region FILE FORMAT 0xCA
                var builder = new System.Text.StringBuilder();
                int totalLines = reader.ReadInt32();
                for (int lineIndex = 0; lineIndex <= totalLines - 1; lineIndex++)
                {
                    builder.AppendLine(reader.ReadString());
                    reader.ReadBoolean();
                }
                CodeEditorScriptCode.Text = builder.ToString();
                FocusOnSource();
                #endregion
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion

        internal System.Windows.Forms.ToolTip ToolTip;
        internal Button OKButton;
        internal Button CacheButton;
        internal LinkButton RestoreCacheLabel;
        /// <summary>
        /// WinForms panel converted to Eto for the layout; it hosts the owner icon, status message
        /// and custom buttons and handles their hit-testing and painting.
        /// </summary>
        internal GH_DoubleBufferedPanel ToolPanel;
        internal GH_TooltipComponent GH_Tooltip;
        /// <summary>
        /// The three editors are tagged usingCode, mainCode and additionalCode;
        /// CodeEditor_CharAdded picks a block offset from these tags.
        /// </summary>
        private Eto.CodeEditor.CodeEditor CodeEditorUsingCode;
        private Eto.CodeEditor.CodeEditor CodeEditorScriptCode;
        private Eto.CodeEditor.CodeEditor CodeEditorAdditionalCode;

        internal System.Drawing.Font EditorFont
        {
            get { return null; }
            set { Rhino.UI.EtoExtensions.ToEto(value); }
        }

        /// <summary>
        /// True only while SourceCodeChanged is raised from typing, so handlers can tell a
        /// keystroke from the OK button.
        /// </summary>
        public bool InCharAdded { get; set; } = false;
        /// <summary>
        /// Raises SourceCodeChanged on every character. An active call tip gets the key and stops
        /// further work. Otherwise only space, '.' and '(' ask for completions, and both callbacks
        /// must be set. Any tag other than usingCode or mainCode uses the additional-block offset.
        /// </summary>
        private async void CodeEditor_CharAdded(object sender, Eto.CodeEditor.CharAddedEventArgs e)
        {
            var editor = sender as Eto.CodeEditor.CodeEditor;
            if (editor == null)
            {
                logger?.Invoke("editor is null. Cancel CharAdded");
                return;
            }

            InCharAdded = true;
            SourceCodeChanged?.Invoke(this);
            InCharAdded = false;

            char key = e.Char;

            logger?.Invoke($"CallTipIsActive: {editor.CallTipIsActive}");

            if (editor.CallTipIsActive)
            {
                logger?.Invoke($"BEFORE KeyPressedInCallTips key{key}");
                editor.KeyPressedInCallTips(key);
                logger?.Invoke($"AFTER KeyPressedInCallTips key{key}");
                return;
            }

            if (key != ' ' && key != '.' && key != '(')
                return;

            if (GetTextAndLengths == null || GetCompletions == null)
                return;

            logger?.Invoke($"Before GetTextAndLengths()");
            (int lenBeforeUsing, int lenBeforeScript, int lenBeforeAdditional, string fullText) = GetTextAndLengths();
            string tag = (string)editor.Tag;
            logger?.Invoke("editorTag: " + tag);
            int lenbefore = tag == "usingCode" ? lenBeforeUsing : tag == "mainCode" ? lenBeforeScript : lenBeforeAdditional;
            logger?.Invoke($"lenBefore: {lenbefore}");

            int pos = editor.CurrentPosition;
            logger?.Invoke($"editorCurrentPosition: {pos}");
            // This maps the caret in this editor to a position in fullText. If the script block
            // starts 120 characters in and the local caret is 15, fullTextPos is 135.
            int fullTextPos = lenbefore + editor.CurrentPosition;
            // The caret is clamped into fullText so that the two logging Substring calls stay in
            // range. fullTextPos itself is passed on unclamped.
            int logPos = Math.Max(0, Math.Min(fullTextPos, fullText.Length));
            logger?.Invoke("substring BEFORE: " + fullText.Substring(Math.Max(0, logPos - 20), Math.Min(20, logPos)));
            logger?.Invoke("substring AFTER: " + fullText.Substring(logPos, Math.Min(20, fullText.Length - logPos)));
            logger?.Invoke($"GetCompletions before. key: {key}, editor:{(string)editor.Tag}, pos: {fullTextPos}, locpos: {editor.CurrentPosition}");
            // Awaited, so the editor is updated after the callback finishes. A null or empty
            // result ends the handler without showing anything.
            var completionItems = await GetCompletions(fullText, fullTextPos, key);
            if (completionItems == null || completionItems.Count == 0)
            {
                logger?.Invoke("NO completionItems");
                return;
            }
            logger?.Invoke("GetCompletions after");

            // '(' replaces the call tips and signatures with the results. Other keys show the
            // items as one list, sorted with the default string comparer and joined by spaces.
            if (key == '(')
            {
                editor.ResetCallTipsAndSignatures(completionItems);
            }
            else
            {
                var items = String.Join(" ", completionItems.OrderBy(i => i).Aggregate((a, b) => a + " " + b));
                logger?.Invoke("AutoCompleteShow before");
                editor.AutoCompleteShow(0, items);
                logger?.Invoke("AutoCompleteShow after");
            }
        }

        /// <summary>
        /// Stores the completion callbacks and creates the three editors, attaching CharAdded only
        /// for C#. The first layout stacks all editors. SetCodeEditors later replaces Content
        /// depending on the block count.
        /// </summary>
        void InitializeComponent(Func<string, int, char, Task<List<string>>> getCompletions, Func<Tuple<int, int, int, string>> getTextAndLengths)
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GH_ScriptEditor));
            this.RestoreCacheLabel = new LinkButton();
            this.CacheButton = new Button();
            this.OKButton = new Button();
            this.ToolTip = new System.Windows.Forms.ToolTip();
            this.ToolPanel = new GH_DoubleBufferedPanel();
            this.GH_Tooltip = new GH_TooltipComponent();

            GetCompletions = getCompletions;
            GetTextAndLengths = getTextAndLengths;
            CodeEditorUsingCode = new Eto.CodeEditor.CodeEditor(Eto.CodeEditor.ProgrammingLanguage.CSharp, HostUtils.RunningInDarkMode, null, logger);
            CodeEditorUsingCode.Tag = "usingCode";
            if (Language == GH_ScriptLanguage.CS)
                CodeEditorUsingCode.CharAdded += CodeEditor_CharAdded;
            CodeEditorScriptCode = new Eto.CodeEditor.CodeEditor(Eto.CodeEditor.ProgrammingLanguage.CSharp, HostUtils.RunningInDarkMode, null, logger);
            CodeEditorScriptCode.Tag = "mainCode";
            logger?.Invoke($"init ScriptEditor component. Language: {Language}");
            if (Language == GH_ScriptLanguage.CS)
                CodeEditorScriptCode.CharAdded += CodeEditor_CharAdded;
            CodeEditorAdditionalCode = new Eto.CodeEditor.CodeEditor(Eto.CodeEditor.ProgrammingLanguage.CSharp, HostUtils.RunningInDarkMode, null, logger);
            CodeEditorAdditionalCode.Tag = "additionalCode";
            if (Language == GH_ScriptLanguage.CS)
                CodeEditorAdditionalCode.CharAdded += CodeEditor_CharAdded;
            RestoreCacheLabel.Text = "Recover from cache";
            RestoreCacheLabel.ToolTip = "Recover a script from the cache";
            RestoreCacheLabel.Click += this.RestoreCacheLabel_LinkClicked;
            CacheButton.Text = "Cache";
            CacheButton.ToolTip = "Store the current script in the cache";
            CacheButton.Click += this.CacheButton_Click;
            OKButton.Text = "OK";
            OKButton.ToolTip = "Assign the current script to the component";
            OKButton.Click += this.OKButton_Click;
            this.ToolTip.AutoPopDelay = 32000;
            this.ToolTip.InitialDelay = 500;
            this.ToolTip.ReshowDelay = 100;
            this.ToolPanel.Dock = DockStyle.Top;
            this.ToolPanel.Location = new System.Drawing.Point(0, 0);
            this.ToolPanel.Name = "ToolPanel";
            this.ToolPanel.Size = new System.Drawing.Size(829, 32);
            this.ToolPanel.TabIndex = 3;
            this.ToolPanel.SizeChanged += this.ToolPanel_SizeChanged;
            this.ToolPanel.MouseDown += this.ToolPanel_MouseDown;
            this.ToolPanel.MouseMove += this.ToolPanel_MouseMove;
            this.ToolPanel.MouseLeave += this.ToolPanel_MouseLeave;
            this.ToolPanel.Paint += this.ToolPanel_Paint;
            this.GH_Tooltip.Tag = null;
            this.GH_Tooltip.Target = this.ToolPanel;
            this.GH_Tooltip.PopulateTooltip += this.GH_Tooltip_PopulateTooltip;
            CodeEditorUsingCode.Size = new Eto.Drawing.Size(829, 534);
            CodeEditorScriptCode.Size = new Eto.Drawing.Size(829, 534);
            CodeEditorAdditionalCode.Size = new Eto.Drawing.Size(829, 534);
            this.MinimumSize = new Eto.Drawing.Size(320, 200);

            this.ClientSize = new Eto.Drawing.Size(829, 598);

            Control tp = this.ToolPanel.ToEto();

            this.Content = new StackLayout
            {
                HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
                Items =
                {
                    tp,
                    Language == GH_ScriptLanguage.CS ? "using" : "Imports",
                    new StackLayoutItem(this.CodeEditorUsingCode, true),
                    "Script",
                    new StackLayoutItem (this.CodeEditorScriptCode, true),
                    "Overrides",
                    new StackLayoutItem (this.CodeEditorAdditionalCode, true),
                    TableLayout.Horizontal(this.CacheButton,this.RestoreCacheLabel,null, this.OKButton)
                }
            };

            this.Title = "Script Editor";
            Grasshopper.EtoExtensions.ClearOwnerWhenFullScreen(this);
        }



        /// <summary>
        /// One block: overrides hidden and only the script editor laid out. Two or more: nested
        /// vertical splitters, with the outer one at 0.7 between (using+script) and overrides and
        /// the inner one at 0.3 between using and script. Zero or negative counts leave the layout
        /// and visibility unchanged.
        /// </summary>
        private void SetCodeEditors(int numberOfBlocks)
        {
            if (numberOfBlocks == 1)
            {
                // SetSourceCode and GetSourceCode read this flag to decide whether a third block
                // exists.
                this.CodeEditorAdditionalCode.Visible = false;

                Control tp = this.ToolPanel.ToEto();

                this.Content = new StackLayout
                {
                    HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
                    Items =
                    {
                        tp,
                        "Script",
                        new StackLayoutItem(this.CodeEditorScriptCode, true),
                        TableLayout.Horizontal(this.CacheButton,this.RestoreCacheLabel,null, this.OKButton)
                    }
                };
            }
            else if (numberOfBlocks >= 2)
            {
                // Made visible again so a load after a single-block load brings back the third
                // block.
                this.CodeEditorAdditionalCode.Visible = true;

                Control tp = this.ToolPanel.ToEto();

                this.Content = new StackLayout
                {
                    HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
                    Items =
                    {
                        tp,
                        new StackLayoutItem( new Splitter
                        {
                            Panel1 = new StackLayout { HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch, Items = {
                                new StackLayoutItem( new Splitter
                                {
                                  Panel1 = new StackLayout { Items = { Language == GH_ScriptLanguage.CS ? "using" : "Imports", new StackLayoutItem( this.CodeEditorUsingCode, HorizontalAlignment.Stretch, true) } },
                                  Panel2 = new StackLayout { Items = { "Script", new StackLayoutItem( this.CodeEditorScriptCode, HorizontalAlignment.Stretch, true) } },
                                  Orientation = Orientation.Vertical,
                                  FixedPanel = SplitterFixedPanel.None,
                                  RelativePosition = 0.3
                                }
                                , true)
                              }
                            },
                            Panel2 = new StackLayout { Items = { "Overrides", new StackLayoutItem( this.CodeEditorAdditionalCode, HorizontalAlignment.Stretch, true) } },
                            Orientation = Orientation.Vertical,
                            FixedPanel = SplitterFixedPanel.None,
                            RelativePosition = 0.7
                        }
                        , true),
                        TableLayout.Horizontal(this.CacheButton,this.RestoreCacheLabel,null, this.OKButton),
                    }
                };
            }
        }
    }
}
