/*
 * An options page for the update check: whether updates are looked for, whether daily builds
 * count, the least stability level offered, and a button that starts a check at once. All controls
 * sit on one user control, which PageControl hands to the options dialog. Stored values are copied
 * into the controls when that control loads, and copied back only in OnApply, so edits that are
 * never applied change nothing. The Check Now button acts at once and passes none of the controls'
 * values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rhino.UI;
using TelteRaUpdateClient;

namespace Toolbars.Updates
{
  /// <summary>
  /// The options page of the update check: whether updates are looked for, whether daily builds
  /// count, the least stable release offered, and a button that looks for an update now.
  /// </summary>
  internal class UpdatesAndStatisticsOptions : OptionsDialogPage
  {
    readonly UserControl m_control = new UserControl { Name = "UpdatesAndStatistics", Size = new Size(400, 140) };
    readonly CheckBox checkBoxUpdates = new CheckBox { Name = "checkBoxUpdates", Bounds = new Rectangle(10, 10, 380, 20) };
    readonly CheckBox checkBoxDailyBuilds = new CheckBox { Name = "checkBoxDailyBuilds", Bounds = new Rectangle(10, 35, 380, 20) };
    readonly ComboBox comboBoxStability = new ComboBox { Name = "comboBoxStability", Bounds = new Rectangle(10, 60, 200, 20), DropDownStyle = ComboBoxStyle.DropDownList };
    readonly Button buttonCheckNow = new Button { Name = "buttonCheckNow", Bounds = new Rectangle(10, 95, 120, 25) };

    /// <summary>
    /// The base gets the English page title; LocalPageTitle supplies the localized one.
    /// </summary>
    public UpdatesAndStatisticsOptions()
      : base("Updates and Statistics")
    {
      checkBoxUpdates.Text = Localization.LocalizeString("Check for updates", 498);
      checkBoxDailyBuilds.Text = Localization.LocalizeString("Include daily builds", 499);
      buttonCheckNow.Text = Localization.LocalizeString("Check Now...", 500);
      // Fills the drop-down with every StabilityLevel in the order of their values, boxed to
      // object because Items.AddRange takes an object array.
      comboBoxStability.Items.AddRange(Array.ConvertAll((StabilityLevel[])Enum.GetValues(typeof(StabilityLevel)), level => (object)level));
      buttonCheckNow.Click += (sender, e) => CheckForUpdates.ManualCheckForUpdates();
      m_control.Controls.AddRange(new Control[] { checkBoxUpdates, checkBoxDailyBuilds, comboBoxStability, buttonCheckNow });
      // The stored values are read on Load rather than in the constructor, when the page's control
      // is first shown.
      m_control.Load += (sender, e) => LoadValues();
    }

    public override string LocalPageTitle
    {
      get { return Localization.LocalizeString("Updates and Statistics", 501); }
    }

    public override object PageControl
    {
      get { return m_control; }
    }

    void LoadValues()
    {
      checkBoxUpdates.Checked = CheckForUpdates.UseNewUpdateSystem;
      checkBoxDailyBuilds.Checked = CheckForUpdates.DailyBuildsEnabled;
      comboBoxStability.SelectedItem = CheckForUpdates.MinimumStabilityLevel;
    }

    public override bool OnApply()
    {
      CheckForUpdates.UseNewUpdateSystem = checkBoxUpdates.Checked;
      CheckForUpdates.DailyBuildsEnabled = checkBoxDailyBuilds.Checked;
      // The pattern match skips the write when no level is selected, so the stored level is then
      // kept.
      if (comboBoxStability.SelectedItem is StabilityLevel level)
        CheckForUpdates.MinimumStabilityLevel = level;
      return true;
    }
  }
}
