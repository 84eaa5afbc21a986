/*
 * Builds an Eto find-and-replace window whose controls are bound to a FindAndReplaceViewModel,
 * which is built from editor callbacks the caller supplies. Typing in the find box re-runs the
 * search. Find moves to the next hit, and Replace hands the work to the view model. The option
 * controls read and write view model properties through bindings. The view model becomes the
 * DataContext only at the end of the constructor, so the handlers and bindings attached earlier
 * take effect only once it is set. Turning Multiline on or off also changes which boxes accept
 * Return and resizes the window.
 */
using Eto.Forms;
using Eto.Drawing;
using System;
using System.Collections.Generic;

using Eto.CodeEditor;
using Rhino.UI;

namespace RhinoDLR_Python
{
    public class FindAndReplaceForm : Form
    {
        /// <summary>
        /// Forwards editor selection changes to the view model; the null-conditional call makes it
        /// a no-op while the DataContext is not a FindAndReplaceViewModel.
        /// </summary>
        public void SelectionChangedCallback(bool empty, int start, int end, string text)
        {
            Vm?.SelectionChangedCallback(empty, start, end, text);
        }

        TextArea findText;
        Button findBtn;
        Label hitsLbl;
        TextArea replaceText;
        Button replaceBtn;
        CheckBox replaceAllChk;
        RadioButtonList directionRadioButtonList;
        CheckBox matchWholeWordChk;
        CheckBox matchCaseChk;
        CheckBox multilineChk;
        RadioButtonList useRadioButtonList;

        /// <summary>
        /// Yields null whenever DataContext is not a FindAndReplaceViewModel; the event handlers
        /// below dereference it without a check and rely on the constructor's final assignment.
        /// </summary>
        FindAndReplaceViewModel Vm => DataContext as FindAndReplaceViewModel;



        /// <summary>
        /// The callbacks are not called here; they go unchanged to the view model, which owns all
        /// search and replace logic.
        /// </summary>
        public FindAndReplaceForm(Func<string, bool, bool, bool, IList<int>> findInAll, 
                                  Action<int, int> selectRange, 
                                  Func<int> caretPosition, 
                                  Action<string, int, int> replaceTarget, 
                                  Func<string, bool, bool, IList<Tuple<int, string>>> findAllWithRegex, 
                                  Action clearAllHits = null)
        {
            // Any of the five required callbacks being null throws before any control is built;
            // only clearAllHits may be null.
            if (findInAll == null || selectRange == null || caretPosition == null || replaceTarget == null || findAllWithRegex == null)
            {
                throw new Exception("FindAndReplaceDialog: findInAll, selectRange, caretPosition, replaceTarget, findAllWithRegex cannot be null");
            }

            // Closing the window always asks the view model to clear its hits.
            Closed += (s, e) => {
                Vm.ClearAllHits();
            };

            Title = LOC.STR("Find and replace");

            findText = new TextArea { AcceptsReturn = false,
                                    AcceptsTab = true }; // Since we want to be able to search position 1 before and after any tab character, we want tab to be registered as text.
            // Both text boxes bind Height to the same TextControlHeight, so they track one value.
            findText.BindDataContext(c => c.Height, (FindAndReplaceViewModel m) => m.TextControlHeight, DualBindingMode.TwoWay);
            findText.BindDataContext(c => c.Text, (FindAndReplaceViewModel m) => m.SearchText, DualBindingMode.TwoWay);
            // Each text change starts a new search, so the hit count label and the Find button's
            // enabled state follow the typing.
            findText.TextChanged += (s, e) => Vm.FindInAll();

            findBtn = new Button { Text = LOC.STR("Find") };
            // OneWayToSource pushes the button's own height into the view model; the view model
            // never sets it.
            findBtn.BindDataContext(c => c.Height, (FindAndReplaceViewModel m) => m.ButtonHeight, DualBindingMode.OneWayToSource);
            // Find is clickable only while the view model reports at least one hit.
            findBtn.BindDataContext(c => c.Enabled, (FindAndReplaceViewModel m) => m.HitsExist, DualBindingMode.TwoWay);
            findBtn.Click += (s, e) => Vm.SelectNext();

            hitsLbl = new Label { Text = "" };
            hitsLbl.BindDataContext(c => c.Text, (FindAndReplaceViewModel m) => m.HitCountText, DualBindingMode.TwoWay);

            replaceText = new TextArea { AcceptsReturn = false,
                                         AcceptsTab = true };
            // AcceptsReturn follows Multiline through this binding, and Multiline_CheckedChanged
            // also sets it directly; findText gets it only from that handler.
            replaceText.BindDataContext(c => c.AcceptsReturn, (FindAndReplaceViewModel m) => m.Multiline, DualBindingMode.TwoWay);
            replaceText.BindDataContext(c => c.Height, (FindAndReplaceViewModel m) => m.TextControlHeight, DualBindingMode.TwoWay);
            replaceText.BindDataContext(c => c.Text, (FindAndReplaceViewModel m) => m.ReplacementText);

            replaceBtn = new Button { Text = LOC.STR("Replace")  };
            replaceBtn.Click += (s, e) => Vm.Replace();
            // Replace is enabled only when hits exist and the search text differs from the
            // replacement text.
            replaceBtn.BindDataContext(c => c.Enabled, (FindAndReplaceViewModel m) => m.HitsExistAndSearchTextNotEqualReplacementText);

            replaceAllChk = new CheckBox { Text = LOC.STR("Replace all") };
            replaceAllChk.BindDataContext(c => c.Checked, (FindAndReplaceViewModel m) => m.ReplaceAll);

            // Index 0 is Up and 1 is Down; SearchDirection receives this index through the binding
            // below.
            directionRadioButtonList = new RadioButtonList { Items = { LOC.STR("Up"), LOC.STR("Down") }, Orientation = Orientation.Vertical, SelectedIndex = 0 };
            directionRadioButtonList.SelectedIndexBinding.BindDataContext((FindAndReplaceViewModel m) => m.SearchDirection);

            matchWholeWordChk = new CheckBox { Text = LOC.STR("Match whole word") };
            matchWholeWordChk.BindDataContext(c => c.Checked, (FindAndReplaceViewModel m) => m.MatchWholeWord);
            // Match whole word can be toggled only while SearchWithoutRegex is true, which ties it
            // to the Use choice.
            matchWholeWordChk.BindDataContext(c => c.Enabled, (FindAndReplaceViewModel m) => m.SearchWithoutRegex, DualBindingMode.TwoWay);

            matchCaseChk = new CheckBox { Text = LOC.STR("Match case") };
            matchCaseChk.BindDataContext(c => c.Checked, (FindAndReplaceViewModel m) => m.MatchCase);

            multilineChk = new CheckBox { Text = LOC.STR("Multiline") };
            multilineChk.BindDataContext(c => c.Checked, (FindAndReplaceViewModel m) => m.Multiline);
            multilineChk.CheckedChanged += Multiline_CheckedChanged;

            // Index 0 means plain text and index 1 means regular expressions; TextOrRegex receives
            // this index.
            useRadioButtonList = new RadioButtonList { Items = { LOC.STR("Text"), LOC.STR("Regular expressions") }, Orientation = Orientation.Vertical, SelectedIndex = 0 };
            useRadioButtonList.SelectedIndexBinding.BindDataContext((FindAndReplaceViewModel m) => m.TextOrRegex);

            const int itemSpacing = 5;
            const int outSidePadding = 5;

            // Three rows of three cells each: the find row, the replace row, then the Direction,
            // Options and Use groups.
            Content = new TableLayout
            {
                Spacing = new Size(itemSpacing, itemSpacing), // spacing between each cell
                Padding = new Padding(outSidePadding, outSidePadding), // spacing around border of table
                Rows = {
                    new TableRow {
                        Cells = {
                            new Label { Text = LOC.STR("Find:"), VerticalAlignment = VerticalAlignment.Center },
                            new TableCell { Control = findText, ScaleWidth = true },
                            new StackLayout
                            {
                                Orientation = Orientation.Horizontal,
                                Items = {findBtn, hitsLbl},
                                Spacing = itemSpacing,
                                VerticalContentAlignment = VerticalAlignment.Center
                            }
                        }
                    },
                    new TableRow {
                        Cells =
                        {
                            LOC.STR("Replace with:"),
                            replaceText,
                            new StackLayout
                            {
                                Orientation = Orientation.Horizontal,
                                Items = {replaceBtn, replaceAllChk},
                                Spacing = itemSpacing,
                                VerticalContentAlignment = VerticalAlignment.Center
                            }
                        }
                    },
                    new TableRow {
                        Cells = {
                            new StackLayout
                            {
                                Items = { LOC.STR("Direction"), directionRadioButtonList},
                                Spacing = itemSpacing
                            },
                            new StackLayout
                            {
                                Items = { LOC.STR("Options"), matchWholeWordChk, matchCaseChk, multilineChk },
                                Spacing = itemSpacing
                            },
                            new StackLayout
                            {
                                Items = { LOC.STR("Use"), useRadioButtonList },
                                Spacing = itemSpacing
                            }
                        }
                    }
                }
            };

            // Re-evaluates the Find button's bindings once the window is shown, so its Enabled and
            // Height values are synced after layout.
            Shown += (s, e) => findBtn.Bindings.Update();

            // Assigned last: the bindings declared above resolve against this object, and Vm stays
            // null before this line.
            DataContext = new FindAndReplaceViewModel(findInAll, selectRange, caretPosition, replaceTarget, findAllWithRegex, clearAllHits);
        }

        /// <summary>
        /// Keeps both text boxes' Return handling and the window height in step with the Multiline
        /// checkbox; a null Checked state counts as unchecked.
        /// </summary>
        private void Multiline_CheckedChanged(object s, EventArgs e)
        {
            findText.AcceptsReturn = multilineChk.Checked.GetValueOrDefault();
            replaceText.AcceptsReturn = multilineChk.Checked.GetValueOrDefault();
            // The client height is 192 when Multiline is checked and 147 when it is not.
            int h = multilineChk.Checked.GetValueOrDefault() ? 192 : 147;
            // Resizes only a window that already has a non-zero size and a different height; for
            // example, unchecking at height 192 sets 147, while a zero-sized window is left alone.
            if ((ClientSize.Height != 0) && (ClientSize.Width != 0) && (ClientSize.Height != h))
            {
                ClientSize = new Size(ClientSize.Width, h);
            }
        }
    }
}
