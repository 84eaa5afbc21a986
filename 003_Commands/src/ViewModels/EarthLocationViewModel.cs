/*
 * Mirrors a Rhino document's earth anchor point as latitude, longitude and a north angle in
 * degrees for a settings panel, and writes edits back. The constructor keeps only the document's
 * runtime serial number, and Initialize copies the anchor point into the fields. OnApply pushes
 * the fields into that same anchor point inside one undo record, and OnActivate reloads the values
 * when the panel becomes active while the model is dirty.
 */
using System;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using System.ComponentModel;
using Rhino.Commands;
using Rhino.Input;
using Rhino.PlugIns;
using Rhino.DocObjects;

namespace Commands.ViewModels
{
  internal class EarthLocationViewModel : ViewModel
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public double Longitude
    {
      get { return m_longitude; }
      set
      {
        // A difference below 1e-64 counts as no change, so setting the same value raises no
        // PropertyChanged.
        if (!(Math.Abs(value - m_longitude) < 1e-64)) // Did it change?
        {
          m_longitude = value;
          OnPropertyChanged();
        }
      }
    }
    public double Latitude
    {
      get { return m_latitude; }
      set
      {
        if (!(Math.Abs(value - m_latitude) < 1e-64)) // Did it change?
        {
          m_latitude = value;
          OnPropertyChanged();
        }
      }

    }
    public double NorthAngle
    {
      get { return m_north_angle; }
      set
      {
        if (!(Math.Abs(value - m_north_angle) < 1e-64)) // Did it change?
        {
          m_north_angle = value;
          OnPropertyChanged();
        }
      }
    }

    private double m_latitude;
    private double m_longitude;
    private double m_north_angle;
    private bool m_active;
    private object m_panel;

    private readonly uint m_doc_sn;
    private EarthAnchorPoint m_eap;

    public EarthLocationViewModel(uint docSerialNumber)
    {
      m_doc_sn = docSerialNumber;
      Initialize();
    }

    private bool m_dirty = true;

    private void Initialize()
    {
      // The flag is cleared before the document check, so a missing document still leaves the
      // model not dirty.
      m_dirty = false;

      var doc = Document;
      if (doc == null)
        return;

      m_eap = Document.EarthAnchorPoint;

      // An unset earth location shows as 0, 0 rather than whatever the anchor point holds.
      if ( !m_eap.EarthLocationIsSet())
        m_latitude = 0.0;
      else 
        m_latitude = m_eap.EarthBasepointLatitude;

      if (!m_eap.EarthLocationIsSet())
        m_longitude = 0.0;
      else
        m_longitude = m_eap.EarthBasepointLongitude;
      
      var p = m_eap.GetEarthAnchorPlane(out var north);
      // This is the angle from the plane's X axis to north, measured about its Z axis. It goes
      // through the setter, so unlike latitude and longitude it raises PropertyChanged.
      NorthAngle = RhinoMath.ToDegrees(Vector3d.VectorAngle(p.XAxis, north, p.ZAxis));
    }

    internal void OnActivate(bool active)
    {
      m_active = active;
      if (!active || !m_dirty)
        return;

      Initialize();
    }

    internal void OnApply()
    {
      // Relies on Initialize having loaded m_eap, and all edits below fall into this single undo
      // step.
      var undo_record_sn = Document.BeginUndoRecord(Rhino.UI.Localization.LocalizeString("Earth Location", 960));

      m_eap.EarthBasepointLatitude = m_latitude;
      m_eap.EarthBasepointLongitude = m_longitude;
      var p = m_eap.GetEarthAnchorPlane(out var _);
      // A north angle of 90 gives a zero rotation, which leaves the plane's X axis as model east.
      var angle_radians = RhinoMath.ToRadians(m_north_angle - 90);
      p.Rotate(angle_radians, p.ZAxis, p.Origin);
      if ((m_eap.ModelNorth != p.YAxis) || (m_eap.ModelEast != p.XAxis))
      {
        m_eap.ModelEast = p.XAxis;
        m_eap.ModelNorth = p.YAxis;
      }
      m_eap.EarthBasepointElevation = 0.0;
      Document.EarthAnchorPoint = m_eap;

      Document.EndUndoRecord(undo_record_sn);
    }

    public object Panel
    {
      get { return m_panel; }
      set
      {
        if (m_panel == value)
          return;
        m_panel = value;
      }
    }

    public RhinoDoc Document
    {
      // Looks the document up by serial number on every access instead of keeping a reference.
      get { return RhinoDoc.FromRuntimeSerialNumber(m_doc_sn); }
    }

    /// <summary>
    ///  Fires PropertyChangedEventHandler events.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

  }
}
