/*
 * Runs one render-content menu task from a breadcrumb context menu: the constructor stores the
 * task id and sets the menu text, enabled state and icon, and each click rebuilds the task list
 * from a fresh origin, runs the task with the matching id, then disposes the factory.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;
using Rhino.Render;
using RDK.DataSources;

#pragma warning disable 1591

namespace RDK.Controls
{
	class BreadCrumbContextMenuCommand : Command
	{
		Guid m_task_uuid; // The uuid of the menu task to run when clicked
		RenderContentKind m_kind = RenderContentKind.NONE;
		bool m_bOnItem = false;
		SubNodeCtrl m_breadcrumb = null;
		Bitmap m_ImgOut = null;
		Bitmap m_ImgIn = null;
		public BreadCrumbContextMenuCommand(Guid task_uuid, bool bOnItem, string menu_string, RenderContentKind kind, Bitmap img_out, Bitmap img_in, bool bEnabled, SubNodeCtrl breadcrumb)
		{
			m_task_uuid = task_uuid;
			m_kind = kind;
			m_bOnItem = bOnItem;
			m_breadcrumb = breadcrumb;
			MenuText = menu_string;
			Enabled = bEnabled;
			// Both images are made transparent, but only the outgoing image becomes the menu icon.
			if (img_in != null)
			{
				m_ImgIn = img_in;
				m_ImgIn.MakeTransparent();
			}
			if (img_out != null)
			{
				m_ImgOut = img_out;
				m_ImgOut.MakeTransparent();
				Image = m_ImgOut.ToEto();
			}

			if (m_ImgOut!=null)
			{
				Image = m_ImgOut.ToEto();
			}
		}
		protected override void OnExecuted(EventArgs e)
		{
			base.OnExecuted (e);

			// The same on-item flag selects the factory and filters Build, so the rebuilt list
			// matches the menu this command came from.
			MenuTaskOriginFactory factory = m_breadcrumb.GetTaskOriginFactory(m_bOnItem);
			MenuTaskCollection menu = new MenuTaskCollection();
			MenuTaskOrigin origin = factory.Origin();
			menu.Build(origin, m_bOnItem);
			for (int j = 0; j < menu.Count(); j++)
			{ // Loop over different menu items
				MenuTask plugin_menu_task = menu.Task(j);
				// Ids are compared as strings; only the first match runs, and if nothing matches,
				// the click does nothing.
				if (plugin_menu_task.Id().ToString().CompareTo(m_task_uuid.ToString()) == 0)
				{
					plugin_menu_task.UserExecute(origin);
					break;
				}
			} // Loop over different menu items

			// Disposed only after the task has run, since UserExecute still uses the origin from
			// this factory.
			factory.Dispose();
		}
	}
}
