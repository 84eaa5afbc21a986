    {C62D29C7-F213} {7F0A2DDA-D43D} = default({C62D29C7-F213});
    // A null input leaves the type's default; any other value is cast as it is.
    if (inputs[{C9474A41-931A}] != null)
      {7F0A2DDA-D43D} = ({C62D29C7-F213})(inputs[{C9474A41-931A}]);
