/*
 * Gathers the text dots and annotations to search, then opens the find/replace dialog on them.
 * SelectAnnotation uses pre-selected objects when there are any, and otherwise walks every normal
 * and locked annotation and text dot in the document. In both cases annotations whose plain text
 * with fields is empty are skipped. The dialog opens only when that gathering succeeds, after the
 * current selection is cleared and the views are redrawn.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.Commands
{
  public class FindTextCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("FindText");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var annotationobjs = new List<ObjRef>();
      var select_rc = SelectAnnotation(doc, ref annotationobjs);
      // When nothing was collected the message is printed and the Failure result is returned.
      if (annotationobjs.Count < 1)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("This file contains no text objects. FindText can not run.\n", 2215));
      }
      else
      {
        doc?.Objects.UnselectAll();
        doc?.Views.Redraw();

        // A successful gather is required before the dialog opens.
        if (select_rc == Result.Success)
          FindReplaceDialog.ShowFindReplaceDialog(doc.RuntimeSerialNumber, annotationobjs);
      }
      return select_rc;
    }

    /// <summary>
    /// Identify the annotation and dot objects to search. If there isn't a preselection, then all of them in the document are used.
    /// </summary>
    Result SelectAnnotation(RhinoDoc doc, ref List<ObjRef> annotationobjs)
    {
      var rc = Result.Failure;
      if (doc is null)
        return rc;

      var get = new GetObject
      {
        GeometryFilter = ObjectType.TextDot | ObjectType.Annotation
      };
      // Pre-selection only: with post-selection off, a call with nothing pre-selected does not
      // return Object, and the else branch gathers the whole document instead.
      get.EnablePreSelect(true, true);
      get.EnablePostSelect(false);

      // A minimum of 1 and a maximum of 0 accept any number of pre-selected objects.
      var rcGet = get.GetMultiple(1, 0);
      if (rcGet == Rhino.Input.GetResult.Object)
      {
        for (var i = 0; i < get.ObjectCount; i++)
        {
          var objRef = get.Object(i);
          var obj = objRef.Object();
          if (obj != null)
          {
            // Annotations count only with non-empty text, while text dots are always added.
            if (obj.ObjectType == ObjectType.Annotation)
            {
              var obj_geom = objRef.Object().Geometry as AnnotationBase;
              if (obj_geom?.PlainTextWithFields.Length > 0)
              {
                annotationobjs.Add(objRef);
              }
            }
            else if (obj.ObjectType == ObjectType.TextDot)
            {
              annotationobjs.Add(objRef);
            }
          }
        }
      }
      else
      {
        var settings = new ObjectEnumeratorSettings();
        // Locked objects are searched too, alongside normal ones.
        settings.NormalObjects = settings.LockedObjects = true;
        settings.ObjectTypeFilter = ObjectType.Annotation | ObjectType.TextDot;
        var objs = new List<RhinoObject>(doc.Objects.GetObjectList(settings));

        // Put the annotations into the references list
        foreach (var obj in objs)
        {
          if (obj.ObjectType == ObjectType.Annotation)
          {
            var obj_geom = obj.Geometry as AnnotationBase;
            if (obj_geom?.PlainTextWithFields.Length > 0)
            {
              var rhobj_ref = new ObjRef(obj);
              annotationobjs.Add(rhobj_ref);
            }
          }
          else if (obj.ObjectType == ObjectType.TextDot)
          {
            var rhobj_ref = new ObjRef(obj);
            annotationobjs.Add(rhobj_ref);
          }
        }
      }
      // Success depends only on at least one object having been collected, whichever branch ran.
      if (annotationobjs.Count > 0)
      {
        rc = Result.Success;
      }

      return rc;
    }
  }

}
