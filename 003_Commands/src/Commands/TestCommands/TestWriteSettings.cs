/*
 * Hidden command that exercises reading and writing many value types in persistent settings under
 * keys prefixed "SetTest.". Archive points at either the command's own settings or the plugin's
 * settings, chosen by a flag kept in the command's settings. Each run prints every value, lets the
 * user pick one option (switch the store, reset to defaults, delete the keys, or modify them), and
 * prints the values again from whichever store is then selected.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Point = System.Drawing.Point;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestWriteSettings : Command
  {
    const double DefaultDouble = Double.NaN;
    const int DefaultInt = -1;
    const bool DefaultBool = false;
    public TestWriteSettings()
    {
      // The flag is read from the command's own settings; when it is off, the constructor touches
      // nothing.
      if (!UsePluginSettings)
        return;

      // explicitly use the settings presets so plugin settings file contains some entries
      Archive.GetColor(ColorKey, DefaultColor);
      Archive.GetInteger(IntKey, DefaultInt);
      Archive.GetDouble(DoubleKey, DefaultDouble);
      Archive.GetBool(BoolKey, DefaultBool);
      Archive.GetSize(SizeKey, DefaultSize);
      Archive.GetPoint(PointKey, DefaultPoint);
      Archive.GetRectangle(RectangleKey, DefaultRectangle);
      Archive.GetPoint3d(Point3dKey, DefaultPoint3d);
      Archive.GetGuid(GuidKey, DefaultGuid);
      Archive.GetStringList(StringListKey, DefaultStringList);
      Archive.GetStringDictionary(DictionaryKey, DefaultDictionary);
    }

    public override string EnglishName => "TestWriteSettings";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      DumpValues("Get initial values");

      var go = new GetOption();

      // The toggle starts at the stored flag, labelled No for false and Yes for true.
      var currentOption = new OptionToggle(UsePluginSettings, NewOptionName("No"), NewOptionName("Yes"));

      int index_toggle = go.AddOptionToggle(NewOptionName("UsePluginSettings"), ref currentOption);
      int index_reset = go.AddOption(NewOptionName("Reset"));
      int index_delete = go.AddOption(NewOptionName("Delete"));
      int index_modify = go.AddOption(NewOptionName("Modify"));

      var get_rc = go.Get();
      // Only an option pick goes on; a cancel or any other result prints the result and returns
      // the getter's command result.
      if (get_rc != GetResult.Option || go.CommandResult() != Result.Success)
      {
        RhinoApp.WriteLine($"GetOption returned {go.Result()}");
        return go.CommandResult();
      }

      // -100 matches no option index, so a null Option() falls through every branch below.
      var option_index = go.Option()?.Index ?? -100;
      // Switching the flag redirects Archive at once, so the second dump reads the newly selected
      // store.
      if (option_index == index_toggle)
        UsePluginSettings = currentOption.CurrentValue;

      if (option_index == index_reset)
        Reset();
      else if (option_index == index_delete)
        Delete();
      else if (option_index == index_modify)
        Modify();

      DumpValues("Get modified values");
      RhinoApp.WriteLine("------------------------------------------------------------------------------------------");

      return Result.Success;
    }

    /// <summary>
    /// Evaluated on every access, so each read follows the flag's current value.
    /// </summary>
    PersistentSettings Archive => UsePluginSettings ? CommandsPlugIn.Instance.Settings : Settings;

    bool UsePluginSettings
    {
      // The flag always lives in the command's own settings, so switching Archive never moves or
      // hides it.
      get => Settings.GetBool(nameof(UsePluginSettings), false);
      set => Settings.SetBool(nameof(UsePluginSettings), value);
    }

    static LocalizeStringPair NewOptionName(string name) => new LocalizeStringPair(name, name);

    static string ToStringListString(int value) => $"string-{value}";
    static KeyValuePair<string, string> ToKeyValuePair(int value) => new KeyValuePair<string, string>($"key-{value}", $"value-{value}");

    void Reset()
    {
      Archive.SetColor(ColorKey, DefaultColor);
      Archive.SetInteger(IntKey, DefaultInt);
      Archive.SetDouble(DoubleKey, DefaultDouble);
      Archive.SetBool(BoolKey, DefaultBool);
      Archive.SetSize(SizeKey, DefaultSize);
      Archive.SetPoint(PointKey, DefaultPoint);
      Archive.SetRectangle(RectangleKey, DefaultRectangle);
      Archive.SetPoint3d(Point3dKey, DefaultPoint3d);
      Archive.SetGuid(GuidKey, DefaultGuid);
      Archive.SetStringList(StringListKey, DefaultStringList);
      Archive.SetStringDictionary(DictionaryKey, DefaultDictionary);
    }

    void Delete()
    {
      Archive.DeleteItem(ColorKey);
      Archive.DeleteItem(IntKey);
      Archive.DeleteItem(DoubleKey);
      Archive.DeleteItem(BoolKey);
      Archive.DeleteItem(SizeKey);
      Archive.DeleteItem(PointKey);
      Archive.DeleteItem(RectangleKey);
      Archive.DeleteItem(Point3dKey);
      Archive.DeleteItem(GuidKey);
      Archive.DeleteItem(StringListKey);
      Archive.DeleteItem(DictionaryKey);
    }

    void Modify()
    {
      var color = Archive.GetColor(ColorKey, DefaultColor);
      var customColor = Color.FromArgb(255, 75, 150, 225);
      // The color cycles default Magenta → Red → Green → Blue → (75,150,225) → Red, and any
      // unmatched color also goes to Red.
      if (color == DefaultColor)
        color = Color.Red;
      else if (color == Color.Red)
        color = Color.Green;
      else if (color == Color.Green)
        color = Color.Blue;
      else if (color == Color.Blue)
        color = customColor;
      else
        color = Color.Red;
      Archive.SetColor(ColorKey, color);

      int value = Archive.GetInteger(IntKey, DefaultInt);
      // A negative value, including the default of -1, restarts at 0, so the first Modify stores
      // 1, the next 2, and so on.
      if(value < 0)
        value = 0;
      value += 1;
      Archive.SetInteger(IntKey, value == DefaultInt ? value + 1 : value);

      // Size, point and rectangle all derive from the new integer; for value 1 they are Size(1,2),
      // Point(1,2) and a rectangle with left 1, top 2, right 201 and bottom 102.
      var size = new Size(value, value+1);
      Archive.SetSize(SizeKey, size);

      var point = new Point(value, value + 1);
      Archive.SetPoint(PointKey, point);

      var rect = Rectangle.FromLTRB(value, value + 1, value + 200, value + 1 + 100);
      Archive.SetRectangle(RectangleKey, rect);

      double dvalue = Archive.GetDouble(DoubleKey, DefaultDouble);
      // A NaN default or a negative value restarts at 0, so the stored double goes 0.1, 0.2, and
      // so on, and the Point3d follows as (d, d+0.1, d+0.2).
      if(dvalue < 0 || Double.IsNaN(dvalue))
        dvalue = 0;
      dvalue += 0.1;
      Archive.SetDouble(DoubleKey, Math.Abs(dvalue - DefaultDouble) < RhinoMath.SqrtEpsilon ? dvalue + 0.1 : dvalue);

      var pt3d = new Point3d(dvalue, dvalue + 0.1, dvalue + 0.2);
      Archive.SetPoint3d(Point3dKey, pt3d);

      Archive.SetBool(BoolKey, true);

      // A fresh GUID each run, so this value never repeats.
      var guid = Guid.NewGuid();
      Archive.SetGuid(GuidKey, guid);

      // For value 1 the list holds "string-1" to "string-5", and the dictionary holds
      // "key-1"/"value-1" through "key-5"/"value-5".
      var stringList = new string[] { ToStringListString(value), ToStringListString(value + 1), ToStringListString(value + 2), ToStringListString(value + 3), ToStringListString(value + 4) };
      Archive.SetStringList(StringListKey, stringList);

      var dictionary = new KeyValuePair<string, string>[] { ToKeyValuePair(value), ToKeyValuePair(value + 1), ToKeyValuePair(value + 2), ToKeyValuePair(value + 3), ToKeyValuePair(value + 4) };
      Archive.SetStringDictionary(DictionaryKey, dictionary);
    }

    /// <summary>
    /// The default arrays are built anew on each access, so a caller cannot change the defaults by
    /// changing a returned array.
    /// </summary>
    KeyValuePair<string, string>[] DefaultDictionary => new[] { new KeyValuePair<string, string>("A", "a"), new KeyValuePair<string, string>("B", "b"), new KeyValuePair<string, string>("C", "c") };
    string[] DefaultStringList => new string[] { "A", "B", "C" };

    Color DefaultColor => Color.Magenta;
    Size DefaultSize => new Size(DefaultInt, DefaultInt);
    Point DefaultPoint => new Point(DefaultInt, DefaultInt);
    /// <summary>
    /// The default rectangle has every edge at -1.
    /// </summary>
    Rectangle DefaultRectangle => Rectangle.FromLTRB(DefaultInt, DefaultInt, DefaultInt, DefaultInt);
    Point3d DefaultPoint3d => new Point3d(DefaultInt, DefaultInt, DefaultInt);

    Guid DefaultGuid => Guid.Empty;
    string BaseKey => "SetTest.";
    string ColorKey => BaseKey + "Color";
    string DoubleKey => BaseKey + "Double";
    string IntKey => BaseKey + "Int";
    string BoolKey => BaseKey + "Bool";
    string SizeKey => BaseKey + "Size";
    string PointKey => BaseKey + "Point";
    string RectangleKey => BaseKey + "Rectangle";
    string Point3dKey => BaseKey + "Point3d";
    string GuidKey => BaseKey + "Guid";
    string StringListKey => BaseKey + "StringList";
    string DictionaryKey => BaseKey + "Dictionary";

    /// <summary>
    /// Every read passes its default, so keys that are missing, for example after Delete, print as
    /// their default values.
    /// </summary>
    void DumpValues(string caption)
    {
      RhinoApp.WriteLine("------------------------------------------------------------------------------------------");
      RhinoApp.WriteLine(caption);
      RhinoApp.WriteLine($"Color({Archive.GetColor(ColorKey, DefaultColor)})");
      RhinoApp.WriteLine($"Int({Archive.GetInteger(IntKey, DefaultInt)})");
      RhinoApp.WriteLine($"Double({Archive.GetDouble(DoubleKey, DefaultDouble)})");
      RhinoApp.WriteLine($"Bool({Archive.GetBool(BoolKey, DefaultBool)})");
      RhinoApp.WriteLine($"Size({Archive.GetSize(SizeKey, DefaultSize)})");
      RhinoApp.WriteLine($"Point({Archive.GetPoint(PointKey, DefaultPoint)})");
      RhinoApp.WriteLine($"Rectangle({Archive.GetRectangle(RectangleKey, DefaultRectangle)})");
      RhinoApp.WriteLine($"Point3d({Archive.GetPoint3d(Point3dKey, DefaultPoint3d)})");
      RhinoApp.WriteLine($"Guid({Archive.GetGuid(GuidKey, DefaultGuid)})");
      this.DumpStringList(Archive.GetStringList(StringListKey, DefaultStringList));
      this.DumpDictionary(Archive.GetStringDictionary(DictionaryKey, DefaultDictionary));
    }

    void DumpStringList(string[] stringList)
    {
      // A null list prints a count of -1 and nothing else; DumpDictionary does the same for a null
      // dictionary.
      RhinoApp.WriteLine($"StringList count({stringList?.Length ?? -1})");
      if (null != stringList)
        foreach (var item in stringList)
          RhinoApp.WriteLine("\t" + item);
    }

    void DumpDictionary(KeyValuePair<string, string>[] dictionary)
    {
      RhinoApp.WriteLine($"Dictionary count({dictionary?.Length ?? -1})");
      if (null != dictionary)
        foreach (var pair in dictionary)
          RhinoApp.WriteLine($"\tkey({pair.Key}) value({pair.Value})");
    }
  }
}
