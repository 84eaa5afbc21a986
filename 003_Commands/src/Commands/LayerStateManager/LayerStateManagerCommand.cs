using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

#if RHINO_SDK
using Rhino.PlugIns;
using Rhino.Display;
using Rhino.Geometry;
#endif
namespace Commands.Commands.LayerStateManager
{
    public class LayerStateManagerCommand : Command
    {
        public LayerStateManagerCommand()
        {
            Instance = this;
            var image = Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.LayerStateManagerIco);
            Panels.RegisterPanel(PlugIn, typeof(LayerStatePanel), Localization.LocalizeString("Layer States", 1616), image, PanelType.PerDoc);
        }

        public static LayerStateManagerCommand Instance { get; private set; }

        public override string EnglishName => LOC.COMMANDNAME("LayerStateManager");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (doc is null)
            {
                return Result.Failure;
            }
            if (mode == RunMode.Interactive)
            {
                Panels.OpenPanel(LayerStatePanel.PanelId);
                return Result.Success;
            }

            var panelId = LayerStatePanel.PanelId;
            var boolStringPairs = new List<LocalizeStringPair>
            {
                Localization.LocalizeCommandOptionValue("Yes", 1653),
                Localization.LocalizeCommandOptionValue("No", 1654),
                Localization.LocalizeCommandOptionValue("Toggle", 1655)
            };

            var go = new GetOption();
            go.SetCommandPrompt(Localization.LocalizeString("Choose layer state option", 1617));
            go.AcceptNothing(true);
            while (true)
            {
                go.ClearCommandOptions();
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.List), 1634));
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.Save), 1635));
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.Restore), 1636));
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.Delete), 1637));
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.Rename), 1638));
                go.AddOption(Localization.LocalizeCommandOptionName(nameof(CommandOption.Import), 1639));
                var isOpen = Panels.IsPanelVisible(panelId);
                var visibleValue = isOpen ? 0 : 1;
                go.AddOptionList(Localization.LocalizeCommandOptionName(nameof(CommandOption.Visible), 1640), boolStringPairs, visibleValue);

                var res = go.Get();

                if (res != GetResult.Option)
                {
                    if (res == GetResult.Nothing)
                    {
                        return Result.Success;
                    }

                    return Result.Cancel;
                }

                var opt = go.Option();
                if (opt is null ||
                    !Enum.IsDefined(typeof(CommandOption), opt.Index))
                {
                    return Result.Failure;
                }

                var rc = Result.Success;

                // Check 'Visible' option first - it's an option list
                if ((CommandOption)opt.Index == CommandOption.Visible)
                {
                    switch (opt.CurrentListOptionIndex)
                    {
                        case 0: // Yes, Visible
                            Panels.OpenPanel(panelId);
                            break;
                        case 1: // No, No Visible
                            Panels.ClosePanel(panelId);
                            break;
                        case 2: // Toggle, Visible
                            if (isOpen)
                            {
                                Panels.ClosePanel(panelId);
                            }
                            else
                            {
                                Panels.OpenPanel(panelId);
                            }
                            break;
                    }
                    continue;
                }

                var co = (CommandOption)opt.Index;
                switch (co)
                {
                    case CommandOption.List:
                        rc = RunListOption(doc);
                        break;
                    case CommandOption.Save:
                        rc = RunSaveOption(doc);
                        break;
                    case CommandOption.Restore:
                        rc = RunRestoreOption(doc);
                        break;
                    case CommandOption.Delete:
                        rc = RunDeleteOption(doc);
                        break;
                    case CommandOption.Rename:
                        rc = RunRenameOption(doc);
                        break;
                    case CommandOption.Import:
                        rc = RunImportOption(doc);
                        break;
                    default:
                        rc = Result.Cancel;
                        break;
                }

                if (rc == Result.Cancel)
                {
                    return rc;
                }
            }
        }

        enum CommandOption
        {
            List = 1,
            Save,
            Restore,
            Delete,
            Rename,
            Import,
            Visible
        }

        Result RunListOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;

            if (doc.NamedLayerStates.Count > 0)
            {
                var names = doc.NamedLayerStates.Names.ToList();
                names.Sort();
                foreach (var name in names)
                {
                    RhinoApp.WriteLine(name);
                }
            }

            return Result.Success;
        }

        Result RunSaveOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;

            var gs = new GetString();
            gs.SetCommandPrompt(Localization.LocalizeString("Name for the new layer state", 1618));
            gs.SetDefaultString(LayerStateHelpers.GetUnusedLayerStateName(doc));
            gs.Get();
            if (gs.CommandResult() != Result.Success)
            {
                return gs.CommandResult();
            }

            var name = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Result.Nothing;
            }

            if (!ModelComponent.IsValidComponentName(name))
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified is not valid.", 1619));
                return Result.Nothing;
            }

            var viewportId = LayerStateHelpers.ActiveViewportId(doc);
            doc.NamedLayerStates.Save(name, viewportId);
            return Result.Success;
        }

        Result RunRestoreOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;

            var viewportId = LayerStateHelpers.ActiveViewportId(doc);

            var properties = LayerStateHelpers.GetLayerProperties(doc, nameof(RestoreLayerProperties));
            var currentLayer = properties.HasFlag(RestoreLayerProperties.Current);
            var visible = properties.HasFlag(RestoreLayerProperties.Visible);
            var locked = properties.HasFlag(RestoreLayerProperties.Locked);
            var color = properties.HasFlag(RestoreLayerProperties.Color);
            var linetype = properties.HasFlag(RestoreLayerProperties.Linetype);
            var material = properties.HasFlag(RestoreLayerProperties.RenderMaterial);
            var printColor = properties.HasFlag(RestoreLayerProperties.PrintColor);
            var printWidth = properties.HasFlag(RestoreLayerProperties.PrintWidth);
            var viewportVisible = properties.HasFlag(RestoreLayerProperties.ViewportVisible);
            var viewportColor = properties.HasFlag(RestoreLayerProperties.ViewportColor);
            var viewportPrintColor = properties.HasFlag(RestoreLayerProperties.ViewportPrintColor);
            var viewportPrintWidth = properties.HasFlag(RestoreLayerProperties.ViewportPrintWidth);

            var oCurrentLayer = new OptionToggle(currentLayer, Localization.LocalizeCommandOptionValue("No", 1656), Localization.LocalizeCommandOptionValue("Yes", 1657));
            var oVisible = new OptionToggle(visible, Localization.LocalizeCommandOptionValue("No", 1658), Localization.LocalizeCommandOptionValue("Yes", 1659));
            var oLocked = new OptionToggle(locked, Localization.LocalizeCommandOptionValue("No", 1660), Localization.LocalizeCommandOptionValue("Yes", 1661));
            var oColor = new OptionToggle(color, Localization.LocalizeCommandOptionValue("No", 1662), Localization.LocalizeCommandOptionValue("Yes", 1663));
            var oLinetype = new OptionToggle(linetype, Localization.LocalizeCommandOptionValue("No", 1664), Localization.LocalizeCommandOptionValue("Yes", 1665));
            var oMaterial = new OptionToggle(material, Localization.LocalizeCommandOptionValue("No", 1666), Localization.LocalizeCommandOptionValue("Yes", 1667));
            var oPrintColor = new OptionToggle(printColor, Localization.LocalizeCommandOptionValue("No", 1668), Localization.LocalizeCommandOptionValue("Yes", 1669));
            var oPrintWidth = new OptionToggle(printWidth, Localization.LocalizeCommandOptionValue("No", 1670), Localization.LocalizeCommandOptionValue("Yes", 1671));
            var oViewportVisible = new OptionToggle(viewportVisible, Localization.LocalizeCommandOptionValue("No", 1672), Localization.LocalizeCommandOptionValue("Yes", 1673));
            var oViewportColor = new OptionToggle(viewportColor, Localization.LocalizeCommandOptionValue("No", 1674), Localization.LocalizeCommandOptionValue("Yes", 1675));
            var oViewportPrintColor = new OptionToggle(viewportPrintColor, Localization.LocalizeCommandOptionValue("No", 1676), Localization.LocalizeCommandOptionValue("Yes", 1677));
            var oViewportPrintWidth = new OptionToggle(viewportPrintWidth, Localization.LocalizeCommandOptionValue("No", 1678), Localization.LocalizeCommandOptionValue("Yes", 1679));

            var gs = new GetString();
            gs.SetCommandPrompt(Localization.LocalizeString("Layer state to restore", 1620));
            gs.AcceptNothing(true);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.Current), 1641), ref oCurrentLayer);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.Visible), 1642), ref oVisible);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.Locked), 1643), ref oLocked);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.Color), 1644), ref oColor);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.Linetype), 1645), ref oLinetype);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName("Material", 1646), ref oMaterial);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.PrintColor), 1647), ref oPrintColor);
            gs.AddOptionToggle(Localization.LocalizeCommandOptionName(nameof(RestoreLayerProperties.PrintWidth), 1648), ref oPrintWidth);
            if (Guid.Empty != viewportId)
            {
                gs.AddOptionToggle(Localization.LocalizeCommandOptionName("VpVisible", 1649), ref oViewportVisible);
                gs.AddOptionToggle(Localization.LocalizeCommandOptionName("VpColor", 1650), ref oViewportColor);
                gs.AddOptionToggle(Localization.LocalizeCommandOptionName("VpPrintColor", 1651), ref oViewportPrintColor);
                gs.AddOptionToggle(Localization.LocalizeCommandOptionName("VpPrintWidth", 1652), ref oViewportPrintWidth);
            }

            GetResult res = GetResult.Cancel;
            do
            {
                res = gs.Get();
            } while (res == GetResult.Option);

            if (res == GetResult.Nothing)
            {
                return Result.Nothing;
            }

            if (res != GetResult.String)
            {
                return Result.Cancel;
            }

            var name = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Result.Nothing;
            }

            if (doc.NamedLayerStates.FindName(name) < 0)
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified does not exist.", 1621));
                return Result.Nothing;
            }

            // Reset and do bit arithmetic below.
            properties = RestoreLayerProperties.All;
            if (oCurrentLayer.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.Current);
            }
            if (oVisible.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.Visible);
            }
            if (oLocked.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.Locked);
            }
            if (oColor.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.Color);
            }
            if (oLinetype.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.Linetype);
            }
            if (oMaterial.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.RenderMaterial);
            }
            if (oPrintColor.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.PrintColor);
            }
            if (oPrintWidth.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.PrintWidth);
            }
            if (oViewportVisible.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.ViewportVisible);
            }
            if (oViewportColor.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.ViewportColor);
            }
            if (oViewportPrintColor.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.ViewportPrintColor);
            }
            if (oViewportPrintWidth.CurrentValue == false)
            {
                properties &= unchecked(~RestoreLayerProperties.ViewportPrintWidth);
            }

            doc.NamedLayerStates.Restore(name, properties, viewportId);
            doc.Views.Redraw();
            
            LayerStateHelpers.SetLayerProperties(doc, nameof(RestoreLayerProperties), properties);

            return Result.Success;
        }

        Result RunDeleteOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;

            var gs = new GetString();
            gs.SetCommandPrompt(Localization.LocalizeString("Layer state to delete", 1622));
            gs.AcceptNothing(true);
            gs.Get();
            if (gs.CommandResult() != Result.Success)
            {
                return gs.CommandResult();
            }

            var name = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Result.Nothing;
            }

            if (doc.NamedLayerStates.FindName(name) < 0)
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified does not exist.", 1623));
                return Result.Nothing;
            }

            doc.NamedLayerStates.Delete(name);
            return Result.Success;
        }

        Result RunRenameOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;
            var gs = new GetString();

            gs.SetCommandPrompt(Localization.LocalizeString("Layer state to rename", 1624));
            gs.AcceptNothing(true);
            gs.Get();
            if (gs.CommandResult() != Result.Success)
            {
                return gs.CommandResult();
            }

            var oldName = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(oldName))
            {
                return Result.Nothing;
            }

            if (doc.NamedLayerStates.FindName(oldName) < 0)
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified does not exist.", 1625));
                return Result.Nothing;
            }

            gs.SetCommandPrompt(Localization.LocalizeString("New name", 1626));
            gs.Get();
            if (gs.CommandResult() != Result.Success)
            {
                return gs.CommandResult();
            }

            var newName = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(newName))
            {
                return Result.Nothing;
            }

            if (!ModelComponent.IsValidComponentName(newName))
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified is not valid.", 1627));
                return Result.Nothing;
            }

            if (doc.NamedLayerStates.FindName(newName) >= 0)
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The layer state name you specified already exists.", 1628));
                return Result.Nothing;
            }

            doc.NamedLayerStates.Rename(oldName, newName);
            return Result.Success;
        }

        Result RunImportOption(RhinoDoc doc)
        {
            if (doc is null) return Result.Cancel;

            var gs = new GetString();
            gs.SetCommandPrompt(Localization.LocalizeString("Name of file to import", 1629));
            gs.AcceptNothing(true);
            gs.Get();
            if (gs.CommandResult() != Result.Success)
            {
                return gs.CommandResult();
            }

            var name = gs.StringResult().Trim();
            if (string.IsNullOrEmpty(name))
            {
                return Result.Nothing;
            }

            if (!File.Exists(name))
            {
                RhinoApp.WriteLine(Localization.LocalizeString("The specified file does not exist.", 1630));
                return Result.Nothing;
            }

            var count = doc.NamedLayerStates.Import(name);

            string message = null;
            if (count == 0)
            {
                message = Localization.LocalizeString("0 layer states imported.", 1631);
            }
            else if (count == 1)
            {
                message = Localization.LocalizeString("1 layer state imported.", 1632);
            }
            else if (count > 1)
            {
                message = string.Format(Localization.LocalizeString("{0} layer states imported.", 1633), count);
            }

            RhinoApp.WriteLine(message);
            return Result.Success;
        }
    }
}
