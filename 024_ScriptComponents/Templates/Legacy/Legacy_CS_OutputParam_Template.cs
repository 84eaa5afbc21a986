    if ({7F0A2DDA-D43D} is IEnumerable && !({7F0A2DDA-D43D} is string))
      DA.SetDataList({C9474A41-931A}, (IEnumerable){7F0A2DDA-D43D});
    else
      DA.SetData({C9474A41-931A}, {7F0A2DDA-D43D});
