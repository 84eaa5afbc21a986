    If TypeOf {7F0A2DDA-D43D} Is IGH_DataTree Then
      DA.SetDataTree({C9474A41-931A}, DirectCast({7F0A2DDA-D43D}, IGH_DataTree))
    ElseIf TypeOf {7F0A2DDA-D43D} Is IEnumerable AndAlso Not TypeOf {7F0A2DDA-D43D} Is String Then
      DA.SetDataList({C9474A41-931A}, DirectCast({7F0A2DDA-D43D}, IEnumerable))
    Else
      DA.SetData({C9474A41-931A}, {7F0A2DDA-D43D})
    End If
