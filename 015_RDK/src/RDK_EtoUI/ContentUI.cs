/*
 * Keeps a static registry of Eto controls for content editors: an outer map keyed by editor id,
 * and inside it a map from control id to control. AddEtoControl is the entry point. It reads named
 * parameters and resolves each request to one of three things: a control already listed in
 * UIContentList under the native pointer, an Eto wrapper around a native window handle obtained
 * through a named host callback, or a centred placeholder label. GetControl and RemoveControl then
 * look controls up by the same id pair. Callers of GetControl always get a control back, because a
 * placeholder is returned on a miss.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;

namespace RDK_EtoUI
{
   public class ContentUI
   {
      /// <summary>
      /// Filled outside this class and used by AddEtoControl to match a native pointer to a control
      /// that already exists, so the window-handle lookup is not needed.
      /// </summary>
      public static Dictionary<IntPtr, Control> UIContentList { get; } = new Dictionary<IntPtr, Control>();

      private static Dictionary<Guid, Control> EtoControlList { get; } = new Dictionary<Guid, Control>();

      /// <summary>
      /// Outer key is the editor id; inner key is the control id. An inner map is created the first
      /// time an editor id is seen.
      /// </summary>
      private static Dictionary<Guid, Dictionary<Guid, Control>> EtoEditorList { get; } = new Dictionary<Guid, Dictionary<Guid, Control>>(); 

      /// <summary>
      /// Wraps the native window through the platform service before storing it. A control id that
      /// is already present under the same editor makes Dictionary.Add throw.
      /// </summary>
      public static void AddControlHwnd(Guid uuid, Guid editor_uuid, IntPtr hwnd)
      {
         var eto_control = Rhino.UI.Runtime.PlatformServiceProvider.Service.ToEtoControl(hwnd);

         if( EtoEditorList.TryGetValue(editor_uuid, out var controls) &&
                controls != null)
         {
            controls.Add(uuid, eto_control);
         }
         else
         {
            // Registers an empty inner map for a new editor and then fetches it back, so that the
            // same Add path stores the control.
            EtoEditorList.Add(editor_uuid, new Dictionary<Guid, Control>());
            if(EtoEditorList.TryGetValue(editor_uuid, out var editor_controls) &&
                    editor_controls != null)
            {
               editor_controls.Add(uuid, eto_control);
            }
         }
      }

      /// <summary>
      /// Same storage rules as AddControlHwnd, except that the control is stored as given, with no
      /// wrapping.
      /// </summary>
      public static void AddControlEto(Guid uuid, Guid editor_uuid, Control eto_control)
      {
         if( EtoEditorList.TryGetValue(editor_uuid, out var controls) &&
                controls != null)
         {
            controls.Add(uuid, eto_control);
         }
         else
         {
            EtoEditorList.Add(editor_uuid, new Dictionary<Guid, Control>());
            if(EtoEditorList.TryGetValue(editor_uuid, out var editor_controls) &&
                    editor_controls != null)
            {
               editor_controls.Add(uuid, eto_control);
            }
         }
      }

      /// <summary>
      /// Returns the removed control. It returns null when the editor is unknown or when the
      /// control id is not in that editor, since TryGetValue leaves retVal null in that case.
      /// </summary>
      public static Control RemoveControl(Guid uuid, Guid editor_uuid)
      {
         if(EtoEditorList.TryGetValue(editor_uuid, out var controls) &&
                controls != null)
         {
            controls.TryGetValue(uuid, out var retVal);
            controls.Remove(uuid);
            return retVal;
         }
         return null;
      }

      /// <summary>
      /// Never returns null. An unknown editor, an unknown control, or a null stored entry all fall
      /// through to a new placeholder built by EmptyControl.
      /// </summary>
      public static Control GetControl(Guid uuid, Guid editor_uuid)
      {
         if(EtoEditorList.TryGetValue(editor_uuid, out var controls) &&
                controls != null &&
                controls.TryGetValue(uuid, out var found) &&
                found != null)
         {
            return found;
         }

         string text = "";
         return EmptyControl(text);
      }

      static Control EmptyControl(string text)
      {
         // The null rows above and below take up the spare vertical space, which centres the
         // label. The true argument on the cell lets the label stretch across the width, so word
         // wrap and centred text take effect.
         var layout = new TableLayout
         {
            Padding = 0,
            Spacing = Size.Empty
         };
         layout.Rows.Add(null);
         layout.Rows.Add(new TableRow(new TableCell(new StaticAlignedLabel { Text = text, Wrap = WrapMode.Word, TextAlignment = TextAlignment.Center }, true)));
         layout.Rows.Add(null);
         return layout;
      }

      /// <summary>
      /// Does nothing unless all three of "id", "editor_id" and "pointer" can be read.
      /// </summary>
      internal static void AddEtoControl(object sender, NamedParametersEventArgs args)
      {
         if (args.TryGetGuid("id", out var uuid) &&
                args.TryGetGuid("editor_id", out var editor_uuid) &&
                args.TryGetUnmangedPointer("pointer", out var p))
         {
            if(UIContentList.TryGetValue(p, out var control))
            {
               AddControlEto(uuid, editor_uuid, control);
            }
            else if(args.TryGetBool("isCoreContent", out bool core_content) & core_content)
            {
               string msg = "*error* Core content control";
               AddControlEto(uuid, editor_uuid, EmptyControl(msg));
            }
            else if(args.TryGetBool("isDotNet", out bool dot_net) & dot_net)
            {
               var msg = "*error* Managed control goes here";
               AddControlEto(uuid, editor_uuid, EmptyControl(msg));
            }
            else
            {
               // The callback is expected to write an "hwnd" entry into the same args object. That
               // entry is read on the next line.
               HostUtils.ExecuteNamedCallback("ContentUI.WindowHandleFromId", args);
               if(args.TryGetWindowHandle("hwnd", out IntPtr hwnd))
               {
                  AddControlHwnd(uuid, editor_uuid, hwnd);
               }
               else
               {
                  string msg = "*error* Check to see if this is a standard Eto based control";
                  AddControlEto(uuid, editor_uuid, EmptyControl(msg));
               }
            }
         }
      }

   }
}
