    If TypeOf {7F0A2DDA-D43D} Is IEnumerable AndAlso Not TypeOf {7F0A2DDA-D43D} Is String Then
      DA.SetDataList({C9474A41-931A}, CType({7F0A2DDA-D43D}, IEnumerable))
    Else
      DA.SetData({C9474A41-931A}, {7F0A2DDA-D43D})
    End If
