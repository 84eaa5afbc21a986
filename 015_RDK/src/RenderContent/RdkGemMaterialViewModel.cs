/*
 * Holds the gem material's type string for the gem section and writes it back to the selected
 * contents. DisplayData reads the content's "type" parameter into Type; UpdateDataSource, given
 * "Type", sets that parameter on each selected gem material inside one undo helper and commits.
 */
using RDK;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;
using Rhino.Render.DataSources;
using RDK.Controls;

namespace RDK.RenderContent
{
	[Guid("BC5D91AE-E453-4296-AA27-91B70B5EC537")]
	class RdkGemMaterialViewModel : RdkSectionViewModel
	{
		String m_type;

		public String Type
		{
			get => m_type;
			set
			{
				// With both strings set, they are compared by value; otherwise a change is raised
				// only when exactly one is null, so null to null raises nothing.
				if (m_type != null && value != null)
				{
					if (!m_type.Equals(value))
					{
						m_type = value;
						OnPropertyChanged("Type");
					}
				}
				else if (m_type != value)
				{
					m_type = value;
					OnPropertyChanged("Type");
				}
			}
		}

		public RdkGemMaterialViewModel() : base ()
		{
			m_type_id = ContentUuids.GemMaterialType;
		}

		public override void DisplayData()
		{
			UnRegisterControlEvents();

			try
			{
				// A failed read is swallowed and Type keeps its previous value; events are
				// re-registered in finally either way.
				Type = (String)GetValue<String>("type");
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

			if (memberName.ToString().CompareTo("Type") == 0)
			{
				rc = rci.First();

				using (NewUndoHelper(Localization.LocalizeString("Gem Material type changed", 2094)))
				{
					while (rc != null)
					{
						// Contents of other types in the selection are skipped.
						if (rc.TypeId.Equals(m_type_id))
						{
							rc.SetParameter("type", Type);
						}
						rc = rci.Next();
					}

					Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams);
				}

				if (rci != null)
					rci.Dispose();
			}
		}
	}
}
