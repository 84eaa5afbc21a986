/*
 * Registers a "Licenses" page for the options dialog and keeps an observable list of licenses for
 * it. OptionsDialogPages creates the page and holds it in a static field. The page builds its
 * panel lazily and asks that panel to reload its list each time the page is activated.
 * LicenseCollection.Initialize rebuilds its entries from the current license status and leaves out
 * Rhino licenses that belong to a different version.
 */
using Commands.UI;
using Rhino.PlugIns;
using Rhino.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Commands.ViewModels
{
    class LicenseOptionsViewModel : ViewModel
    {
        class LicenseOptionsPage : OptionsDialogPage
        {
            LicenseOptionsPanel m_license_panel;
            Image m_page_image;

            public LicenseOptionsPage() : base("Licenses")
            {
            }

            public override string LocalPageTitle
            {
                get { return Localization.LocalizeString("Licenses", this, 33); }
            }

            public override object PageControl
            {
                get { return m_license_panel ?? (m_license_panel = new LicenseOptionsPanel()); }
            }

            public override void OnHelp()
            {
                RhinoHelp.Show("options/licenses.htm");
            }

            public override Image PageImage
            {
                get
                {
                    return m_page_image ?? (m_page_image = CommandsPlugIn.GetImage("licenses.png"));
                }
            }

            /// <summary>
            /// If the page is activated before PageControl has been read, there is no panel yet and
            /// nothing is reloaded. The result is true either way.
            /// </summary>
            public override bool OnActivate(bool active)
            {
                if (active)
                {
                    m_license_panel?.InitLicenseList();
                }

                return true;
            }
        }

        private LicenseCollection m_licenses;

        public LicenseCollection LicenseCollection
        {
            get { return m_licenses ?? (m_licenses = new LicenseCollection(this)); }
        }

        private static LicenseOptionsPage g_page;

        /// <summary>
        /// Each call creates a new page and replaces the one held in g_page.
        /// </summary>
        internal static void OptionsDialogPages(List<OptionsDialogPage> pages)
        {
            g_page = new LicenseOptionsPage();
            pages.Add(g_page);
        }
    }

    class LicenseCollection : ObservableCollection<License>
    {
        public LicenseOptionsViewModel Parent { get; private set; }

        public LicenseCollection(LicenseOptionsViewModel parent)
        {
            Parent = parent;
        }

        public void Initialize()
        {
            // Clearing first means a null status leaves the collection empty rather than holding
            // stale entries.
            Clear();
            var status = LicenseUtils.GetLicenseStatus();
            
            if (status == null)
                return;

            foreach (var l in status)
            {
                // Titles are compared in lower case, so any capitalisation of the "rhino " or
                // "rhinoceros " prefix matches. Such entries are kept only when their product id
                // equals this version's license GUID. Entries for every other product are added.
                if ((l.LicenseTitle.ToLower().StartsWith("rhino ")
                || l.LicenseTitle.ToLower().StartsWith("rhinoceros "))
                && l.ProductId != RhinoBuildConstants.LICENSE_GUID_THIS_VERSION)
                    continue;

                Add(new License(this, l));
            }
        }
    }
}
