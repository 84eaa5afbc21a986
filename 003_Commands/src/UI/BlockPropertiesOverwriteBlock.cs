/*
 * Asks the user whether to redefine an existing block, keep both blocks, or cancel, when a block
 * being inserted has the same name as one already in the document. The constructor reads the
 * document once to find a free replacement name and to count existing references. ShowDialog then
 * builds a private panel from those values and shows it modally. It turns the checked radio button
 * into a Mode, which it both stores and returns.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.UI
{
  class BlockPropertiesOverwriteBlock
  {
    public enum OverwriteMode
    {
      Redefine,
      KeepBoth,
      Cancel
    }

    public BlockPropertiesOverwriteBlock(InsertInstanceOptions options)
    {
      Options = options;
      // Computed up front so the panel can show the exact name the inserted block would get if the
      // user chooses to keep both.
      NewBlockName = options.Document.InstanceDefinitions.GetUnusedInstanceDefinitionName(options.BlockName);

      var idef = options.Document.InstanceDefinitions.Find(options.BlockName);
      // Stays -1 when no definition with this name is found; the panel treats any value below 1 as
      // having no instances.
      InstanceCount = idef?.GetReferences(1).Length ?? -1;
    }

    public OverwriteMode ShowDialog(Control parent)
    {
      var panel = new OverwritePanel(Options.BlockName, NewBlockName, InstanceCount);
      var dialog = new CommandDialog
      {
        Title = Localization.LocalizeString("Redefine Block", 034),
        Padding = 10,
        Content = panel
      };

      Mode = OverwriteMode.Cancel;
      Result result = dialog.ShowModal(parent);
      // Closing the dialog any way other than with a successful result yields Cancel, whichever
      // radio button was checked.
      if (result != Result.Success)
      {
        Mode = OverwriteMode.Cancel;
        return Mode;
      }

      if (panel.RedefineRadioButton.Checked)
      {
        Mode = OverwriteMode.Redefine;
      }
      else if (panel.KeepBothRadioButton.Checked)
      {
        Mode = OverwriteMode.KeepBoth;
      }
      else
      {
        Mode = OverwriteMode.Cancel;
      }

      return Mode;
    }

    public OverwriteMode Mode { get; private set; }
    public string NewBlockName { get; }
    public int InstanceCount { get; } = -1;
    private InsertInstanceOptions Options { get; }

    private class OverwritePanel : Panel
    {
      private readonly Font m_small_font;
      public OverwritePanel(string blockName, string newBlockName, int instanceCount)
      {
        var label = new Label
        {
          Text = string.Format(Localization.LocalizeString("The block name \"{0}\" is already in use in this document.  Would you like to redefine the existing block?", 173), blockName),
          Wrap = WrapMode.Word
        };
        var font = label.Font;
        if (font != null)
        {
          m_small_font = new Font(font.Family, font.Size * 0.8f, font.FontStyle, font.FontDecoration);
        }
        // Picks one of three messages by count. Below 1, including -1 for a missing definition,
        // says there are none; exactly 1 says one; otherwise the number is shown, so a count of 3
        // reads "There are 3 instances".
        var instanceLabel = new Label
        {
          Text = (instanceCount < 1) ? string.Format(Localization.LocalizeString("There are no current instances of \"{0}\" in this document.", 174), blockName) :
          ((instanceCount == 1) ? string.Format(Localization.LocalizeString("There is one instance of \"{0}\" in this document.", 175), blockName) :
          string.Format(Localization.LocalizeString("There are {0} instances of \"{1}\" in this document.", 176), instanceCount, blockName))
        };

        // RedefineRadioButton is still null when this runs, so this button starts a new group. It
        // must be assigned before KeepBothRadioButton is created, so that the second button joins
        // the same group and the two stay mutually exclusive.
        RedefineRadioButton = NewRadioButton(Localization.LocalizeString("Redefine block", 203));
        RedefineRadioButton.Checked = true;
        var redefineLayout = NewRadioWithLabel(RedefineRadioButton, Localization.LocalizeString("All instances of this block will be updated.", 447));

        KeepBothRadioButton = NewRadioButton(Localization.LocalizeString("Keep both blocks", 448));
        var keepLayout = NewRadioWithLabel(KeepBothRadioButton, string.Format(Localization.LocalizeString("The block you are inserting will be renamed \"{0}\".", 498), newBlockName));
        Padding = new Padding(0);
        Content = new StackLayout
        {
          Padding = new Padding(0),
          Spacing = 10,
          Items =
          {
            label,
            instanceLabel,
            redefineLayout,
            keepLayout
          }
        };
      }
      public RadioButton RedefineRadioButton { get; }
      public RadioButton KeepBothRadioButton { get; }

      private RadioButton NewRadioButton(string text)
      {
        var answer = new RadioButton(RedefineRadioButton)
        {
          Text = text
        };
        return answer;
      }

      private Label NewSmallLabel(string text)
      {
        var answer = new Label()
        {
          Text = text,
        };
        return answer;
      }

      private StackLayout NewRadioWithLabel(RadioButton radioButton, string text)
      {
        // The description label is prefixed with six spaces so it sits indented under its radio
        // button.
        var answer = new StackLayout
        {
          Padding = new Padding(0),
          Spacing = 0,
          Items =
          {
            radioButton,
            NewSmallLabel("      " + text)
          }
        };
        return answer;
      }
    }
  }
}
