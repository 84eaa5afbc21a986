namespace RDK.Panels.MeshModifiers 
{
    using Eto.Forms;
    using Rhino.UI;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Abstract page for 3D property tabs
    /// </summary>
    public class RdkPropertiesPage : ObjectPropertiesPage, IDisposable
    {
        // Member variables.
        // This serial number will be used in dictionary accessin by the same number.
        protected int m_page_serial_number;

        public RdkPropertiesPage() : base()
        {
            // Order matters: the page is stored under the current counter value before the shared
            // counter is raised, so each new page gets a new key.
            this.m_page_serial_number = DisplacementUI.rdk_displacement_page_sn;
            DisplacementUI.rdk_displacement_pages_list.Add(m_page_serial_number, this);

            DisplacementUI.rdk_displacement_page_sn++;
        }

        public override object PageControl
        {
            // Derived pages must override this and EnglishPageTitle; the base getters throw.
            get { throw new NotImplementedException(); }
        }
        public override string EnglishPageTitle
        {
            get { throw new NotImplementedException(); }
        }


        public virtual void UpdateDisplay()
        {

        }
        ~RdkPropertiesPage()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private  void Dispose(bool bDisposing)
        {
            // Reached from both Dispose and the finalizer, so the page leaves the shared list
            // either way.
            DisplacementUI.rdk_displacement_pages_list.Remove(m_page_serial_number);

        }
    }
}
