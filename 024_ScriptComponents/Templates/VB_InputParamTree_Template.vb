    Dim {7F0A2DDA-D43D} As DataTree(Of {C62D29C7-F213}) = Nothing
    If inputs({C9474A41-931A}) IsNot Nothing Then
      {7F0A2DDA-D43D} = New DataTree(Of {C62D29C7-F213})()
      Dim __tree{C9474A41-931A} As DataTree(Of Object) = DirectCast(inputs({C9474A41-931A}), DataTree(Of Object))
      For Each __path As GH_Path In __tree{C9474A41-931A}.Paths
        {7F0A2DDA-D43D}.EnsurePath(__path)
        For Each __item As Object In __tree{C9474A41-931A}.Branch(__path)
          {7F0A2DDA-D43D}.Add(DirectCast(__item, {C62D29C7-F213}), __path)
        Next
      Next
    End If
