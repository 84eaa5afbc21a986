    Dim {7F0A2DDA-D43D} As {C62D29C7-F213} = Nothing
    If inputs({C9474A41-931A}) IsNot Nothing Then
      {7F0A2DDA-D43D} = CType(inputs({C9474A41-931A}), {C62D29C7-F213})
    End If
