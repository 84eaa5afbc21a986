/*
 * Connects a plastic material's parameters to a UI section. DisplayData reads reflectivity, polish
 * amount and transparency from the content selection as percentages, plus bump type and bump
 * scale, into nullable properties. UpdateDataSource takes the name of one changed property, writes
 * that value back to every selected content whose type id matches, dividing percentages by 100,
 * then commits. Each setter raises OnPropertyChanged only when the stored value actually changes,
 * and DisplayData suspends control events while it loads.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI.Controls;
using static Rhino.UI.Localization;
using Eto.Forms;
using Eto.Drawing;
using RDK.Utilities;

namespace RDK.RenderContent
{
	/// <summary>
	/// This class is the view model for the plastic material viewmodel
	/// </summary>

	[Guid("C9F4D591-1024-4D76-A31A-9706CFF56BA6")]
  class RdkPlasticMaterialViewModel : RdkSectionViewModel
  {
		#region Variable
    /// <summary>
    /// Reflectivity, clarity and transparency are held as percentages, so a stored 0.35 shows as
    /// 35; all fields start as null until DisplayData fills them.
    /// </summary>
    private double? m_reflectivity;
    private double? m_clarity;
    private double? m_transparency;
    private int? m_bump_scale;
    private string m_bump_type;
		#endregion

		#region Properties
    public int? BumpScale
    {
      get { return m_bump_scale; }
      set
      {
        // The lifted comparison on int? counts null to 5 as a change, but null to null as no
        // change.
        if (m_bump_scale != value)
        {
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
        // String Equals is used only when both sides are non-null; the lifted != below handles any
        // transition to or from null.
        if (m_bump_type != null && value != null)
        {
          if (!m_bump_type.Equals(value))
          {
            m_bump_type = value;
            OnPropertyChanged("BumpType");
          }
        }
        else if (m_bump_type != value)
        {
          m_bump_type = value;
          OnPropertyChanged("BumpType");
        }
      }
    }
    public double? Reflectivity
    {
      get { return m_reflectivity; }
      set
      {
        if (value != null && m_reflectivity != null)
        {
          // When both values are set, Equals4DigitPrecision decides whether they are equal; if it
          // reports equal, the field and the notification are left untouched.
          if (!value.Value.Equals4DigitPrecision( (double)m_reflectivity.Value))
          {
            m_reflectivity = value;
            OnPropertyChanged("Reflectivity");
          }
        }
        else
        {
          // A null on either side falls through to plain !=, so null to 12 and 12 to null both
          // notify.
          if( m_reflectivity != value)
          {
            m_reflectivity = value;
            OnPropertyChanged("Reflectivity");
          }
        }
      }
    }
    public double? Clarity
    {
      get { return m_clarity; }
      set
      {        
        if (value != null && m_clarity != null)
        {
          if (!value.Value.Equals4DigitPrecision((double)m_clarity.Value))
          {
            m_clarity = value;
            OnPropertyChanged("Clarity");
          }
        }
        else
        {
          if (m_clarity != value)
          {
            m_clarity = value;
            OnPropertyChanged("Clarity");
          }
        }
      }
    }
    public double? Transparency
    {
      get { return m_transparency; }
      set
      {
        if (value != null && m_transparency != null)
        {
          if (!value.Value.Equals4DigitPrecision((double)m_transparency.Value))
          {
            m_transparency = value;
            OnPropertyChanged("Transparency");
          }
        }
        else
        {
          if (m_transparency != value)
          {
            m_transparency = value;
            OnPropertyChanged("Transparency");
          }
        }
      }
    }
    #endregion

		#region Life Cycle
    public RdkPlasticMaterialViewModel()
    {
      // UpdateDataSource writes only to contents in the selection whose TypeId matches this id.
      m_type_id = ContentUuids.PlasticMaterialType;
    }
		#endregion

		#region Override Functions
    /// <summary>
    /// Uses the active content selection to retrieve the values for the UI display
    /// </summary>
    public override void DisplayData()
    {
      // Control events stay off while the properties are assigned and are turned back on in
      // finally, even after a failed read.
      UnRegisterControlEvents();
      // The catch is empty, so a read that throws leaves the properties after it at their earlier
      // values.
      try
      {
        // A content value of 0.35 becomes 0.35 * 100 = 35 for display.
        int mult = 100;
        Reflectivity = this.GetValue<double>("reflectivity", false) * mult;
        Clarity = this.GetValue<double>("polish-amount", false) * mult;
        Transparency = this.GetValue<double>("transparency", false) * mult;
        BumpType = this.GetValue<string>("bump-type", false);
        BumpScale = this.GetValue<int>("bump-scale", false);        
      }
      catch { }
      finally
      {
        RegisterControlEvents();
      }
    }
    /// <summary>
    /// Gets the active content selection and update the selection to reflect the UI values
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      // One iterator is shared by all branches; each branch restarts it with First and disposes it
      // once done.
      RenderContentCollection sel = ContentSelectionForSetParamsWriter;
      ContentCollectionIterator it = sel.Iterator();

      if (memberName.ToString().CompareTo("Reflectivity") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();
        while (rc != null)
        {
          // In a mixed selection, contents of other types are skipped.
          if (rc.TypeId.CompareTo(m_type_id) == 0)
          {
            // This reverses the display scaling, so a UI value of 35 is stored as 35 / 100.0 =
            // 0.35.
            rc.SetParameter("reflectivity", Reflectivity.Value / 100.0);
          }
          rc = it.Next();
        }
        // Commit is called once, after every matching content has been updated.
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it.Dispose();
      }
      if (memberName.ToString().CompareTo("Clarity") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();
        while (rc != null)
        {
          if (rc.TypeId.CompareTo(m_type_id) == 0)
          {
            rc.SetParameter("polish-amount", Clarity.Value / 100.0);
          }
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it.Dispose();
      }
      if (memberName.ToString().CompareTo("Transparency") == 0)
      {
        Rhino.Render.RenderContent rc = it.First();
        while (rc != null)
        {
          if (rc.TypeId.CompareTo(m_type_id) == 0)
          {
            rc.SetParameter("transparency", Transparency.Value / 100.0);
          }
          rc = it.Next();
        }
        Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
        it.Dispose();
      }
      if (memberName.ToString().Equals("BumpType"))
      {
        Rhino.Render.RenderContent rc = it.First();
        // The bump-type writes are grouped under one undo record with a localized name.
        using (NewUndoHelper(LocalizeString("Plastic Material bump type", 2112)))
        {
          // When BumpType is null, no content is written and nothing is committed, but the undo
          // scope is still opened.
          if (BumpType != null)
          {
            while(rc != null)
            {
              if(rc.TypeId.Equals(m_type_id))
              {
                rc.SetParameter("bump-type", BumpType);
              }
              rc = it.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        // The iterator is disposed after the undo scope has closed.
        it.Dispose();
      }
      if (memberName.ToString().Equals("BumpScale"))
      {
        Rhino.Render.RenderContent rc = it.First();
        using (NewUndoHelper(LocalizeString("Plastic Material bump scale", 2113)))
        {
          if (BumpScale != null)
          {
            while (rc != null)
            {
              if (rc.TypeId.Equals(m_type_id))
              {
                // Bump scale is passed unscaled, as an int? value.
                rc.SetParameter("bump-scale", BumpScale);
              }
              rc = it.Next();
            }
            Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
          }
        }
        it.Dispose();
      }
    }
		#endregion
  }
}
