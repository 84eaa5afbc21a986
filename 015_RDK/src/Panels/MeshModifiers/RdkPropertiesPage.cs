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

        // The kind of page, for pages made as one (the curve piping page); and what every mesh modifier page
        // shares: the timer that settles a burst of changes into one refresh, and running its command scripted.
        public enum RdkPageType
        {
            MeshModifierPage,
        }

        public RdkPropertiesPage(RdkPageType type) : this()
        {
        }

        protected readonly Eto.Forms.UITimer m_timer = new Eto.Forms.UITimer { Interval = 0.1 };

        protected Rhino.Commands.Result LookUpAndRunCommand(string englishName, uint docRuntimeSerialNumber, Rhino.Commands.RunMode mode) =>
            Rhino.RhinoApp.RunScript(docRuntimeSerialNumber, (mode == Rhino.Commands.RunMode.Scripted ? "-_" : "_") + englishName, false) ? Rhino.Commands.Result.Success : Rhino.Commands.Result.Failure;

        public override object PageControl
        {
            // Derived pages must override this and EnglishPageTitle; the base getters throw.
            get { throw new NotImplementedException(); }
        }
        public override string EnglishPageTitle
        {
            get { throw new NotImplementedException(); }
        }


        // The panel a page shows: each page makes its own.
        protected virtual RdkPropertiesPanel NewPanel() => null;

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
