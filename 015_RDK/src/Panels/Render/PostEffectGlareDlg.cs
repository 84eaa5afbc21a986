/*
 * Edits the glare post effect through a dialog of three steppers, a histogram and a photometric
 * checkbox, backed by a view model that reads and writes the effect's data. The view model is
 * bound to a native controller in the constructor, and all event hooks are attached on
 * LoadComplete and detached on UnLoad. Edits to any control flow through ApplyDataChange into the
 * Writer and are committed. Data changes flow back from the view model's PropertyChanged into
 * DisplayData, EnableDisableControls and UpdatePreview. The file also holds the shared abstract
 * view model and its four per-effect subclasses.
 */
using System;

namespace RDK.Panels.Render
{
  public class PostEffectGlareDlg : PostEffectBaseDlg
  {
    Eto.Forms.NumericStepper m_editWhitePointBound;
    Eto.Forms.NumericStepper m_editAreaMultiplier;
    Eto.Forms.NumericStepper m_editGain;
    Eto.Forms.Button m_btPreview;
    Eto.Forms.Button m_btHelp;
    RDK.Controls.PepHistogram m_histogram;
    Eto.Forms.CheckBox m_checkPhotometric;
    GlarePostEffectViewModel m_view_model;

    /// <summary>
    /// pep is handed to SetController, so it must be valid when the dialog is built; Reader and
    /// Writer depend on the data sources copied here.
    /// </summary>
    public PostEffectGlareDlg(IntPtr pep)
    {
      m_view_model = new GlarePostEffectViewModel();
      m_view_model.SetController(pep);

      InitializeComponents();
      InitializeLayout();

      // Handlers are not attached yet, so building the controls and layout fires nothing back into
      // the effect.
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    void InitializeComponents()
    {
      WindowState = Eto.Forms.WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Glare Properties", 1419/*IDS_GLARE_CAPTION*/);
      Resizable = false;
      Result = false;
      DefaultButton = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("OK", 1420/*IDS_OK*/) };
      AbortButton = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 1421/*IDS_CANCEL*/) };
      m_btHelp = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Help", 1422/*IDS_HELP*/) };

      // Stepper ranges bound what ApplyDataChange can write: white point 0 to 1, gain 0.1 to 5,
      // glare size 0.1 to 20, each stepping by 0.1.
      m_editWhitePointBound = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.0, MaxValue = 1.0, Increment = 0.1 };
      m_editGain = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.1, MaxValue = 5.0, Increment = 0.1 };
      m_editAreaMultiplier = new Eto.Forms.NumericStepper { DecimalPlaces = 2, MinValue = 0.1, MaxValue = 20.0, Increment = 0.1 };

      m_checkPhotometric = new Eto.Forms.CheckBox { Text = Rhino.UI.Localization.LocalizeString("Use photometric information", 1423/*IDS_GLARE_USEPHOTO*/) };

      // Histogram
      m_histogram = new RDK.Controls.PepHistogram();
      m_histogram.ClientSize = new Eto.Drawing.Size(350, 200);
      m_histogram.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;

      m_btPreview = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Preview", 1424/*IDS_PREVIEW*/) };
    }

    void InitializeLayout()
    {
      var layout = new Eto.Forms.TableLayout();
      layout.Padding = new Eto.Drawing.Padding(10);
      layout.Spacing = new Eto.Drawing.Size(5, 5);

      layout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell[]{new Eto.Forms.TableLayout(new Eto.Forms.TableRow(
        new Eto.Forms.TableCell(new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("White point bound:", 1425/*IDS_WHITEPOINT_BOUND*/) }),
        m_editWhitePointBound))}));

      layout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell[]{new Eto.Forms.TableLayout(new Eto.Forms.TableRow(
        new Eto.Forms.TableCell(new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Gain:", 1426/*IDS_GAIN*/) }),
        m_editGain))}));

      layout.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.TableCell[]{new Eto.Forms.TableLayout(new Eto.Forms.TableRow(
        new Eto.Forms.TableCell( new Eto.Forms.Label { Text = Rhino.UI.Localization.LocalizeString("Glare size:", 1427/*IDS_GLARE_SIZE*/) }),
        m_editAreaMultiplier))}));

      layout.Rows.Add(m_histogram);

      layout.Rows.Add(m_checkPhotometric);

      // The empty cell with scaleWidth takes the spare width, pushing the four buttons to the
      // right edge.
      layout.Rows.Add(new Eto.Forms.TableLayout(new Eto.Forms.TableRow(
        new Eto.Forms.TableCell(null, scaleWidth: true),
        m_btPreview, DefaultButton, AbortButton, m_btHelp)));

      // The null row absorbs extra height so the rows above keep their natural size.
      layout.Rows.Add(null); // filler
      this.Content = layout;
    }

    /// <summary>
    /// Events are registered before DisplayData, because DisplayData unregisters and then
    /// re-registers them and needs a matching pair.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
      EnableDisableControls();}

    /// <summary>
    /// Handlers are detached while m_view_model is still set, so the view model's PropertyChanged
    /// is also unhooked before the model is disposed and cleared.
    /// </summary>
    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_view_model != null)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }
    }

    /// <summary>
    /// The control-level subscriptions are not guarded, so each call must be balanced by
    /// UnRegisterControlEvents or every handler would run twice. The view model's own hook is
    /// guarded by its m_hook flag.
    /// </summary>
    void RegisterControlEvents()
    {
      if (m_view_model != null)
      {
        m_view_model.RegisterControlEvents();
        m_view_model.PropertyChanged += ViewModelChanged;
      }

      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
      m_btPreview.Click += OnPreviewClick;
      m_btHelp.Click += OnHelpClick;
      m_checkPhotometric.CheckedChanged += OnChangeAnything;
      m_editGain.ValueChanged += OnChangeAnything;
      m_editAreaMultiplier.ValueChanged += OnChangeAnything;
      m_editWhitePointBound.ValueChanged += OnChangeAnything;
      m_histogram.OnWhitepointChangedEvent += OnWhitepointChangedEvent;

      KeyDown += OnKeyDown;
    }

    void UnRegisterControlEvents()
    {
      if (m_view_model != null)
      {
        m_view_model.UnRegisterControlEvents();
        m_view_model.PropertyChanged -= ViewModelChanged;
      }

      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
      m_btPreview.Click -= OnPreviewClick;
      m_btHelp.Click -= OnHelpClick;
      m_checkPhotometric.CheckedChanged -= OnChangeAnything;
      m_editGain.ValueChanged -= OnChangeAnything;
      m_editAreaMultiplier.ValueChanged -= OnChangeAnything;
      m_editWhitePointBound.ValueChanged -= OnChangeAnything;
      m_histogram.OnWhitepointChangedEvent -= OnWhitepointChangedEvent;

      KeyDown -= OnKeyDown;
    }

    /// <summary>
    /// Raised when the effect's data changes; the controls are refreshed from the Reader, and a
    /// preview is redrawn if one is showing.
    /// </summary>
    void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      DisplayData();
      EnableDisableControls();
      UpdatePreview();
    }

    /// <summary>
    /// Any single change writes all four control values to the effect in one commit.
    /// </summary>
    void OnChangeAnything(object sender, EventArgs e) // All controls go to the same method
    {
      ApplyDataChange();
    }

    void OnOkClick(object sender, EventArgs e)
    {
      this.Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      this.Close(false);
    }

    void OnPreviewClick(object sender, EventArgs e)
    {
      // With no readable effect data the click is ignored.
      var pep = m_view_model.Reader;
      if (pep is null)
        return;

      pep.DisplayPreview();
    }

    void OnKeyDown(object sender, Eto.Forms.KeyEventArgs e)
    {
      if (Eto.Forms.Keys.F1 == e.Key)
      {
        OnHelpClick(sender, e);
      }
    }

    void OnHelpClick(object sender, EventArgs e)
    {
      var pep = m_view_model.Reader;
      if (pep is null)
        return;

      pep.DisplayHelp("glare");
    }

    /// <summary>
    /// Only the white point is written here. The stepper is refreshed later by DisplayData, which
    /// reads the white point back from the effect.
    /// </summary>
    void OnWhitepointChangedEvent(object sender, EventArgs e)
    {
      var pep = m_view_model.Writer;
      if (pep is null)
        return;

      pep.WhitePoint = m_histogram.WhitePoint();
      m_view_model.Commit(m_view_model.EffectId());
    }

    void DisplayData()
    {
      var pep = m_view_model.Reader;
      if (pep is null)
        return;

      // Without this, each assignment below would fire OnChangeAnything and commit the
      // half-updated controls. For example, setting AreaMultiplier would run ApplyDataChange while
      // m_editGain still showed the old gain, writing that stale gain back into the effect.
      UnRegisterControlEvents(); // Stop events while proeperties are set... don't want to generate events when setting properties
      m_histogram.SetUsePhotometricValues(pep.UsePhotometric);
      m_histogram.SetWhitePoint(pep.WhitePoint);
      m_histogram.UpdateFromPEP(pep);
      m_histogram.SafeInvalidate();
      m_editAreaMultiplier.Value = pep.AreaMultiplier;
      m_editGain.Value = pep.Gain;
      m_editWhitePointBound.Value = pep.WhitePoint;
      m_checkPhotometric.Checked = pep.UsePhotometric;
      RegisterControlEvents();
    }

    void EnableDisableControls()
    {
      var pep = m_view_model.Reader;
      if (pep is null)
        return;

      // Preview is enabled only when the effect reports it works with the current image, and the
      // checkbox only when photometric data is available.
      m_btPreview.Enabled = pep.WorksWithCurrentImage;
      m_checkPhotometric.Enabled = pep.PhotometricInfoAvailable;
    }

    void ApplyDataChange()
    {
      // The Writer is fetched through the second GetData flag, and the changes take effect through
      // Commit with the glare id.
      var pep = m_view_model.Writer;
      if (pep is null)
        return;

      // Set the new values in the PEP.
      pep.Gain = (float)m_editGain.Value;
      pep.AreaMultiplier = (float)m_editAreaMultiplier.Value;
      pep.WhitePoint = (float)m_editWhitePointBound.Value;
      pep.UsePhotometric = m_checkPhotometric.Checked.Value;
      m_view_model.Commit(m_view_model.EffectId());
    }

    void UpdatePreview()
    {
      var pep = m_view_model.Reader;
      if (pep is null)
        return;

      // A refresh is shown only when a preview is already on; this path never starts one.
      if (!pep.PreviewOn)
        return;

      pep.DisplayPreview();
    }
  }

  /// <summary>Abstract class used to hold the C++ base view model pointer and functions</summary>
  internal abstract class PostEffectViewModel : Rhino.UI.Controls.InternalRdkViewModel, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Records whether OnDataChanged is subscribed to DataChanged, so repeated register or
    /// unregister calls are no-ops rather than duplicate or failed subscriptions.
    /// </summary>
    bool m_hook;
    /// <summary>
    /// Each subclass returns its provider id, which both filters DataChanged events and selects the
    /// data fetched by GetData.
    /// </summary>
    public abstract Guid EffectId();

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = null;

    public PostEffectViewModel()
    {
      m_hook = false;
    }

    public void SetController(IntPtr controller)
    {
      // Copies the controller's data sources into this view model's native object at CppPointer.
      UnsafeNativeMethods.ControllerCopyDataSources(controller, CppPointer);
    }

    /// <summary>
    /// Adds no ids to the array.
    /// </summary>
    public override void RequiredDataSources(ref Rhino.Runtime.InteropWrappers.SimpleArrayGuid array)
    {
    }

    /// <summary>
    /// The caller name fills in memberName, so a call from OnDataChanged raises PropertyChanged
    /// with the name "OnDataChanged".
    /// </summary>
    void OnPropertyhanged([System.Runtime.CompilerServices.CallerMemberName] string memberName=null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Changes for other effect ids are ignored. The hook is dropped while listeners run. The glare
    /// dialog's DisplayData re-registers it through RegisterControlEvents, so the later
    /// RegisterControlEvents here is then a no-op.
    /// </summary>
    void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      if (args.DataType == EffectId())
      {
        UnRegisterControlEvents();
        OnPropertyhanged();
        RegisterControlEvents();
      }
    }

    public void RegisterControlEvents()
    {
      if (!m_hook)
      {
        DataChanged += OnDataChanged;
        m_hook = true;
      }
    }
    public void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }
  }

  /// <summary>Class to act as the DOF post effect's ViewModel</summary>
  internal class DofPostEffectViewModel : PostEffectViewModel
  {
    public DofPostEffectViewModel():base()
    {
    }

    public override Guid EffectId()
    {
      // Depth-of-field provider id, used by both Reader and Writer.
      return Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffectDOF;
    }

    /// <summary>
    /// Reader and Writer fetch the same id and differ only in GetData's second argument. The as
    /// cast yields null when the data is absent or of another type, and callers must check for
    /// that.
    /// </summary>
    public Rhino.Render.RenderingPostEffectDOF Reader
    {
      get { return GetData(EffectId(), false, false) as Rhino.Render.RenderingPostEffectDOF; }
    }
    public Rhino.Render.RenderingPostEffectDOF Writer
    {
      get { return GetData(EffectId(), true, false) as Rhino.Render.RenderingPostEffectDOF; }
    }
  }

  /// <summary>Class to act as the Fog post effect's ViewModel</summary>
  internal class FogPostEffectViewModel : PostEffectViewModel
  {
    public FogPostEffectViewModel() : base()
    {
    }

    public override Guid EffectId()
    {
      // Fog provider id; Reader and Writer below follow the same pattern as the DOF model.
      return Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffectFog;
    }

    public Rhino.Render.RenderingPostEffectFog Reader
    {
      get { return GetData(EffectId(), false, false) as Rhino.Render.RenderingPostEffectFog; }
    }
    public Rhino.Render.RenderingPostEffectFog Writer
    {
      get { return GetData(EffectId(), true, false) as Rhino.Render.RenderingPostEffectFog; }
    }
  }

  /// <summary>Class to act as the Glow post effect's ViewModel</summary>
  internal class GlowPostEffectViewModel : PostEffectViewModel
  {
    public GlowPostEffectViewModel() : base()
    {
    }

    public override Guid EffectId()
    {
      // Glow provider id; Reader and Writer below follow the same pattern as the DOF model.
      return Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffectGlow;
    }

    public Rhino.Render.RenderingPostEffectGlow Reader
    {
      get { return GetData(EffectId(), false, false) as Rhino.Render.RenderingPostEffectGlow; }
    }
    public Rhino.Render.RenderingPostEffectGlow Writer
    {
      get { return GetData(EffectId(), true, false) as Rhino.Render.RenderingPostEffectGlow; }
    }
  }

  /// <summary>Class to act as the Glare post effect's ViewModel</summary>
  internal class GlarePostEffectViewModel : PostEffectViewModel
  {
    public GlarePostEffectViewModel() : base()
    {
    }

    public override Guid EffectId()
    {
      // Glare provider id, used by PostEffectGlareDlg for reads, writes and DataChanged filtering.
      return Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffectGlare;
    }

    public Rhino.Render.RenderingPostEffectGlare Reader
    {
      get { return GetData(EffectId(), false, false) as Rhino.Render.RenderingPostEffectGlare; }
    }
    /// <summary>
    /// Every dialog edit goes through this Writer and is then committed with EffectId.
    /// </summary>
    public Rhino.Render.RenderingPostEffectGlare Writer
    {
      get { return GetData(EffectId(), true, false) as Rhino.Render.RenderingPostEffectGlare; }
    }
  }
}
