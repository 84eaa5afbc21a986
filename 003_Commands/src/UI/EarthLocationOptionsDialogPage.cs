/*
 * Adds a Location page to the document properties dialog and also offers a command-line form of
 * it. The page keeps only the document's runtime serial number. It creates EarthLocationPanel the
 * first time PageControl is read and forwards activation and apply to that panel's view model.
 * Before the panel exists, OnActivate and OnApply do nothing and still return true. RunScript
 * edits a separate EarthLocationViewModel through prompt options and applies it when the user
 * accepts with nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.UI
{
  class EarthLocationOptionsDialogPage : OptionsDialogPage
  {
    /// <summary>
    /// The page holds the document's serial number rather than the document, and it hands that
    /// number to the panel and view models.
    /// </summary>
    private readonly uint m_doc_sn;
    private EarthLocationPanel m_earth_location_panel;

    /// <summary>
    /// Static, so all instances share one image, loaded on the first PageImage read.
    /// </summary>
    static Image g_page_image;

    internal static void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      pages.Add(new EarthLocationOptionsDialogPage(doc));
    }

    private EarthLocationOptionsDialogPage(RhinoDoc doc) : base(Rhino.UI.Localization.LocalizeString("Location", 1066))
    {
      m_doc_sn = doc.RuntimeSerialNumber;
    }

    public override string LocalPageTitle => Rhino.UI.Localization.LocalizeString("Location", this, 1110);

    public override object PageControl
    {
      get
      {
        if (m_earth_location_panel != null)
          return m_earth_location_panel;

        m_earth_location_panel = new EarthLocationPanel(m_doc_sn);
        return m_earth_location_panel;
      }
    }

    public override void OnHelp()
    {
      Rhino.UI.RhinoHelp.Show("documentproperties/location.htm");
    }

    public override Image PageImage
    {
      get
      {
        if (g_page_image == null)
          g_page_image = CommandsPlugIn.GetImage("doc_props_earth_location.png");
        return g_page_image;
      }
    }

    public override bool OnActivate(bool active)
    {
      // Null-conditional calls skip the view model until PageControl has built the panel.
      // DataBinding then rebinds the panel.
      m_earth_location_panel?.ElViewModel?.OnActivate(active);
      m_earth_location_panel?.DataBinding();
      return true;
    }

    public override bool OnApply()
    {
      m_earth_location_panel?.ElViewModel?.OnApply();
      return true;
    }

    /// <summary>
    /// Each pass through the loop rebuilds the prompt, seeding options from the view model's
    /// current values, so the prompt shows the latest edits. The option ranges are North 0–360,
    /// Latitude −90–90 and Longitude −180–180.
    /// </summary>
    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      var vm = new EarthLocationViewModel(doc.RuntimeSerialNumber);

      while (true)
      {
        var gs = new GetString();
        gs.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location", 660));
        gs.AcceptUndo(false);
        // Accepting nothing makes Enter return GetResult.Nothing, which applies the model and ends
        // the command.
        gs.AcceptNothing(true);

        var north = new OptionDouble(vm.NorthAngle, 0, 360);
        var north_option_index = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeString("North", 694), ref north);

        var latitude = new OptionDouble(vm.Latitude, -90, 90);
        var latitude_option_index = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeString("Latitude", 695), ref latitude);

        var longitude = new OptionDouble(vm.Longitude, -180, 180);
        var longitude_option_index = gs.AddOptionDouble(Rhino.UI.Localization.LocalizeString("Longitude", 698), ref longitude);

        var here_option_index = gs.AddOption(Rhino.UI.Localization.LocalizeString("Here", 723));

        var get_rc = gs.Get();
        if (get_rc == Rhino.Input.GetResult.Cancel)
          return Result.Cancel;

        if (get_rc == Rhino.Input.GetResult.Option)
        {
          var option = gs.Option();
          if (north_option_index == option.Index)
          {
            vm.NorthAngle = north.CurrentValue;
          }
          else if (latitude_option_index == option.Index)
          {
            vm.Latitude = latitude.CurrentValue;
          }
          else if (longitude_option_index == option.Index)
          {
            vm.Longitude = longitude.CurrentValue;
          }
          else if (here_option_index == option.Index)
          {
            double lat, lon;
            // Here fills both coordinates from Sun.Here, and both are written to the model before
            // the prompt repeats.
            Rhino.Render.Sun.Here(out lat, out lon);
            vm.Longitude = lon;
            vm.Latitude = lat;
          }
          // After any option is handled, the loop re-prompts with the updated values.
          continue;
        }

        // Any result other than Cancel, Option or Nothing falls through and the loop prompts
        // again.
        if (get_rc == Rhino.Input.GetResult.Nothing)
        {
          vm.OnApply();
          return Result.Success;
        }
      }
    }
  }
}
