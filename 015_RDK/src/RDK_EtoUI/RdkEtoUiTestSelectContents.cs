/*
 * Hidden command that finds a render material by name in the document and selects it in the
 * material editor.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Render;

namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiTestSelectContents : Command
   {
      internal static RdkEtoUiTestSelectContents Instance { get; private set; }

      public RdkEtoUiTestSelectContents()
      {
         Instance = this;
      }
      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkDotNetSelectContents";

      internal bool Use
      {
         get { return Settings.GetBool(EnglishName, false); }
         set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         RenderMaterialTable materials = doc.RenderMaterials;
         RenderMaterial material = null;
         // The loop does not break, so if several materials share the name, the last one in table
         // order is the one selected.
         foreach (var mat in materials)
         {
            // A case-sensitive, exact comparison, so a name that differs only in letter case does
            // not match.
            if (mat.Name.Equals("Goosey"))
               material = mat;
         }

         // When no material matches, nothing is selected and the command still reports Success.
         if(material!=null)
         {
            // The collection is needed only for the selection call and is disposed right after it.
            using (var contents = new RenderContentCollection())
            {
               contents.Append(material);
               doc.SelectRenderContentInEditor(contents, false);
            }
         }

         return Result.Success;
      }
   }
}
