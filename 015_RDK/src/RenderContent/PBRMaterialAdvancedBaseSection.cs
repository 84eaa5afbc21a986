using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class PBRMaterialAdvancedBaseSection
  {
    public List<string> GetParamsForGroup(string group_param) => default;
    /// <summary>The title labels of the PBR sections built so far (their widths are lined up).</summary>
    public static List<Eto.Forms.Label> TitleLabels { get; } = new List<Eto.Forms.Label>();
    public static int ColorNumericSpaceWidth { get; set; }
    public string GetParamGroupFromPBRParam(string param) => default;
    public void EnableUIGroup(string param, bool arg1) { }
    public virtual void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) { }
    public virtual void OnViewModelActivated(object sender, EventArgs e) { }
    public bool m_control_hook { get; set; }
    public virtual void UnHookViewModel() { }
    public virtual void HookViewModel() { }
    public int Width { get; set; }
    public int m_table_padding { get; set; }
    protected virtual void OnSizeChanged(EventArgs e) { }
    public virtual void HolderVisible(bool visible) { }
    protected virtual void Dispose(bool disposing) { }
    public event EventHandler UnLoad;
    public event EventHandler LoadComplete;
    public virtual bool Hidden { get; set; }
    public object ParentWindow { get; set; }
    public string GetLocalizedGroupParamName(object group_param) => default;
    public void SetLabelWidths() { }
    public void ControlsHook() { }
    public Eto.Forms.TableLayout Content { get; set; }
    public Eto.Drawing.Padding m_padding { get; set; }
    public Eto.Drawing.Size m_spacing { get; set; }
    public Eto.Forms.TableLayout m_table { get; set; }
    public RDK.RenderContent.CustomTableRow AddParamControl(object ambientOcclusion, Eto.Forms.TableRow r_ambient_occlusion) => default;

    public RDK.RenderContent.CustomTableRow AddParamControl(string emissionMultiplierParamName, Eto.Forms.TableRow r_emission_multiplier) => default;
    public string m_group_param { get; set; }
    public virtual void DisplayData() { }
    public virtual void CanVaries(bool can) { }
    public virtual void UnRegisterControlEvents() { }
    public virtual void RegisterControlEvents() { }
    public virtual Guid ViewModelId { get; set; }
    public virtual int SectionHeight { get; set; }
    protected virtual void InitializeLayout() { }
    public virtual Rhino.UI.LocalizeStringPair Caption { get; set; }
  }
}
