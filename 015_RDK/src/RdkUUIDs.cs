/*
 * Holds fixed Guid identifiers, grouped by the controls or purpose named in each group's comment:
 * task ids, a data id, settings-section ids for the sun and render settings, event ids and render
 * preset ids. Every field is a public static Guid built once from a string literal, when the class
 * is first touched. The class has no methods and no instance state, so callers only read these
 * fields and compare them by value.
 */
using Eto.Drawing;
using System;
using System.Runtime.InteropServices;

namespace RDK
{
    /// <summary>
    /// Contains uuids of tasks.  The Rhino C++ code has equivalent uuids.  Put
    /// a brief description of what the task does so you don't have to 
    /// look it up later.
    /// </summary>
    class RdkUUIDs
    {
        // RenderContentUIParamEtoItem, _List, and _Tree only.
        public static Guid uuidTaskMoreTypes = new Guid("8ec008b4-ab84-4bc8-8445-c5f510b08521");
        /// <summary>
        /// Like every field here, this is static but not readonly, so an assignment anywhere
        /// replaces the id for every later reader in the process.
        /// </summary>
        public static Guid uuidTaskChange_HarvestAlways = new Guid("b541fc60-9bc2-4f9b-8761-46a3d6f4ff28");

        // RenderMaterialEtoViewList only.
        public static Guid uuidTaskClose = new Guid("07356223-a8ee-401e-847a-7dd5c256f51b");
        /// <summary>
        /// Tasks are told apart only by Guid value. Renaming a field changes nothing beyond the C#
        /// side, while editing the string literal changes the id itself.
        /// </summary>
        public static Guid uuidTaskChoose = new Guid("12aae728-a563-4f12-b0cb-e0dc05472b5a");
        public static Guid uuidTaskDuplicate = new Guid("9a1d5ae4-a5ea-415c-a4ec-485e40010f95");
        public static Guid uuidTaskSubNodeCtrlEdit = new Guid("bdab8cd1-d74c-41ec-91b8-9f61329ec7d2");
        public static Guid uuidTaskContentCtrlChange = new Guid("8cb763de-0b23-4483-882e-670c0bfe2194");
        public static Guid uuidTaskContentCtrlProperties = new Guid("ab5b322d-c6c9-4e19-94af-484613fc23b9");
        public static Guid uuidTaskContentCtrlRemove = new Guid("f0c32560-5b26-45b1-a405-bd49afc53ae3");
        /// <summary>
        /// Each of these task ids is a separate field rather than an entry in a collection, so code
        /// that handles them has to test against each field it cares about.
        /// </summary>
        public static Guid uuidTaskModalEdit = new Guid("7be5e312-29ce-4cac-95f1-5c2b3e30cb08");
        public static Guid uuidTaskSubNodeCtrlRemove = new Guid("7f9364db-799a-4427-9481-36e5c5d44ea7");
        public static Guid uuidTaskTags = new Guid("c569faff-cc80-46ff-a35c-da6deef1b7b8");
        public static Guid uuidTaskSetAsCurrent_Background = new Guid("3ee55151-df32-4b6e-8e2a-d1a9291d1dc7");
        public static Guid uuidTaskDelete = new Guid("5232cab3-fcff-432c-9d03-16612c9e615c");
        public static Guid uuidTaskCreatePBRFromFiles = new Guid("a0ced051-4e8d-4e21-ac94-cb20b6c304cb");
        /// <summary>
        /// If any literal in this class were malformed, the Guid constructor would throw
        /// FormatException while the type initializes. Every later access to any field of RdkUUIDs
        /// would then throw TypeInitializationException.
        /// </summary>
        public static Guid uuidTaskFloatingEditor = new Guid("41f63ffc-ac9b-4cd5-9e4e-cafc9eb1c72b");

        // ContentPropertiesControl only (and its derived classes).
        public static Guid uuidTaskRemoveInstancing = new Guid("7c854f63-1778-428a-ba4f-9522b79da001");

        // Preview Widget only.
        public static Guid uuidTaskPreviewShowUnits = new Guid("7008D4B3-A575-4631-BB18-6699F80077F2");
        /// <summary>
        /// The id above is written in uppercase and this one in lowercase. Guid parsing ignores
        /// letter case, so both forms give the same value. Guid.ToString() returns lowercase, so
        /// printed ids may differ in case from the literals.
        /// </summary>
        public static Guid uuidTaskPreviewGeomCone = new Guid("70883527-d3ab-4ff9-8fc6-02bf59fd1534");
        public static Guid uuidTaskPreviewGeomCube = new Guid("23c1b584-51b6-4f0f-9b97-78a6bff5329a");
        public static Guid uuidTaskPreviewGeomPlane = new Guid("e560059f-8ced-4839-9028-71458388ce27");
        /// <summary>
        /// The geometry ids are listed in alphabetical order of name. The order has no effect,
        /// since each field is reached by name and not by position.
        /// </summary>
        public static Guid uuidTaskPreviewGeomPyramid = new Guid("7630b49e-3617-424e-bb95-b37598bc9bfd");
        public static Guid uuidTaskPreviewGeomScene = new Guid("6f0f164a-3607-4d8f-9134-85634212127d");
        public static Guid uuidTaskPreviewGeomSphere = new Guid("eda1dc26-12ea-4e33-8216-b405a36e7098");
        public static Guid uuidTaskPreviewGeomTorus = new Guid("826c9009-005d-4602-9c10-2676d06c619a");
        public static Guid uuidTaskPreviewProperties = new Guid("9cd1c0d6-ed8c-496d-bcf9-d8faa7a5ad40");
        public static Guid uuidTaskPreviewShowLabels = new Guid("17d1738d-1ded-4c00-a70f-0fc74c6175f3");
        /// <summary>
        /// The size ids run from large to tiny by name only; nothing in this class ranks or orders
        /// them.
        /// </summary>
        public static Guid uuidTaskPreviewSizeLarge = new Guid("7c7ab2e5-6bbb-48cf-814d-ef4d2ac3db0d");
        public static Guid uuidTaskPreviewSizeMedium = new Guid("66b3718f-0327-4016-9809-7e75fc4930ce");
        public static Guid uuidTaskPreviewSizeSmall = new Guid("ac4ff81d-4c7b-4bd9-ab90-099622077891");
        public static Guid uuidTaskPreviewSizeTiny = new Guid("842726a0-d188-4793-874b-75134ce51ce9");

        // Mode Widget only.
        public static Guid uuidTaskModeGrid = new Guid("aebb11b4-acc5-463c-a348-e7eee11462f8");
        /// <summary>
        /// These mode ids, like the preview ids above, are plain values with no link to one another
        /// here; any grouping is kept only by the comment.
        /// </summary>
        public static Guid uuidTaskModeList = new Guid("a1cba91a-3492-476e-a46e-920e1e70cfe6");
        public static Guid uuidTaskModeTree = new Guid("e71e3b4b-acef-4577-8fa1-0ee89aadc094");

        // Data uuids
        public static Guid uuidData_RdkColorData = new Guid("434302ec-a268-4579-a584-d11f8cb8c90c");

        // More section uuids

        // Sun
        public static Guid uuidSunSettingsSection_DateAndTime_Eto = new Guid("169DFECC-54E8-434C-B151-D78D7013E0A2");
        /// <summary>
        /// The _Eto suffix on these section names is part of the field name only and plays no part
        /// in the Guid value.
        /// </summary>
        public static Guid uuidSunSettingsSection_Location_Eto = new Guid("0339F4CF-EBFA-4DC6-B8DF-37ACB6DD7404");
        public static Guid uuidSunSettingsSection_Options_Eto = new Guid("45C51524-99C5-433F-9DC9-25D471A3D8C6");
        public static Guid uuidSunSettingsSection_Position_Eto = new Guid("32BB6935-0762-4022-AE7B-0AA75B8C4B80");

        // Render Settings
        public static Guid uuidRenderSettingsSection_CurrentRenderer_Eto = new Guid("5B1FAC38-CE66-4319-A05F-88185FC757EE");
        /// <summary>
        /// The render settings section ids are all written in uppercase hex. Parsing gives the same
        /// values as a lowercase spelling would, so they compare equal to ids produced elsewhere in
        /// either case.
        /// </summary>
        public static Guid uuidRenderSettingsSection_Resolution_Eto = new Guid("C3CF2B4A-5F0F-499E-8E95-364F8767B8DA");
        public static Guid uuidRenderSettingsSection_Background_Eto = new Guid("A0362ACB-C595-4501-A762-82E74A994ABA");
        public static Guid uuidRenderSettingsSection_Lighting_Eto = new Guid("B72F1B11-B24B-419D-BAB5-F8678CA0B99A");
        public static Guid uuidRenderSettingsSection_Wireframe_Eto = new Guid("11E23F27-6D72-43E0-900C-1DDAF5F072DF");
        public static Guid uuidRenderSettingsSection_ColorAdjustment_Eto = new Guid("5CC91669-FD25-4898-8245-89EF0DE98FCE");
        public static Guid uuidRenderSettingsSection_View_Eto = new Guid("8A2953EE-D5BE-4AC0-ACFC-205375F26D31");
        public static Guid uuidRenderSettingsSection_RenderChannels_Eto = new Guid("844D10BE-D625-4CB0-8311-691C81B1C433");
        public static Guid uuidRenderSettingsSection_RenderPresets_Eto = new Guid("3873FD2E-2348-4B8D-A891-3202C840B6C1");
        public static Guid uuidRenderSettingsSection_Studio_Eto = new Guid("DE4CBFD4-DAAE-45C4-8164-253F53F0C1F4");
        public static Guid uuidRenderSettingsSection_Exterior_Eto = new Guid("C1B9D1A1-2F34-4F89-BFB7-7B0E434A8AAD");
        public static Guid uuidRenderSettingsSection_Interior_Eto = new Guid("3480DDC2-1652-482F-9AD9-2261C880D037");
        /// <summary>
        /// The GroundPlaneSection id ends the render settings group; a new section id placed here
        /// is just another static field, with no registration step in this class.
        /// </summary>
        public static Guid uuidRenderSettingsSection_GroundPlaneSection_Eto = new Guid("8C9AC373-ACD2-467F-ADF6-0A8A225FA3A4");

        // Some event uuids
        public static Guid uuidOnCombineSimilarTextures = new Guid("f2ad90f7-eca6-41fb-9854-58153258139d");
        /// <summary>
        /// This is a separate value from the event id above, so code comparing against one never
        /// matches the other.
        /// </summary>
        public static Guid uuidOnCombineSimilarTexturesTimerTick = new Guid("e56af71e-53a1-49bd-9c9f-b2987f42d935");

        // Render Preset uuids
        public static Guid uuidRenderPreset_Studio = new Guid("5898cc05-4202-4dfb-83fe-8fa88f91c7d6");
        /// <summary>
        /// The preset literals mix cases, lowercase for Studio and Custom and uppercase for
        /// Exterior and Interior. This makes no difference to equality between Guid values.
        /// </summary>
        public static Guid uuidRenderPreset_Custom = new Guid("c89a74fb-1451-4a9b-b87d-e30ff3510f96");
        public static Guid uuidRenderPreset_Exterior = new Guid("1346FE79-BF49-4BB6-86F4-F2C281D1D55A");
        public static Guid uuidRenderPreset_Interior = new Guid("14A1D7E9-C75D-464D-BB81-381CA2F1C958");

    }
}
