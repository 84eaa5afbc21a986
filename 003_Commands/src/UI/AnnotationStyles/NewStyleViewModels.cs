/*
 * View models for the new style dialog. Each NewStyleViewModel wraps either a document style
 * through a StyleViewModel or a built-in DimensionStyle that it owns and disposes.
 * NewStylesViewModel lists the document styles not being matched, then the built-ins. It keeps a
 * CurrentStyle, and each change to it regenerates a unique proposed Name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class NewStyleViewModel : ViewModel, IDisposable
  {
    DimensionStyle m_dimension_style; // Built in to Rhino - otherwise, will reference a StyleViewModel

    public NewStyleViewModel(StyleViewModel styleViewModel)
    {
      ViewModel = styleViewModel;
    }

    public NewStyleViewModel(DimensionStyle dimensionStyle)
    {
      m_dimension_style = dimensionStyle;
    }

    public bool IsBuiltInStyle => m_dimension_style != null;

    public string UndecoratedName => Style?.Name ?? Rhino.UI.Localization.LocalizeString("Annotation Style", 1096);

    /// <summary>
    /// Built-in entries get a localized prefix for display, while UndecoratedName is used for
    /// naming.
    /// </summary>
    public string Name => (IsBuiltInStyle ? Rhino.UI.Localization.LocalizeString("(built in) ", 1097) : "") + UndecoratedName;

    public StyleViewModel ViewModel { get; }

    public DimensionStyle Style => m_dimension_style ?? ViewModel?.DimensionStyleGet;

    public void Dispose()
    {
      m_dimension_style?.Dispose();
      m_dimension_style = null;
    }
  }

  /// <summary> A view model for naming a new style (including the base style, naming of the style, and a list of styles to copy attributes from) </summary>
  class NewStylesViewModel : ViewModel
  {
    public NewStylesViewModel(StylesViewModel styles, IEnumerable<StyleViewModel> matchStyles)
    {
      this.StylesViewModel = styles;
      // Excludes styles by reference identity, so a style being matched cannot be picked as its
      // own source.
      foreach (var style in styles.AnnotationStyles.Where(style => !InMatchList(style, matchStyles)))
        Styles.Add(new NewStyleViewModel(style));

      foreach (var style in styles.Document.DimStyles.BuiltInStyles)
        Styles.Add(new NewStyleViewModel(style));

      // Needs at least one entry; setting CurrentStyle here also fills Name through NewName.
      CurrentStyle = Styles[0];
    }

    static bool InMatchList(StyleViewModel style, IEnumerable<StyleViewModel> matchStyles) => 
      matchStyles?.Any(item => object.ReferenceEquals(item, style)) ?? false;

    string NewName(string name)
    {
      if (string.IsNullOrWhiteSpace(name))
        name = Rhino.UI.Localization.LocalizeString("Annotation Style", 1098);

      name = name.Replace(" : ", ":");
      string new_name = name;
      int i = 1;
      while (StylesViewModel.ContainsStyleNamed(new_name))
      {
        // The suffix is appended to the base name each time: if "Default" and "Default 01" exist,
        // the result is "Default 02".
        new_name = name + " " + i.ToString("D2");
        i++;
      }

      return new_name;
    }

    public ObservableCollection<NewStyleViewModel> Styles { get; } = new ObservableCollection<NewStyleViewModel>();

    public NewStyleViewModel CurrentStyle
    {
      get => m_current_style_view_model;
      set
      {
        // Skipping an unchanged selection keeps a name the user typed from being overwritten.
        if (value == m_current_style_view_model)
          return;

        m_current_style_view_model = value;
        RaisePropertyChanged(nameof(CurrentStyle));
        Name = NewName(m_current_style_view_model?.UndecoratedName ?? Rhino.UI.Localization.LocalizeString("Annotation Style", 1099));
      }
    }
    NewStyleViewModel m_current_style_view_model;

    public string Name
    {
      get => m_name ?? string.Empty;
      set
      {
        // Uses the same " : " to ":" replacement as NewName, so names set directly are normalized
        // the same way.
        value = value?.Replace(" : ", ":");
        SetProperty(value, ref m_name);
      }
    }
    string m_name;

    public StylesViewModel StylesViewModel { get; }
  }
}
