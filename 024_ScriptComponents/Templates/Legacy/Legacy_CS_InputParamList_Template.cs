    // Fills a new typed list from a non-null input sequence by casting every item, and leaves the
    // list null when the input is null.
    List<{C62D29C7-F213}> {7F0A2DDA-D43D} = null;
    if (inputs[{C9474A41-931A}] != null)
    {
      {7F0A2DDA-D43D} = new List<{C62D29C7-F213}>();
      foreach (object __item in (IEnumerable)inputs[{C9474A41-931A}])
        {7F0A2DDA-D43D}.Add(({C62D29C7-F213})__item);
    }
