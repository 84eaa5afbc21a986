/*
 * Shows three parameters of the selected metal-material contents (polish amount, bump type and
 * bump scale) as nullable properties for a UI section. DisplayData reads the parameters into the
 * properties while control events are unhooked, multiplying polish by 100. UpdateDataSource takes
 * the name of one changed property and writes that value back to each selected content of the
 * metal-material type, dividing polish by 100, then commits the selection. The setters raise a
 * change notification only when the stored value really changes.
 */
using RDK.Utilities;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  [Guid("4B9C470B-559F-43D9-84BA-6397B29C930B")]
  class RdkMetalMaterialViewModel : RdkSectionViewModel
  {
    #region members

    /// <summary>
    /// Polish in display units, which is 100 times the content's polish-amount parameter.
    /// </summary>
    private double? m_polish;
    /// <summary>
    /// Bump scale as a whole number; it is read with GetValue&lt;int&gt; and written back
    /// unchanged.
    /// </summary>
    private int? m_bump_scale;
    private string m_bump_type;
    #endregion

    #region properties

    public int? BumpScale
    {
      get { return m_bump_scale; }
      set
      {
        if (m_bump_scale != value) {
          m_bump_scale = value;
          OnPropertyChanged("BumpScale");
        }
      }
    }

    public string BumpType
    {
      get { return m_bump_type; }
      set
      {
        if (m_bump_type != value) {
          m_bump_type = value;
          OnPropertyChanged("BumpType");
        }
      }
    }

    public double? Polish
    {
      get { return m_polish; }
      set
      {
        // When both the old and the new value exist, Equals4DigitPrecision decides whether they
        // differ, and no notification is raised if it reports them equal. Otherwise a plain
        // nullable comparison applies, so a switch between null and a value notifies, and null to
        // null does not.
        if (value.HasValue && m_polish.HasValue) {
          if (!value.Value.Equals4DigitPrecision(m_polish.Value)) {
            m_polish = value;
            OnPropertyChanged("Polish");
          }
        }
        else if (m_polish != value) {
          m_polish = value;
          OnPropertyChanged("Polish");
        }
      }
    }

    #endregion

    #region constructors

    public RdkMetalMaterialViewModel() 
    {
      // m_type_id is the filter that UpdateDataSource uses to choose which selected contents to
      // write.
      m_type_id = ContentUuids.MetalMaterialType;
    }
    #endregion

    #region methods

    public override void DisplayData()
    {
      // Control events are unhooked while the properties are reloaded, and the finally block
      // restores them even when a read throws.
      UnRegisterControlEvents();
      try {
        double m_fRenderValueToEtoValue = 100.0;
        // Stored polish is scaled for display. For example, 0.35 becomes 35. If the read yields
        // null, the lifted multiplication keeps it null.
        Polish = (double?)GetValue<double>("polish-amount", false, "", true) * m_fRenderValueToEtoValue;
        BumpType = (string)GetValue<string>("bump-type", false, "", true);
        BumpScale = (int?)GetValue<int>("bump-scale", false, "", true);
      }
      catch {}
      finally {
        RegisterControlEvents();
      }
    }

    protected override void UpdateDataSource(string memberName)
    {
      // One iterator serves all branches. Each branch restarts it with First(), and only the
      // branch whose name matches memberName runs.
      RenderContentCollection render_content = ContentSelectionForSetParamsWriter;
      using (var iterator = render_content.Iterator()) {
        if (memberName.ToString().Equals("Polish")) {
          double m_fEtoValueToRenderValue = 100.0;
          var rc = iterator.First();
          // A null Polish writes nothing and skips the commit.
          if (Polish.HasValue) {
            while (null != rc) {
              // Other content types in a mixed selection are left untouched. The display value is
              // divided back, so 35 is stored as 0.35.
              if (rc.TypeId.Equals(m_type_id)) 
                rc.SetParameter("polish-amount", Polish.Value / m_fEtoValueToRenderValue);
              rc = iterator.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        if (memberName.ToString().Equals("BumpType")) {
          var rc = iterator.First();
          // Bump type and bump scale writes are grouped under a localized undo label. A null value
          // writes nothing and does not commit.
          using (NewUndoHelper(Localization.LocalizeString("Metal Material bump type", 2099))) {
            if (null != this.BumpType) {
              while (null != rc) {
                if (rc.TypeId.Equals(m_type_id))
                  rc.SetParameter("bump-type", this.BumpType);
                rc = iterator.Next();
              }
              Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
            }
          }
        }
        if (memberName.ToString().Equals("BumpScale")) {
          var rc = iterator.First();
          using (NewUndoHelper(Localization.LocalizeString("Metal Material bump scale", 2100))) {
            if (null != this.BumpScale) {
              while (null != rc) {
                if (rc.TypeId.Equals(m_type_id))
                  rc.SetParameter("bump-scale", this.BumpScale);
                rc = iterator.Next();
              }
              Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
            }
          }
        }
      }
    }

    #endregion

  }
}
