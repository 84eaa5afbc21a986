/*
 * Three selection commands prompt for a text key, a text value, or both, and keep the answers in
 * properties that their SelFilter overrides read, so every prompt must finish before
 * base.RunCommand is reached. SelKey matches objects that have a non-empty user string under the
 * key. SelKeyValue matches when the string under the key equals the value, either as stored or
 * after a %<...>% text field is evaluated for that object. SelValue does the same test against
 * every user string on the object, whatever its key.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  public class SelKey : SelCommand
  {
    private static SelKey g_instance;
    /// <summary>
    /// Filled by RunCommand and read by SelFilter, so it only holds a meaningful key during a run
    /// that got past the prompt.
    /// </summary>
    string Key { get; set; }

    public SelKey() { g_instance = this; }

    public static SelKey Instance
    {
      get { return g_instance; }
    }

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("SelKey"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Cleared at the start so a canceled prompt leaves no key from an earlier run.
      Key = null;
      GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter text key", 1313));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      Key = gs.StringResult();
      // An empty key ends the command with Nothing and no selection pass.
      if (string.IsNullOrEmpty(Key))
        return Rhino.Commands.Result.Nothing;

      return base.RunCommand(doc, mode);
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      bool rc = false;
      if (rhObj != null)
      {
        var val = rhObj.Attributes.GetUserString(Key);
        // A key present with an empty string counts as absent, so an object whose value under key
        // A is "" is not selected.
        rc = (!string.IsNullOrEmpty(val));
      }
      return rc;
    }
  }
  public class SelKeyValue : SelCommand
  {
    static SelKeyValue _instance;
    string Key { get; set; }
    string Value { get; set; }

    public SelKeyValue() { _instance = this; }

    public static SelKeyValue Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("SelKeyValue"); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Key = null;
      GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter text key", 1324));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      Key = gs.StringResult();
      if (string.IsNullOrEmpty(Key))
        return Rhino.Commands.Result.Nothing;

      Value = null;
      gs.SetCommandPrompt(Localization.LocalizeString("Enter text value", 1343));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      Value = gs.StringResult();
      // A blank value becomes "", so objects whose string under the key is stored as "" match at
      // the equality test below.
      if (string.IsNullOrEmpty(Value))
        Value = string.Empty;
      return base.RunCommand(doc, mode);
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      if (rhObj == null)
        return false;

      var val = rhObj.Attributes.GetUserString(Key);
      if (val == Value)
        return true;

      // Objects without the key return null here and never match, even when the value is "".
      if (val == null)
        return false;

      // Only strings that both start with %< and end with >% are evaluated, with rhObj passed as
      // the context for the text field.
      if (!val.StartsWith("%<") || !val.EndsWith(">%"))
        return false;

      string processedvalue = RhinoApp.ParseTextField(val, rhObj, null);
      return Value == processedvalue;
    }
  }

  public class SelValue : SelCommand
  {
    private static SelValue g_instance;
    string Value { get; set; }

    public SelValue() { g_instance = this; }

    public static SelValue Instance
    {
      get { return g_instance; }
    }

    public override string EnglishName
    {
      get { return "SelValue"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Value = null;
      GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Enter text value", 1356));
      gs.Get();
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      Value = gs.StringResult();
      if (string.IsNullOrEmpty(Value))
        Value = string.Empty;
      return base.RunCommand(doc, mode);
    }

    private bool IsFormula(string str)
    {
      if (str == null)
        return false;
      return str.StartsWith("%<") && str.EndsWith(">%");
    }

    protected override bool SelFilter(RhinoObject rhObj)
    {
      if (rhObj == null)
        return false;

      var namevaluecollection = rhObj.Attributes.GetUserStrings();
      Dictionary<string, string> dictionary = namevaluecollection.ToDictionary();

      // The stored values are checked before any text field is evaluated, which keeps field
      // parsing off the common path.
      bool found = dictionary.ContainsValue(Value);
      if (found)
        return true;

      // The StartsWith check is a cheap prefilter, IsFormula confirms the closing >%, and Any
      // stops parsing at the first field whose result equals Value.
      var keyvaluePairs = dictionary.Where(x => x.Value.StartsWith("%<"));
      return keyvaluePairs
        .Where(kv => { var k = kv; return IsFormula(k.Value); })
        .Select(kv => { var k = kv; return RhinoApp.ParseTextField(k.Value, rhObj, null); })
        .Any(processedvalue => processedvalue == Value);
    }
  }

  public static class NameValueCollectionHelper
  {
    public static Dictionary<string, string> ToDictionary(this NameValueCollection nvc)
    {
      // NameValueCollection's indexer joins multiple values for one key with commas, so each key
      // maps to a single string.
      return nvc.AllKeys.ToDictionary(k => k, k => nvc[k]);
    }
  }
}
