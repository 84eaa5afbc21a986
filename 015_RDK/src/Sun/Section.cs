/*
 * Base class for the collapsible sections of the sun panel. The constructor hooks
 * ViewModelActivated so that activation binds the DataContext to the view model typed as a
 * SunViewModel. Dispose releases the section first and then disposes its view model.
 */
using System;
using Rhino.UI.Controls;


namespace RDK.Sun
{
    public abstract class Section : EtoCollapsibleSection3
    {
        protected int m_table_padding = 5;

        public Section() : base()
        {
            // The handler is virtual, so overrides in derived sections also run on activation.
            this.ViewModelActivated += OnViewModelActivated;
        }

        bool disposed = false;
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                // Captured before base.Dispose so the view model can still be disposed afterward;
                // the as-cast yields null when the view model is not IDisposable.
                var vm = this.ViewModel as IDisposable;
                base.Dispose(disposing);
                if (disposing && (vm != null))
                    vm.Dispose();
            }
        }
        #region virtuals

        /// <summary>
        /// Reads controller data and populates the UI fields.
        /// </summary>
        /// <param name="doc"></param>
        public virtual void DisplayData(Rhino.RhinoDoc doc)
        { }

        /// <summary>
        /// Enables/Disables Controls depending on the animate tickbox.
        /// </summary>
        public virtual void EnableDisableControls()
        { }

        #endregion

        #region Properties
        internal SunViewModel ViewModel
        {
            // Evaluates to null when the base view model is not a SunViewModel.
            get { return base.ViewModel as SunViewModel; }
            set { base.ViewModel = value; }
        }
        #endregion

        public virtual void OnViewModelActivated(object sender, EventArgs e)
        {
            this.DataContext = ViewModel;
        }
    }
}
