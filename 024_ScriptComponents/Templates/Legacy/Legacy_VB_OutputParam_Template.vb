    If TypeOf {7F0A2DDA-D43D} Is IEnumerable AndAlso Not TypeOf {7F0A2DDA-D43D} Is String Then
      Dim __list As New List(Of Object)
      For Each __item As Object In CType({7F0A2DDA-D43D}, IEnumerable)
        __list.Add(If(ScriptComponents.Legacy.Promote.Generic(__item), __item))
      Next
      DA.SetDataList({C9474A41-931A}, __list)
    Else
      DA.SetData({C9474A41-931A}, If(ScriptComponents.Legacy.Promote.Generic({7F0A2DDA-D43D}), {7F0A2DDA-D43D}))
    End If
