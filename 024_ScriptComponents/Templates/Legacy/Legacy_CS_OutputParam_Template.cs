    // Sends non-string sequences as lists and other values as one item, passing each through
    // Promote.Generic and keeping the original wherever that returns null.
    if ({7F0A2DDA-D43D} is IEnumerable && !({7F0A2DDA-D43D} is string))
    {
      var __list = new List<object>();
      foreach (object __item in (IEnumerable){7F0A2DDA-D43D})
        __list.Add(ScriptComponents.Legacy.Promote.Generic(__item) ?? __item);
      DA.SetDataList({C9474A41-931A}, __list);
    }
    else
      DA.SetData({C9474A41-931A}, ScriptComponents.Legacy.Promote.Generic({7F0A2DDA-D43D}) ?? {7F0A2DDA-D43D});
