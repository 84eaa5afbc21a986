using System.ComponentModel;

namespace RhinoDLR_Python.Controls
{
    public partial class PythonImages : System.ComponentModel.Component
    {
        public PythonImages()
        {
            this.InitializeComponent();
        }

        public PythonImages(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PythonImages));
            this.components = new System.ComponentModel.Container();
            this.m_images_icons = new System.Windows.Forms.ImageList(this.components);
            // 
            // m_images_icons
            // 
            this.m_images_icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_images_icons.ImageStream")));
            this.m_images_icons.TransparentColor = System.Drawing.Color.Transparent;
            this.m_images_icons.Images.SetKeyName(0, "python_package.ico");
            this.m_images_icons.Images.SetKeyName(1, "assembly_icon.png");
            this.m_images_icons.Images.SetKeyName(2, "package_icon.gif");
            this.m_images_icons.Images.SetKeyName(3, "module_icon.gif");
            this.m_images_icons.Images.SetKeyName(4, "function_icon.gif");
            this.m_images_icons.Images.SetKeyName(5, "enum_icon.gif");
            this.m_images_icons.Images.SetKeyName(6, "unknown_icon.gif");
            this.m_images_icons.Images.SetKeyName(7, "info_icon.png");
            this.m_images_icons.Images.SetKeyName(8, "property.png");
            this.m_images_icons.Images.SetKeyName(9, "event.png");
            this.m_images_icons.Images.SetKeyName(10, "empty.png");

        }
        #endregion

        public System.Windows.Forms.ImageList m_images_icons;

    }
}
