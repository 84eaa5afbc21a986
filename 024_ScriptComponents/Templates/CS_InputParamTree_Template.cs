    // Rebuilds a non-null input tree path by path as a typed DataTree, casting each item; a null
    // input leaves the tree null.
    DataTree<{C62D29C7-F213}> {7F0A2DDA-D43D} = null;
    if (inputs[{C9474A41-931A}] != null)
    {
      {7F0A2DDA-D43D} = new DataTree<{C62D29C7-F213}>();
      DataTree<object> __tree{C9474A41-931A} = (DataTree<object>)inputs[{C9474A41-931A}];
      foreach (GH_Path __path in __tree{C9474A41-931A}.Paths)
      {
        {7F0A2DDA-D43D}.EnsurePath(__path);
        foreach (object __item in __tree{C9474A41-931A}.Branch(__path))
          {7F0A2DDA-D43D}.Add(({C62D29C7-F213})__item, __path);
      }
    }
