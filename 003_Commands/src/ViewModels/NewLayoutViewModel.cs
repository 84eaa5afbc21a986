/*
 * Holds the settings for a new layout page: name, number of details, page size choice,
 * orientation, width, height and units. Width and Height are kept in the selected units and are
 * linked both ways to the page size choice. Choosing a standard page sets them, and changing them
 * looks the size back up, falling to Custom when nothing matches. Changing units or orientation
 * rescales or swaps them, which runs that lookup again.
 */
using Rhino;
using Rhino.UI;
using System;
using System.Collections.Generic;

namespace Commands.ViewModels
{
  class NewLayoutViewModel : ViewModel
  {
    private string _name;
    private int _selectedUnitIndex;
    private int _selectedSizeIndex;
    /// <summary>
    /// Index into DetailCount, so the default of 4 means four details.
    /// </summary>
    private int _selectedDetailIndex = 4;
    private bool _portrait = true;
    private double _width = 800;
    private double _height = 600;
    /// <summary>
    /// Kept in the same order as GetSizeNames, which puts Custom first, so size index i means
    /// _allPages[i - 1].
    /// </summary>
    private StandardPage[] _allPages = StandardPage.GetAll().ToArray();
    public List<string> DetailCount { get; } = new List<string> { "0", "1", "2", "3", "4" };

    public string[] PageSizeNames { get; } = GetSizeNames();

    public List<string> UnitSelectionList { get; } = new List<string>
        {
            Localization.LocalizeString("inches", 1709),
            Localization.LocalizeString("centimeters", 1710),
            Localization.LocalizeString("millimeters", 1711),
        };

    public NewLayoutViewModel(int currentPageCount)
    {
      // A currentPageCount of 2 gives the localized "Page " prefix followed by 3.
      _name = $"{Localization.LocalizeString("Page ", 1612)}{currentPageCount + 1}";
      // Starts on the eighth standard page, which also sets Width and Height from that page.
      SelectedSizeIndex = 8;
    }

    public string Name
    {
      get { return _name; }
      set { SetProperty(value, ref _name); }
    }

    public int SelectedDetailIndex
    {
      get
      {
        return _selectedDetailIndex;
      }
      set
      {
        // Values outside 0 to DetailCount.Count - 1 are dropped, yet a change is still raised, so
        // a bound control reads back the stored value.
        if( value >= 0 && value < DetailCount.Count )
          SetProperty(value, ref _selectedDetailIndex);
        else
          RaisePropertyChanged("SelectedDetailIndex");
      }
    }
    static string[] GetSizeNames()
    {
      List<string> rc = new List<string>();
      // 'Custom' option at the top
      rc.Add(Localization.LocalizeString("Custom", 1613));
      var sizes = StandardPage.GetAll();
      foreach (var item in sizes)
        rc.Add(item.Name);
      return rc.ToArray();
    }

    private StandardPage GetActiveStandardPage()
    {
      if (SelectedSizeIndex == 0)
        return null;
      return _allPages[_selectedSizeIndex-1];
    }

    public int SelectedSizeIndex
    {
      get { return _selectedSizeIndex; }
      set
      {
        if (SetProperty(value, ref _selectedSizeIndex))
        {
          var current = GetActiveStandardPage();
          if (current != null)
          {
            double scale = RhinoMath.UnitScale(current.UnitSystem, UnitSystem);
            // Width and Height are set one at a time, and each one reruns
            // UpdatePageSizeFromWidthHeight. The index can therefore pass through 0 between them,
            // and it ends on the first page in the list whose size matches.
            Width = (_portrait ? current.Width : current.Height) * scale;
            Height = (_portrait ? current.Height : current.Width) * scale;
          }
        }
      }
    }

    public bool Portrait
    {
      get { return _portrait; }
      set
      {
        if (SetProperty(value, ref _portrait))
        {
          var current = GetActiveStandardPage();
          if (current == null)
          {
            // A custom size just swaps Width and Height.
            double temp = Width;
            Width = Height;
            Height = temp;
          }
          else
          {
            double scale = RhinoMath.UnitScale(current.UnitSystem, UnitSystem);
            if (_portrait)
            {
              Width = current.Width * scale;
              Height = current.Height * scale;
            }
            else
            {
              Width = current.Height * scale;
              Height = current.Width * scale;
            }
          }
        }
      }
    }

    public string SizeLabel
    {
      get { return UnitSelectionList[SelectedUnitIndex]; }
    }

    void UpdatePageSizeFromWidthHeight()
    {
      for (int i = 0; i < _allPages.Length; i++)
      {
        var page = _allPages[i];
        double unit_scale = RhinoMath.UnitScale(this.UnitSystem, page.UnitSystem);
        // In landscape, the stored height is compared with the page's width. For example, a
        // landscape entry of 297 by 210 mm matches a page listed as 210 by 297 mm.
        double wfp = _portrait ? _width : _height;
        double wps = _portrait ? _height : _width;
        // Sizes are converted into the page's own units and must match within 0.001 of those
        // units.
        bool widthMatch = Math.Abs(page.Width - wfp * unit_scale) < 0.001;
        if (!widthMatch)
          continue;
        bool heightmatch = Math.Abs(page.Height - wps * unit_scale) < 0.001;
        if (widthMatch && heightmatch)
        {
          SelectedSizeIndex = i + 1;
          return;
        }
      }
      SelectedSizeIndex = 0;    // Custom page size
    }

    public double Width
    {
      get { return _width; }
      set
      {
        if (SetProperty(value, ref _width))
        {
          UpdatePageSizeFromWidthHeight();
        }
      }
    }

    public double Height
    {
      get { return _height; }
      set
      {
        if (SetProperty(value, ref _height))
        {
          UpdatePageSizeFromWidthHeight();
        }
      }
    }

    public UnitSystem UnitSystem
    {
      get
      {
        switch (SelectedUnitIndex)
        {
          case 0: return UnitSystem.Inches;
          case 1: return UnitSystem.Centimeters;
          case 2: return UnitSystem.Millimeters;
          // Any index outside 0 to 2 is treated as millimeters.
          default: return UnitSystem.Millimeters;
        }
      }
    }

    public void SetUnitSystem(UnitSystem us)
    {
      // Unit systems other than these three leave the selection unchanged.
      if (us == UnitSystem.Inches)
        SelectedUnitIndex = 0;
      if (us == UnitSystem.Centimeters)
        SelectedUnitIndex = 1;
      if (us == UnitSystem.Millimeters)
        SelectedUnitIndex = 2;
    }
    
    public int SelectedUnitIndex
    {
      get { return _selectedUnitIndex; }
      set
      {
        // Read before the index changes, because UnitSystem is derived from the index.
        UnitSystem oldUnits = UnitSystem;
        if (SetProperty(value, ref _selectedUnitIndex))
        {
          RaisePropertyChanged("SizeLabel");
          double scale = RhinoMath.UnitScale(oldUnits, UnitSystem);
          // Example: moving from inches to millimeters scales a width of 8.5 by 25.4, giving
          // 215.9.
          Width = scale * _width;
          Height = scale * _height;
        }
      }
    }
  }
}
