using System.Drawing;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Render;
using RDK_EtoUI;

namespace RDK.ContentDefinitions
{
    /// <summary>
    /// Shared helpers for physically based materials: textured fields, child-slot textures copied
    /// into the simulated Material, and the icon.
    /// </summary>
    public abstract class PBRMaterialBase : RenderMaterial
    {
        protected void AddColorField(string internal_name, Color4f default_value, string prompt, bool treatAsLinear)
        {
            Fields.AddTextured(internal_name, default_value, prompt, treatAsLinear);
        }

        /// <summary>
        /// Same as the overload above, but also stores the texture amount range. Min and max are
        /// stored as given, without any check.
        /// </summary>
        protected void AddColorField(string internal_name, Color4f default_value, string prompt, bool treatAsLinear, int minValue, int maxValue)
        {
            var field = Fields.AddTextured(internal_name, default_value, prompt, treatAsLinear);
            field.TextureAmountMax = maxValue;
            field.TextureAmountMin = minValue;
        }

        protected void AddDoubleField(string internal_name, double default_value, string prompt, bool treatAsLinear)
        {
            Fields.AddTextured(internal_name, default_value, prompt, treatAsLinear);
        }

        protected void AddDoubleField(string internal_name, double default_value, string prompt, bool treatAsLinear, int minValue, int maxValue)
        {
            var field = Fields.AddTextured(internal_name, default_value, prompt, treatAsLinear);
            field.TextureAmountMax = maxValue;
            field.TextureAmountMin = minValue;
        }

        // Called with the prompt's visibility and, where given, the texture amount's range, by name.
        protected void AddColorField(string internal_name, Color4f default_value, string prompt, bool showInUI, double? uiMinimum = null, double? uiMaximum = null)
        {
            var field = Fields.AddTextured(internal_name, default_value, prompt, false);
            field.TextureAmountMin = uiMinimum ?? field.TextureAmountMin;
            field.TextureAmountMax = uiMaximum ?? field.TextureAmountMax;
        }

        protected void AddDoubleField(string internal_name, double default_value, string prompt, bool showInUI, double? uiMinimum = null, double? uiMaximum = null)
        {
            var field = Fields.AddTextured(internal_name, default_value, prompt, false);
            field.TextureAmountMin = uiMinimum ?? field.TextureAmountMin;
            field.TextureAmountMax = uiMaximum ?? field.TextureAmountMax;
        }

        protected void AddTexture(Material simulatedMaterial, TextureType tt, RenderTexture.TextureGeneration tg, bool invert = false, double multiplier = 1.0)
        {
            // The slot name is derived from the texture type, so a given type always maps to the
            // same slot.
            string internal_name = ChildSlotNames.PhysicallyBased.FromTextureType(tt);
            AddTexture(simulatedMaterial, internal_name, tt, tg, invert, multiplier);
        }

        /// <summary>
        /// Does nothing when the slot holds no child, or when the child is not a RenderTexture,
        /// because the cast then yields null.
        /// </summary>
        protected void AddTexture(Material simulatedMaterial, string internal_name, TextureType tt, RenderTexture.TextureGeneration tg, bool invert = false, double multiplier = 1.0)
        {
            // Childslot items MUST be RenderTexture subclass!
            var rt = FindChild(internal_name) as RenderTexture;
            if (rt != null)
            {
                // If "invert" flag is True, then we need to make a
                // deep copy of the texture and change a driver
                // parameter to let it know to render differently.
                if (invert)
                {
                    // Inverting works on a copy, so the child in the slot keeps its own
                    // parameters.
                    rt = rt.MakeCopy() as RenderTexture;
                    rt.SetParameter("rdk-texture-adjust-invert", true);
                }

                // Ask texture to simulate itself... this sets up file name etc
                var sim = rt.SimulatedTexture(tg);

                // Get as Texture and set the additional values that RDK doesn't know about
                var texture = sim.Texture();
                if (texture != null)
                {
                    // Enabled follows the slot's on flag. Only the first blend value is replaced,
                    // and the rest are written back unchanged.
                    texture.Enabled = ChildSlotOn(internal_name);
                    texture.GetAlphaBlendValues(out var constant, out var a0, out var a1, out var a2, out var a3);
                    // The slot amount is a percentage. For example, 50 with a multiplier of 2.0
                    // gives 0.5 * 2.0 = 1.0.
                    constant = ChildSlotAmount(internal_name) / 100.0;

                    // If we need to multiply the value by some ratio then do so
                    constant *= multiplier;

                    texture.SetAlphaBlendValues(constant, a0, a1, a2, a3);

                    simulatedMaterial.SetTexture(texture, tt);
                }
            }
        }

        /// <summary>
        /// A single automatic section at index 0 holds all of the material's parameters.
        /// </summary>
        protected override void OnAddUserInterfaceSections()
        {
            // Add a multipurpose control to handle the Parameters for the simulated material
            AddAutomaticUserInterfaceSection("Parameters", 0);
        }

        public override bool Icon(Size size, out Bitmap bitmap)
        {
            bitmap = RDK_EtoUIPlugIn.GetBitmap("PBR_material.ico", size);
            return true;
        }

        /// <summary>
        /// Both icons use the same bitmap and always report success.
        /// </summary>
        public override bool VirtualIcon(Size size, out Bitmap bitmap)
        {
            bitmap = RDK_EtoUIPlugIn.GetBitmap("PBR_material.ico", size);
            return true;
        }
    }
}
