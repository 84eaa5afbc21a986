/*
 * Holds a glass material's Frost and IOR for the glass section, reading them from the content and
 * writing edits back to the selected contents. Frost is kept on a 0 to 100 scale: DisplayData
 * multiplies "clarity-amount" by 100 and UpdateDataSource divides by 100, so a stored 0.35 shows
 * as 35 and 35 writes back as 0.35. It also supplies the IOR preset menu and maps a chosen menu
 * command to an IOR value.
 */
using RDK;
using RDK.Controls;
using RDK.Utilities;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
	[Guid("06D31B9D-219B-4738-A51A-FCD6583F1009")]
	class RdkGlassMaterialViewModel : RdkSectionViewModel
	{
		double? m_frost;
		double? m_ior;

		public RDK.Controls.Menu Menu
		{
			get
			{
				// A new menu is built on every read; the result is null when no IOR menu data is
				// available.
				var irmd = GetData(DataSource.ProviderIds.IORMenuData) as RdkIORMenuData;

				if (irmd != null)
				{
					var menu = new RDK.Controls.Menu(null, "", true);
					irmd.BuildMenu(menu);
					return menu;
				}

				return null;
			}
		}

		public double? Frost
		{
			get => m_frost;
			set
			{
				// If either side is null, any difference raises a change, so null to null raises
				// nothing; otherwise a change is raised only when Equals4DigitPrecision reports
				// the values as different.
				if (value == null || m_frost == null)
				{
					if (m_frost != value)
					{
						m_frost = value;
						OnPropertyChanged("Frost");
					}
				}
				else if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_frost))
				{
					m_frost = value;
					OnPropertyChanged("Frost");
				}
			}
		}

		public double? IOR
		{
			get => m_ior;
			set
			{
				if (value == null || m_ior == null)
				{
					if (m_ior != value)
					{
						m_ior = value;
						OnPropertyChanged("IOR");
					}
				}
				else if (!RdkUtilities.Equals4DigitPrecision((double)value, (double)m_ior))
				{
					m_ior = value;
					OnPropertyChanged("IOR");
				}
			}
		}

		public RdkGlassMaterialViewModel() : base ()
		{
			m_type_id = ContentUuids.GlassMaterialType;
		}

		public void GetIOR(ushort cmd, ref double dIOR)
		{
			var irmd = GetData(DataSource.ProviderIds.IORMenuData) as RdkIORMenuData;

			if (irmd != null)
			{
				irmd.GetIORForCmd(cmd, ref dIOR);
			}
		}

		public override void DisplayData()
		{
			UnRegisterControlEvents();

			double k = 100;

			try
			{
				// If reading clarity-amount throws, IOR is not read either and both keep their
				// previous values.
				Frost = k * (double?)GetValue<double>("clarity-amount");
				IOR = (double?)GetValue<double>("ior");
			}
			catch
			{

			}
			finally
			{
				RegisterControlEvents();
			}
		}

		protected override void UpdateDataSource(String memberName)
		{
			RenderContentCollection iw = ContentSelectionForSetParamsWriter;
			Rhino.Render.RenderContent rc;
			ContentCollectionIterator rci = iw.Iterator();

			if (memberName.ToString().Equals("Frost"))
			{
				rc = rci.First();
				while (rc != null)
				{
					// Only contents of this material's type receive the parameter.
					if (rc.TypeId.Equals(m_type_id))
					{
						rc.SetParameter("clarity-amount", (Double)Frost / 100);
					}
					rc = rci.Next();
				}

				Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);

				if (rci != null)
					rci.Dispose();
			}
			if (memberName.ToString().Equals("IOR"))
			{
				rc = rci.First();
				while (rc != null)
				{
					if (rc.TypeId.CompareTo(m_type_id) == 0)
					{
						rc.SetParameter("ior", (Double)IOR);
					}
					rc = rci.Next();
				}
				Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);

				if (rci != null)
					rci.Dispose();
			}
		}
	}
}
