/*
 * Hidden command that asks the RDK's native preview generator for two renders under the document's
 * linear-workflow settings. The first is a new physically based material at 160 by 160. The second
 * is a basic environment wrapped around a simulated environment at 800 by 300. Each preview gets
 * its own job signature and appearance object, and every native object is disposed when the using
 * block ends.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Render;

namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiTestPreviewCommand : Command
   {
      internal static RdkEtoUiTestPreviewCommand Instance { get; private set; }

      public RdkEtoUiTestPreviewCommand()
      {
         Instance = this;
      }
      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkPreview";

      internal bool Use
      {
         get { return Settings.GetBool(EnglishName, false); }
         set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {

         var render_settings = doc.RenderSettings;
         var linear_workflow = render_settings.LinearWorkflow;

         // The appearance objects are built from the content pointers, so they are declared after
         // the contents. Using blocks dispose in reverse order, which releases each appearance
         // before the content it points at.
         using (var material_jobSignature = new PreviewJobSignature())
         using (var env_jobSignature = new PreviewJobSignature())
         using (var material = RenderContent.NewRenderContent(ContentUuids.PhysicallyBasedMaterialType, typeof(RenderMaterial)))
         using (var simulated_env = new SimulatedEnvironment())
         using (var env = RenderEnvironment.NewBasicEnvironment(simulated_env))
         using (var material_appear = new PreviewAppearance(material.CppPointer))
         using (var env_appear = new PreviewAppearance(env.CppPointer))
         {
            // The same mask variable is passed by ref to both calls, so after the second call it
            // holds whatever that call left in it. Nothing reads it afterwards.
            uint pErrorMask = 0;
            // The false argument is passed unchanged to both calls, and only the size, content,
            // signature and appearance differ between them.
            UnsafeNativeMethods.Rdk_Globals_GenerateRenderedContentPreview(linear_workflow.CppPointer, material.CppPointer, 160, 160, false,
                                                                           material_jobSignature.CppPointer, material_appear.CppPointer, ref pErrorMask);
            UnsafeNativeMethods.Rdk_Globals_GenerateRenderedContentPreview(linear_workflow.CppPointer, env.CppPointer, 800, 300, false,
                                                                           env_jobSignature.CppPointer, env_appear.CppPointer, ref pErrorMask);


         }
         return Result.Success;
      }
   }
}
