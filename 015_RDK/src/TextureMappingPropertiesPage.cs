/*
 * Provides the Texture Mapping object-properties page. The host calls ShouldDisplay and UpdatePage
 * with the current selection; each resets m_sn_objects and fills it with runtime serial numbers of
 * the objects this page handles. The cached panel from PageControl then receives the document and
 * those numbers through DisplayData. UpdateDisplay defers the same refresh to the UI thread,
 * OnActivate refreshes when the page becomes active, and RunScript passes the qualifying objects
 * to a native scripted form of the page. ShouldDisplay, UpdatePage and OnActivate do nothing
 * unless RdkEtoUiEnableCommand.Instance.Use is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.Display;
using RDK_EtoUI;

namespace RDK
{
	namespace Panels
	{
		namespace TextureMappingPropertiesPage
		{
			public class TextureMappingPropertiesPage : RdkPropertiesPage
			{
				public TextureMappingPropertiesPage()
					: base(RdkPropertiesPage.RdkPageType.Normal)
				{
				}

				public override string EnglishPageTitle
				{
					get { return "Texture Mapping"; }
				}

				public override string LocalPageTitle
				{
					get { return Localization.LocalizeString("Texture Mapping", m_assembly, 1428); }
				}

				public override int Index
				{
					get { return 232; }
				}
				
				public override string PageIconEmbeddedResourceString
				{
					get { return Rhino.Resources.ResourceIds.PropTexturemappingIco; }
				}

				public override Icon PageIcon(Size sizeInPixels)
				{
					return Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
				}

				public override PropertyPageType PageType
				{
					get { return (PropertyPageType)9; }
				}

				public override ObjectType SupportedTypes
				{
					get { return ObjectType.AnyObject; } // но потом проверим, возможно нам подходят не все объекты
				}

				public sealed override object PageControl
				{
					// The panel is created through NewPanel on first access and cached in m_page,
					// which the other methods null-check before use.
					get { return TextureMappingSection ?? (TextureMappingSection = NewPanel()); }
				}

				private RdkPropertiesPanel TextureMappingSection
				{
					get { return m_page; }
					set { m_page = value; }
				}

				protected override RdkPropertiesPanel NewPanel()
				{
					return new RDK.Panels.TextureMappingPropertiesPage.TextureMappingSection(this);
				}

				private void OnUpdateDisplay()
				{
					if (m_doc != null && m_sn_objects != null && m_page != null)
						m_page.DisplayData(m_doc, m_sn_objects);
				}

				public override void UpdateDisplay() 
				{
					base.UpdateDisplay();
					// Queued with AsyncInvoke so the refresh runs later on the UI thread.
					// OnUpdateDisplay therefore checks the document, the list and the panel again
					// at that time.
					Eto.Forms.Application.Instance.AsyncInvoke(() => OnUpdateDisplay());
				}
				
				public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
				{
					if (!RdkEtoUiEnableCommand.Instance.Use)
						return false;
					
					m_doc = e.Document;

					if(m_doc == null)
						return false;

					// Each call gets a fresh list because CheckIfObjectsAreOfInterest only
					// appends. The page is shown only if at least one selected object qualifies.
					m_sn_objects = new List<uint>();

					return CheckIfObjectsAreOfInterest(e.Objects, ref m_sn_objects);
				}

				public override void UpdatePage(ObjectPropertiesPageEventArgs e)
				{
					if(!RdkEtoUiEnableCommand.Instance.Use)
						return;

					if (m_page == null)
						return;

					m_doc = e.Document;

					if (m_doc == null)
						return;

					m_sn_objects = new List<uint>();

					// If nothing qualifies, the panel keeps its previous data, though m_sn_objects
					// has already been reset to an empty list.
					if (!CheckIfObjectsAreOfInterest(e.Objects, ref m_sn_objects))
						return;

					m_page.DisplayData(m_doc, m_sn_objects);
				}

				public override bool OnActivate(bool active)
				{
					if (!RdkEtoUiEnableCommand.Instance.Use)
						return false;

					if(m_page == null)
						return false;

					m_active = active;
					// Data is pushed only on activation, but PageOpening is told about both
					// activation and deactivation.
					if (m_active)
						m_page.DisplayData(m_doc, m_sn_objects);

					m_page.PageOpening(m_active);
					return true;
				}

				/// <summary>
				/// Appends the runtime serial number of each qualifying object and returns true
				/// when the list is non-empty; a null array returns false. Example: for a mesh and
				/// a curve the native check rejects, one number is added and the result is true.
				/// The default branch reads m_doc, so m_doc must already be set.
				/// </summary>
				bool CheckIfObjectsAreOfInterest(RhinoObject[] objects, ref List<uint> out_objects)
				{
					if (objects == null)
					{
						return false;
					}

					foreach (RhinoObject ro in objects)
					{
						switch(ro.ObjectType)
						{
							case ObjectType.Surface:
							case ObjectType.Mesh:
							case ObjectType.SubD:
							case ObjectType.Brep:
							case ObjectType.Extrusion:
								out_objects.Add(ro.RuntimeSerialNumber);
								continue;

							case ObjectType.InstanceReference:
								// An instance reference is added only when it is not an
								// InstanceObject; when the cast succeeds, the object is skipped.
								InstanceObject io = ro as InstanceObject;
								if (io != null)
									continue;

								out_objects.Add(ro.RuntimeSerialNumber);
								continue;

							case ObjectType.Phantom:
								// A phantom counts only when native code identifies it as a
								// mapping widget.
								if (!UnsafeNativeMethods.RdkIsMappingWidget(ro.ConstPointer()))
									continue;
								out_objects.Add(ro.RuntimeSerialNumber);
								continue;

							default:
								if (UnsafeNativeMethods.RdkIsCustomRenderMeshForObject(ro.ConstPointer(), m_doc.RuntimeSerialNumber))
									out_objects.Add(ro.RuntimeSerialNumber);
								continue;
						}
					}

					return out_objects.Count > 0; //true if our page has something to do with objects
				}

				/// <summary>
				/// Applies the same filter but collects the objects themselves, for RunScript. Here
				/// SubD objects are not listed, so they go through the default native check.
				/// </summary>
				bool CheckIfObjectsAreOfInterest(RhinoObject[] objects, ref List<RhinoObject> out_objects)
				{
					if (objects == null)
					{
						return false;
					}

					foreach (RhinoObject ro in objects) 
					{
						switch(ro.ObjectType)
						{
							case ObjectType.Mesh:
							case ObjectType.Brep:
							case ObjectType.Surface:
							case ObjectType.Extrusion:
								out_objects.Add(ro);
								continue;

							case ObjectType.InstanceReference:
								InstanceObject io = ro as InstanceObject;
								if (io != null)
									continue;

								out_objects.Add(ro);
								continue;

							case ObjectType.Phantom:
								if (!UnsafeNativeMethods.RdkIsMappingWidget(ro.ConstPointer()))
									continue;
								out_objects.Add(ro);
								continue;

							default:
								if (UnsafeNativeMethods.RdkIsCustomRenderMeshForObject(ro.ConstPointer(), m_doc.RuntimeSerialNumber))
									out_objects.Add(ro);
								continue;
						}
					}

					return out_objects.Count > 0; //true if our page has something to do with objects
				}

			    public override Result RunScript(ObjectPropertiesPageEventArgs e)
				{
					List<RhinoObject> roa = new List<RhinoObject>();

					if (e.Objects == null)
						return Result.Failure;

					if (!CheckIfObjectsAreOfInterest(e.Objects, ref roa))
						return Result.Failure;

					// The objects are wrapped in a native-backed array so its pointer can be
					// passed to the native routine, whose int result is cast directly to Result.
					InternalRhinoObjectArray rhino_object_array = new InternalRhinoObjectArray(roa);

					IntPtr pIRhinoObjectArray = rhino_object_array.NonConstPointer();

					int retval = UnsafeNativeMethods.RdkScriptObjectTextureMappingProperties(pIRhinoObjectArray);

					return (Result)retval;
				}

				protected override void Dispose(bool bDisposing)
				{
					// Releases the panel through CleanUp, but only if the panel was created.
					if (m_page != null)
						m_page.CleanUp();
				}

                readonly Assembly m_assembly = typeof(TextureMappingPropertiesPage).Assembly;

                private RdkPropertiesPanel m_page = null;
				private RhinoDoc m_doc;
				private bool m_active;
				List<uint> m_sn_objects;
				uint[] m_selected_serial_numbers = new uint[0];
			}
		}
	}
}
