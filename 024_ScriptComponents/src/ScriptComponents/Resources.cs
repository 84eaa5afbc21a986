/*
 * Serves the assembly's embedded images and text templates through static read-only properties.
 * Each Bitmap property passes a fixed manifest resource name to BitmapResource, and each string
 * property passes one to StringResource, which reads the whole resource as UTF-8. Nothing is
 * cached, so every property access opens the resource again and returns a new object. Callers that
 * use an image or template more than once should keep the result rather than read the property
 * again.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

namespace ScriptComponents
{
    internal static class Resources
    {
        /// <summary>
        /// The stream is not disposed because a Bitmap needs its stream open for its whole
        /// lifetime. The caller owns the returned Bitmap and should dispose it. A name with no
        /// matching resource (the part's images are absent) gives a blank 24x24 bitmap.
        /// </summary>
        static Bitmap BitmapResource(string name)
        {
            // GetManifestResourceStream returns null, rather than throwing, when no resource has
            // exactly this name, and the null check on the next line relies on that.
            var stream = typeof(Resources).Assembly.GetManifestResourceStream(name);
            return stream == null ? new Bitmap(24, 24) : new Bitmap(stream);
        }
        static string StringResource(string name)
        {
            // There is no null check here, so a name that matches no resource hands the
            // StreamReader constructor a null stream, which throws ArgumentNullException. The
            // using block disposes the reader, and the resource stream with it, once the text has
            // been read.
            using (var stream = new StreamReader(typeof(Resources).Assembly.GetManifestResourceStream(name), Encoding.UTF8))
                return stream.ReadToEnd();
        }

        /// <summary>
        /// Reading this property twice yields two separate Bitmap instances, each with its own open
        /// stream, not one shared image.
        /// </summary>
        public static Bitmap CS_24x24
        {
            get { return BitmapResource("ScriptComponents.Images.CS_24x24.png"); }
        }
        public static Bitmap LegacyCSComponent
        {
            get { return BitmapResource("ScriptComponents.Images.LegacyCSComponent.png"); }
        }
        public static Bitmap LegacyVBComponent
        {
            get { return BitmapResource("ScriptComponents.Images.LegacyVBComponent.png"); }
        }
        public static Bitmap RunScriptButton_24x24
        {
            get { return BitmapResource("ScriptComponents.Images.RunScriptButton_24x24.png"); }
        }
        public static Bitmap ScriptComponentLibrary
        {
            get { return BitmapResource("ScriptComponents.Images.ScriptComponentLibrary.png"); }
        }
        public static Bitmap VB_24x24
        {
            get { return BitmapResource("ScriptComponents.Images.VB_24x24.png"); }
        }

        /// <summary>
        /// Template text is returned as stored, line endings included; StreamReader detects and
        /// drops a leading UTF-8 byte-order mark.
        /// </summary>
        public static string CS_Edit_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_Edit_Template.cs"); }
        }
        public static string CS_InputParamItem_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_InputParamItem_Template.cs"); }
        }
        public static string CS_InputParamList_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_InputParamList_Template.cs"); }
        }
        public static string CS_InputParamTree_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_InputParamTree_Template.cs"); }
        }
        /// <summary>
        /// The whole .txt resource comes back as one string; nothing here splits it into separate
        /// keywords.
        /// </summary>
        public static string CS_LanguageKeywords
        {
            get { return StringResource("ScriptComponents.Templates.CS_LanguageKeywords.txt"); }
        }
        public static string CS_OutputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_OutputParam_Template.cs"); }
        }
        public static string CS_Script_Template
        {
            get { return StringResource("ScriptComponents.Templates.CS_Script_Template.cs"); }
        }
        public static string VB_Edit_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_Edit_Template.vb"); }
        }
        public static string VB_InputParamItem_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_InputParamItem_Template.vb"); }
        }
        public static string VB_InputParamList_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_InputParamList_Template.vb"); }
        }
        public static string VB_InputParamTree_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_InputParamTree_Template.vb"); }
        }
        public static string VB_LanguageKeywords
        {
            get { return StringResource("ScriptComponents.Templates.VB_LanguageKeywords.txt"); }
        }
        public static string VB_OutputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_OutputParam_Template.vb"); }
        }
        public static string VB_Script_Template
        {
            get { return StringResource("ScriptComponents.Templates.VB_Script_Template.vb"); }
        }

        /// <summary>
        /// The legacy names have a slash between "Templates" and "Legacy." and are passed exactly
        /// as written. A lookup succeeds only if the manifest name matches this string character
        /// for character, including case.
        /// </summary>
        public static string Legacy_CS_InputParamList_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_CS_InputParamList_Template.cs"); }
        }
        public static string Legacy_CS_InputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_CS_InputParam_Template.cs"); }
        }
        public static string Legacy_CS_OutputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_CS_OutputParam_Template.cs"); }
        }
        public static string Legacy_CS_Script_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_CS_Script_Template.cs"); }
        }
        public static string Legacy_VB_InputParamList_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_VB_InputParamList_Template.vb"); }
        }
        public static string Legacy_VB_InputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_VB_InputParam_Template.vb"); }
        }
        public static string Legacy_VB_OutputParam_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_VB_OutputParam_Template.vb"); }
        }
        /// <summary>
        /// Like every other template getter, each call reads and decodes the full resource again.
        /// </summary>
        public static string Legacy_VB_Script_Template
        {
            get { return StringResource("ScriptComponents.Templates/Legacy.Legacy_VB_Script_Template.vb"); }
        }
    }
}
