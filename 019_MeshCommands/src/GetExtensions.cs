using System;
using System.Linq;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using static Rhino.PersistentSettings;
using Rhino.UI;
using static Rhino.Input.Custom.CommandLineOption;

namespace MeshCommands
{
  internal static class GetExtensions
  {
    // Internal user settings, opaque for third-parties.
    const string CurrentCoplanarResult_CODE = "MeshIntersections.CurrentCoplanarResultMode";
    const int CurrentCoplanarResult_DEFAULT = 2; // Keep
    internal static int CurrentCoplanarResult
    {
      get => RhinoAppSettings.GetInteger(CurrentCoplanarResult_CODE, CurrentCoplanarResult_DEFAULT);
      set => RhinoAppSettings.SetInteger(CurrentCoplanarResult_CODE, value);
    }
    /// <summary>
    /// Option list values for mesh intersections.
    /// </summary>
    static int CurrentToleranceListValue = 0;
    /// <summary>
    /// Option list index for mesh intersections. Kept as a static value
    /// to allow the command-user to switch the setting during the command.
    /// </summary>
    static int CurrentToleranceResultIndex = -1;
    /// <summary>
    /// Option list index for mesh intersections. Kept as a static value
    /// to allow the command-user to switch the setting during the command.
    /// </summary>
    static int CurrentCoplanarResultIndex = -1;
    /// <summary>
    /// If true, '[Mesh]' option is available for <see cref="CurrentCoplanarResultIndex" />.
    /// </summary>
    static bool CurrentCoplanarResultCanBeMesh = false;
    /// <summary>
    /// Option list index of detaching the boundaries into ngons
    /// </summary>
    static int CreateNgonsOptionIndex;
    /// <summary>
    /// The value of option switch for <see cref="CreateNgonsOptionIndex"/>,
    /// </summary>
    static OptionToggle CreateNgonsOptionObject;
    /// <summary>
    /// If true, ngons with no splitters are to be discarded.
    /// </summary>
    #region Not documented in the API

    static int DiscardUnsplitMeshesIndex;
    static OptionToggle DiscardUnsplitMeshesOptionObject;

    /// <summary>
    /// Context of the last command, from which the boundaries have been created.
    /// </summary>
    public static bool CreateNgonsIsOn { get; set; } = true;

    /// <summary>
    /// Context of the last command.
    /// </summary>
    public static bool DiscardUnsplitMeshesIsOn { get; set; } = true;

    #endregion

    /// <summary>
    /// Can be used with <see cref="Rhino.Commands.Command"/>
    /// </summary>
    public static Rhino.Commands.Result GetMultipleObjectsAdvanced(string prompt, out ObjRef[] rhinoObjects, bool acceptNothing = false, ObjectType filter = ObjectType.AnyObject, GetObjectGeometryFilter customFilter = null, Action<GetObject> addOptions = null, Action<GetObject, int, CommandLineOption> doOnOptionSwitch = null, int minimumAmount = 1, int maximumAmount = 0)
    {
      rhinoObjects = null;
      using var go = new GetObject();
      go.SetCommandPrompt(prompt);
      go.AcceptNothing(acceptNothing);
      go.GeometryFilter = filter;
      //preSelection will not work unless these two settings are here, default is true for both
      go.GroupSelect = true;
      go.SubObjectSelect = false;
      go.EnableClearObjectsOnEntry(false);
      go.EnableUnselectObjectsOnExit(false);
      go.DeselectAllBeforePostSelect = false;
      if (customFilter is not null)
        go.SetCustomGeometryFilter(customFilter);
      if (addOptions is not null)
        addOptions(go);
      bool preSelected = false;
      while (true)
      {
        GetResult getResult = go.GetMultiple(minimumAmount, maximumAmount);
        if (getResult == GetResult.Option)
        {
          // After an option click, preselection is disabled so the next GetMultiple prompts again
          // instead of returning the same preselected set.
          go.EnablePreSelect(false, true);
          int optionIndex = go.OptionIndex();
          doOnOptionSwitch?.Invoke(go, optionIndex, go.Option());
          continue;
        }

        if (getResult != GetResult.Object)
          return Rhino.Commands.Result.Cancel;

        // Objects picked interactively end the loop at once. A preselected set loops again with
        // preselection off, so the prompt and its options are still shown; the set is kept because
        // clearing on entry is disabled.
        if (!go.ObjectsWerePreselected)
          break;

        preSelected = true;
        go.EnablePreSelect(false, true);
      }

      // Preselected objects were kept highlighted through the prompts; they are unselected here
      // and the views redrawn.
      if (preSelected)
      {
        for (int i = 0; i < go.ObjectCount; i++)
        {
          RhinoObject rhinoObject = go.Object(i).Object();
          rhinoObject?.Select(false);
        }
        if (go.ObjectCount > 0)
          go.Object(0).Object().Document.Views.Redraw();
      }
      rhinoObjects = go.Objects();
      return Rhino.Commands.Result.Success;
    }

    public static void AppendTeleranceOptions(this GetObject go)
    {
      // A coefficient of exactly 1 shows as Literal (index 1), anything else as Auto (index 0).
      CurrentToleranceListValue = Intersection.MeshIntersectionsTolerancesCoefficient == 1 ? 1 : 0;
      CurrentToleranceResultIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("Tolerance", 23), new[] { Localization.LocalizeCommandOptionValue("Auto", 27), Localization.LocalizeCommandOptionValue("Literal", 28) }, CurrentToleranceListValue);
    }
    public static void AppendCoplanarOptions(this GetObject go, bool resultCanBeMesh = false)
    {
      CurrentCoplanarResultCanBeMesh = resultCanBeMesh;
      if(resultCanBeMesh)
        CurrentCoplanarResultIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("CoplanarFaces", 24), new[] { Localization.LocalizeCommandOptionValue("Drop", 29), Localization.LocalizeCommandOptionValue("Mesh", 30), Localization.LocalizeCommandOptionValue("Polylines", 31) }, CurrentCoplanarResult);
      else
        CurrentCoplanarResultIndex = go.AddOptionList(Localization.LocalizeCommandOptionName("CoplanarFaces", 25), new[] { Localization.LocalizeCommandOptionValue("Drop", 32), Localization.LocalizeCommandOptionValue("Keep", 34) }, Math.Min(CurrentCoplanarResult, 1));
    }
    public static void AppendSplitBoundaryOptions(this GetObject go)
    {
      CreateNgonsOptionObject = new OptionToggle(CreateNgonsIsOn, Localization.LocalizeCommandOptionName("No", 44), Localization.LocalizeCommandOptionName("Yes", 45));
      CreateNgonsOptionIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("CreateNgons", 46), ref CreateNgonsOptionObject);

      DiscardUnsplitMeshesOptionObject = new OptionToggle(DiscardUnsplitMeshesIsOn, Localization.LocalizeCommandOptionValue("No", 48), Localization.LocalizeCommandOptionValue("Yes", 49));
      DiscardUnsplitMeshesIndex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("DiscardUnsplitMeshes", 46), ref DiscardUnsplitMeshesOptionObject);
    }
    public static void AppendAllOptions(this GetObject go, bool add_degeneracy_options, bool add_collapse_extremities = false)
    {
      // The indexes are reset so an index left over from an earlier command cannot match an option
      // of this one.
      CurrentCoplanarResultIndex = -1;
      CurrentToleranceResultIndex = -1;
      CreateNgonsOptionIndex = -1;
      DiscardUnsplitMeshesIndex = -1;
      AppendTeleranceOptions(go);
      AppendCoplanarOptions(go, add_degeneracy_options);
      if (add_collapse_extremities) AppendSplitBoundaryOptions(go);
    }
    /// <summary>Awaits the objects; true when the prompt ends with at least <paramref name="minimumObjectCount"/> of them picked.</summary>
    public static bool AwaitResult(this GetObject go, int minimumCount, Func<int, int, bool> changeCallback = null, int maxAmount = 0, int minimumObjectCount = 1)
    {
      GetResult res;
      while (true)
      {
        res = go.GetMultiple(minimumCount, maxAmount);
        if (res == GetResult.Option)
        {
          if (go.OptionIndex() == CurrentToleranceResultIndex)
            CurrentToleranceListValue = go.Option().CurrentListOptionIndex;
          else if (go.OptionIndex() == CurrentCoplanarResultIndex)
          {
            var setting = go.Option().CurrentListOptionIndex;
            // In the two-item list index 1 means Keep, stored as 2 so the shared setting means the
            // same in both lists.
            if (setting == 1 && !CurrentCoplanarResultCanBeMesh) setting = 2;
            CurrentCoplanarResult = setting;
          }
          else if(go.OptionIndex() == CreateNgonsOptionIndex)
            CreateNgonsIsOn = CreateNgonsOptionObject.CurrentValue;
          else if (go.OptionIndex() == DiscardUnsplitMeshesIndex)
            DiscardUnsplitMeshesIsOn = DiscardUnsplitMeshesOptionObject.CurrentValue;
          else if (changeCallback is not null)
          {
            // A callback returning false ends the loop; the result is then judged by what the
            // getter holds.
            if (!changeCallback(go.OptionIndex(), go.Option()?.CurrentListOptionIndex ?? -1))
              break;
          }
          else throw new InvalidOperationException("Unexpected list value");
          continue;
        }
        else if (res != GetResult.Object)
          return ClearOptionIndexes(false);
        break;
      }
      return ClearOptionIndexes(go.Result() == GetResult.Object && go.ObjectCount >= minimumObjectCount);
    }
    /// <summary>
    /// The option indexes belong to the getter they were added to; they are cleared when it is done, so
    /// that a later getter's options (with other indexes) are not taken for them.
    /// </summary>
    static bool ClearOptionIndexes(bool result)
    {
      CurrentToleranceResultIndex = CurrentCoplanarResultIndex = CreateNgonsOptionIndex = DiscardUnsplitMeshesIndex = -1;
      return result;
    }
    /// <summary>
    /// Awaits at least one object picked at the prompt (when <paramref name="allowPointSelection"/>) or
    /// preselected; options of this file are handled as above and other options keep the prompt going.
    /// A preselected set is handed to <paramref name="pre_selected"/>, which returns false to stop.
    /// </summary>
    public static bool AwaitResult(this GetObject go, bool allowPointSelection, Func<int, int, bool> pre_selected = null)
    {
      go.EnablePostSelect(allowPointSelection);
      if (!go.AwaitResult(1, (index, listIndex) => true))
        return false;
      if (go.ObjectsWerePreselected && pre_selected is not null)
        return pre_selected(go.OptionIndex(), go.Option()?.CurrentListOptionIndex ?? -1);
      return true;
    }

    public static Mesh ExtractMeshFromObject(this RhinoObject rhinoObject, Rhino.Geometry.BoundingBox? box = null, Vector3d? vector = null, MeshingParameters p = null)
    {
      if (rhinoObject is null)
        return null;

      switch(rhinoObject.ObjectType)
      {
        case ObjectType.Mesh:
          return (Mesh)rhinoObject.Geometry;
        case ObjectType.Brep:
        case ObjectType.Surface:
        case ObjectType.Extrusion:
        case ObjectType.SubD:
          var meshes = rhinoObject.GetMeshes(MeshType.Preview);
          if(meshes is null || meshes.Length == 0)
          {
            // Fallback that only works with Brep based geometry
            if (rhinoObject.CreateMeshes(MeshType.Preview, rhinoObject.GetRenderMeshParameters(), false) == 0)
              return null;

            meshes = rhinoObject.GetMeshes(MeshType.Preview);
          }

          // All further meshes are appended into the first one, so a single mesh is returned.
          var result = meshes[0];
          if (meshes.Length > 1)
            result.Append(meshes.Where((_, i) => i > 0));

          return result;

        case ObjectType.Curve:

          // Curves are extruded, which needs a direction, meshing parameters and a bounding box.
          if (!(box.HasValue && vector.HasValue && p is not null))
            throw new ArgumentNullException("All default parameters must have a value when rhinoObject is curve.");

          return Mesh.CreateFromCurveExtrusion((Curve)rhinoObject.Geometry, vector.Value, p, box.Value);
      }
      throw new ArgumentException("Unexpected rhinoObject type in ExtractMeshesFromObject.");
    }
    /// <summary>
    /// Determines the actual tolerance for mesh operations.
    /// </summary>
    internal static double GetAdmendedTolerance(this Rhino.RhinoDoc doc)
    {
      if (doc is null) return double.NaN;
      var tol = doc.ModelAbsoluteTolerance;
      // Literal uses the document tolerance as is; Auto scales it, e.g. 0.01 with a coefficient of
      // 10 gives 0.1.
      double coefficient = CurrentToleranceListValue == 0 ? Intersection.MeshIntersectionsTolerancesCoefficient : 1;
      if (RhinoMath.IsValidDouble(coefficient))
        tol *= coefficient;
      return tol;
    }
    /// <summary>
    /// Checks if the meshes need a clean-up step and offers to perform it.
    /// </summary>
    /// <param name="extrameshes"><b>Optional</b>. Creates a join of <paramref name="meshes"/> and this collection,
    /// and runs cleanup on this join.</param>
    /// <param name="modified"><b>Optional</b>. Should be the same length as <paramref name="meshes" />;
    /// it is set to true for those meshes that are replaced. The <paramref name="extrameshes" /> parameter is ignored.</param>
    /// <returns>**False** if the <paramref name="meshes" /> needed a cleanup.</returns>
    internal static bool CheckAndPerformAmendements(this System.Collections.Generic.IList<Mesh> meshes, double tolerance, System.Collections.Generic.IList<Mesh> extrameshes = null, bool[] modified = null)
    {
      // Merging at a changed tolerance is offered only when Auto is active and its coefficient
      // differs from 1.
      bool admendTolerance = (CurrentToleranceListValue == 0 ? Rhino.Geometry.Intersect.Intersection.MeshIntersectionsTolerancesCoefficient : 1) != 1;
      bool needsCleanup = Mesh.RequireIterativeCleanup(extrameshes is null ? meshes : meshes.Concat(extrameshes), tolerance);

      modified?.Initialize();

      if (needsCleanup)
      {
        if (admendTolerance)
        {
          RhinoApp.Write(Localization.LocalizeString("Mesh has features that require a cleanup step. A preprocess step will attempt to merge features to {0:G} units. This option can be changed.\n", 15), tolerance);
          var clean = Mesh.CreateFromIterativeCleanup(extrameshes is null ? meshes : meshes.Concat(extrameshes), tolerance);
          if (clean is not null)
          {
            int i = 0;
            // The cleanup result lists the meshes first, then the extra meshes; i carries on from
            // meshes into the extras.
            for(; i < meshes.Count; i++)
            {
              if(clean[i] is not null)
              {
                meshes[i] = clean[i];
                if(modified is not null)
                  modified[i] = true;
              }
            }
            if(extrameshes is not null)
              for(int l = 0; l < extrameshes.Count; l++)
              {
                // A null entry means that mesh needed no replacement and the input is kept.
                if (clean[i] is not null) extrameshes[l] = clean[i];
                i++;
              }
          }
        }
        else RhinoApp.Write(Localization.LocalizeString("Mesh has features that require a cleanup step with this tolerance. Consider adjusting document tolerance, or improve the mesh.\n", 16), tolerance);
        RhinoApp.Write(Localization.LocalizeString("Consider also running _MeshRepair.\n", 17));
      }

      // True means no cleanup was needed; when cleanup ran, false is still returned.
      return !needsCleanup;
    }

  }
}
