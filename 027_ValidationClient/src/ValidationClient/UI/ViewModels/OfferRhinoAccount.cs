using System.Collections.Generic;
using Rhino;
using Rhino.Resources;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
#if SERVER
using ValidationServer.UI;
#else
using ValidationClient.UI;
#endif

namespace ValidationClient.UI.ViewModels
{
  class OfferRhinoAccount : BaseValidationStep
  {
    private Eto.Forms.Control m_content;
    List<string> m_parts = new List<string>();

    public OfferRhinoAccount(LicenseUiModel uiModel) : base(uiModel)
    {
      // EN: "License Location"
      Title = Localization.LocalizeString("License Location", 471);
      BackButtonText = DefaultBackButtonText;
    }

    public override Eto.Forms.Control GetMainContent()
    {
      if(m_content == null)
      {
        m_content = new OfferRhinoAccountView(this);
      }

      return m_content;
    }
  }
}
