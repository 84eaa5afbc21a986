    Dim {7F0A2DDA-D43D} As List(Of {C62D29C7-F213}) = Nothing
    If inputs({C9474A41-931A}) IsNot Nothing Then
      {7F0A2DDA-D43D} = New List(Of {C62D29C7-F213})()
      For Each __item As Object In CType(inputs({C9474A41-931A}), IEnumerable)
        {7F0A2DDA-D43D}.Add(CType(__item, {C62D29C7-F213}))
      Next
    End If
