/*
 * Adds PLY as a Rhino export format and collects the writer options before handing the document to
 * FilePly.Write. Before writing, WriteFile calls Ui unless the document is headless. Ui shows
 * either an Eto dialog or a command-line option loop, and both store the user's choices in the
 * plug-in's Settings under shared keys. WriteFile then reads those keys back into
 * FilePlyWriteOptions, so Settings is the only channel between the user interface and the writer.
 * DisplayOptionsDialog opens the dialog even when the "don't show" flag is set, and
 * ResetMessageBoxes clears that flag.
 */
using System;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.FileIO;

using Rhino.Input.Custom;
using Eto.Forms;
using Eto.Drawing;

using static Rhino.UI.Localization;
using static Rhino.UI.EtoExtensions;

namespace export_PLY
{
    /// <summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    /// </summary>
    public class ExportPlyPlugIn : FileExportPlugIn
    {
        MeshingParameters m_mp = MeshingParameters.Default;

        /// <summary>
        /// Returns the single instance of this plug-in, if it has been created.
        /// Provided by RhinoCommon for Rhino use.
        /// </summary>
        public static ExportPlyPlugIn Instance { get; private set; }

        /// <summary>
        /// Plug-in constructor
        /// </summary>
        public ExportPlyPlugIn ()
        {
            // Rhino creates the plug-in; storing it here lets static code reach the live instance
            // and its Settings.
            Instance = this;
        }

        /// <summary>
        /// Gets the file types this plug-in can export in the order they should be displayed
        /// </summary>
        /// <param name="options">
        /// Extra options that will be used during the write operation.
        /// </param>
        /// <returns>
        /// The file types available to write.
        /// </returns>
        protected override FileTypeList AddFileTypes (FileWriteOptions options)
        {
            // Only one type is registered, so WriteFile receives index 0 and can ignore it.
            FileTypeList outList = new FileTypeList();
            outList.AddFileType("PLY (*.ply)", "ply", true);
            return outList;
        }

        /// <summary>
        /// Writes geometry from a document to a file.
        /// </summary>
        /// <param name="filename">Name of the file</param>
        /// <param name="index">
        /// The index of the file type selected by the user if the export plug-in
        /// supports multiple file types. Look at the AddFileTypes function to see
        /// how file types are added to the list. 0 if the plug-in supports a single
        /// file format. You can also use the options.FilterIndex value (1 based).
        /// </param>
        /// <param name="doc">Document to export</param>
        /// <param name="options">Export options</param>
        /// <returns>Standard action results code</returns>
        protected override WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options)
        {
            // The FileWriteOptions structure contains flags that the plug-in
            // can use to control how the user interface should behave if
            // there is one present.
            if (!doc.IsHeadless)
            {
                // The zero handle is replaced with the main window inside Ui. bShowDialog is false
                // when the caller suppresses dialogs, which sends Ui to the command-line loop
                // instead. bInCommand is false, so a stored DoNotShowDialog makes Ui return
                // Success without prompting, and the saved settings are used as they are.
                var rc = Ui( IntPtr.Zero, !(options.SuppressDialogBoxes), false);
                if (Result.Cancel == rc)
                {
                    // A cancelled prompt cancels the export without writing anything.
                    return WriteFileResult.Cancel;
                }
                if (Result.Success != rc)
                {
                    // Any result other than Success or Cancel is reported as a failed write.
                    return WriteFileResult.Failure;
                }
            }

            var optionsPly = new FilePlyWriteOptions(options);

            // The second argument is only a fallback for a key that has never been stored.
            // Whatever Ui just saved, or saved during an earlier export, takes precedence.
            optionsPly.ExportDoubles = Settings.GetBool("VerticesAsDoubles", false);
            optionsPly.ExportASCII   = Settings.GetBool("ExportASCII", true);
            optionsPly.ExportNormals = Settings.GetBool("ExportNormals", true);
            optionsPly.ExportColors  = Settings.GetBool("ExportColors", false);
            optionsPly.ExportMaterial = Settings.GetBool("ExportMaterial", true);

            // The writer's result is passed straight back to Rhino.
            return FilePly.Write(filename, doc, optionsPly);
        }

        /// <summary>
        /// Displays a dialog box with options before file export
        /// </summary>
        /// <param name="parent">Top level window</param>
        /// <param name="description">Format description for plug-in</param>
        /// <param name="extension">Default extension for filename</param>
        protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
        {
            // bInCommand is true, so the dialog opens even when DoNotShowDialog is set. The Result
            // is discarded: settings change only if the user presses OK.
            Ui(parent, true, true);
        }

        
        /// <summary>
        /// Re-prompts for as long as the user keeps picking options and ends when the user presses
        /// Enter, which AcceptNothing allows. The option list is rebuilt on each pass, because the
        /// VerticesAsDoubles toggle exists only while the export type is binary.
        /// </summary>
        private Rhino.Commands.Result CommandLineUi()
        {
            // Show commandline interface
            var go = new GetOption();
            // One pair of labels is shared by every yes/no toggle; the first label shows for false
            // and the second for true.
            var no  = LocalizeString("No", 5);
            var yes = LocalizeString("Yes", 6);
            var rc = Rhino.Input.GetResult.Option;
           
            while (Rhino.Input.GetResult.Option == rc)
            {
                go.ClearCommandOptions();
                go.AcceptNothing(true);
                go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Set Export Options", 1));
                // CurrentValue true shows "ASCII", so the toggle's value maps directly onto the
                // ExportASCII key.
                OptionToggle ascii = new OptionToggle(Settings.GetBool("ExportASCII", true),
                    LocalizeString("Binary", 2), LocalizeString("ASCII", 3));
                go.AddOptionToggle(LocalizeString("ExportType", 4), ref ascii);

                // Stays null in ASCII mode, so the check below skips saving this key and its
                // stored value is left unchanged.
                OptionToggle vertex_doubles = null;
                if (!ascii.CurrentValue)
                {
                    vertex_doubles = new OptionToggle(Settings.GetBool("VerticesAsDoubles", false), no, yes);
                    go.AddOptionToggle(LocalizeCommandOptionName("VerticesAsDoubles", 8), ref vertex_doubles);
                }

                OptionToggle normals = new OptionToggle(Settings.GetBool("ExportNormals", true), no, yes);
                go.AddOptionToggle("ExportNormals", ref normals);

                OptionToggle colors = new OptionToggle(Settings.GetBool("ExportColors", true), no, yes);
                go.AddOptionToggle(LocalizeString("ExportColors", 9), ref colors);

                OptionToggle material = new OptionToggle(Settings.GetBool("ExportMaterial", true), no, yes);
                go.AddOptionToggle(LocalizeString("ExportMaterial", 12), ref material);

                // Get returns Option when a toggle is clicked, which repeats the loop. It returns
                // Nothing when Enter is pressed, which ends the loop with Success.
                rc = go.Get();
                // Cancel discards only the current pass. Toggles changed on earlier passes were
                // already saved.
                if( rc == Rhino.Input.GetResult.Cancel )
                    return Result.Cancel;

                // Values are saved on every pass so the next prompt starts from them. For example,
                // switching ExportType to Binary makes the VerticesAsDoubles toggle appear on the
                // following prompt.
                Settings.SetBool("ExportASCII", ascii.CurrentValue);
                Settings.SetBool("ExportNormals", normals.CurrentValue);
                Settings.SetBool("ExportColors", colors.CurrentValue);
                Settings.SetBool("ExportMaterial", material.CurrentValue);
                if (null != vertex_doubles)
                {
                    // only set ExportDoubles if ExportAscii is false for command line use
                    Settings.SetBool("VerticesAsDoubles", vertex_doubles.CurrentValue);
                }
            }

            return Result.Success;
        }
        
        /// <summary>
        /// Invokes export options dialog
        /// </summary>
        public Rhino.Commands.Result Ui(IntPtr parentHwnd, bool bShowDialog, bool bInCommand)
        {
            // Starting at Success means that skipping the dialog because of DoNotShowDialog still
            // lets the export go ahead.
            Result rc = Result.Success;
            if (bShowDialog)
            {
                // Show windows interface
                if (!Settings.GetBool("DoNotShowDialog", false) | bInCommand)
                {
                    // The dialog is seeded from the stored settings, so it always opens with the
                    // last confirmed choices.
                    ExportPlyDialog dlg = new ExportPlyDialog(
                        Settings.GetBool("ExportASCII", true),
                        Settings.GetBool("VerticesAsDoubles", false),
                        Settings.GetBool("ExportNormals", true),
                        Settings.GetBool("ExportColors", true),
                        Settings.GetBool("ExportMaterial", true),
                        Settings.GetBool("DoNotShowDialog", false));

                    // The handle is converted to an Eto window. If the platform service is missing
                    // or returns null, the Rhino main window is used as the owner.
                    if (parentHwnd == IntPtr.Zero) parentHwnd = RhinoApp.MainWindowHandle();
                    rc = dlg.ShowModal(Rhino.UI.Runtime.PlatformServiceProvider.Service?.GetEtoWindow(parentHwnd) ?? Rhino.UI.RhinoEtoApp.MainWindow);

                    // Settings are written only when the user confirms. Cancel or closing the
                    // window leaves every key unchanged.
                    if (Result.Success == rc)
                    {
                        if (!bInCommand)
                        {
                            // The notice appears only during an export, and only when the checkbox
                            // differs from the stored flag, whichever way it was changed.
                            if (Settings.GetBool("DoNotShowDialog", false) != (dlg.CheckDoNotShowDialog.Checked ?? false))
                            {
                                // The user just changed the "Don't show this dialog" setting. Let them know how to change that setting back.
                                ExportPlyDisableDialogDialog disableDialog = new ExportPlyDisableDialogDialog();
                                disableDialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
                            }
                        }

                        // Item 0 is the ASCII entry, so any other selection stores binary.
                        Settings.SetBool("ExportASCII", (0 == dlg.RadioAscii.SelectedIndex));
                        // While ASCII is selected, the dialog keeps this box unchecked. Confirming
                        // ASCII therefore stores false here, whereas the command line leaves the
                        // key untouched in that case.
                        Settings.SetBool("VerticesAsDoubles", (dlg.CheckDoubles.Checked ?? false));
                        // Eto check boxes return a nullable bool; an indeterminate state is
                        // treated as unchecked.
                        Settings.SetBool("ExportNormals", (dlg.CheckNormals.Checked ?? false));
                        Settings.SetBool("ExportColors", (dlg.CheckColors.Checked ?? false));
                        Settings.SetBool("ExportMaterial", (dlg.CheckMaterial.Checked ?? false));
                        Settings.SetBool("DoNotShowDialog", (dlg.CheckDoNotShowDialog.Checked ?? false));
                    }
                }
            }
            else
            {
                // Show command line interface
                rc = CommandLineUi();
            }

            return rc;
        }

        protected override void ResetMessageBoxes()
        {
            // Clearing the flag makes the options dialog appear again on the next export.
            Settings.SetBool("DoNotShowDialog", false);
        }


        /// <summary>
        /// A one-button notice that tells the user how to reach the options again after hiding the
        /// dialog.
        /// </summary>
        private class ExportPlyDisableDialogDialog : Dialog<Rhino.Commands.Result>
        {
            public ExportPlyDisableDialogDialog()
            {
                Title = LocalizeString("Export PLY", 13);
                Resizable = false;
                // The default result is Success, so closing the window instead of pressing OK
                // gives the same outcome.
                Result = Rhino.Commands.Result.Success;

                DefaultButton = new Button { Text = "OK" };
                DefaultButton.Click += (sender, e) =>
                {
                    Close(Rhino.Commands.Result.Success);
                };
                TableLayout okayButtonLayout = new TableLayout();
                okayButtonLayout.Padding = new Eto.Drawing.Padding(0, 10, 0, 0);
                okayButtonLayout.Width = 50;
                // The two null cells take up the spare width, pushing the button to the right.
                okayButtonLayout.Rows.Add(new TableRow(null, null, DefaultButton));

                // The null rows between the label and the button act as stretchable spacers.
                TableLayout labelPanel = new TableLayout
                {
                    Padding = new Eto.Drawing.Padding(10),
                    Rows =
                    {
                        new TableRow (new Label { Text = LocalizeString("The Export PLY options dialog has been turned off.\nTo edit Export PLY options use the Options button on the Export dialog.", 14) }),
                        null, // spacer
                        null,  // spacer
                        okayButtonLayout
                    }
                };


                Content = labelPanel;

                this.UseRhinoStyle();
            }
        }



        /// <summary>
        /// Export dialog UI 
        /// </summary>
        private class ExportPlyDialog : Dialog<Rhino.Commands.Result>
        {
            /// <summary>
            /// Vertical gap placed above each option group after the first.
            /// </summary>
            private const int GroupGap = 12;
            private const int RowSpacing = 5;
            public readonly RadioButtonList RadioAscii;
            public readonly CheckBox CheckDoubles, CheckNormals, CheckColors, CheckMaterial, CheckDoNotShowDialog;

            /// <summary>
            /// Keeps the doubles option valid only for binary output. Choosing ASCII also clears
            /// the box, so a hidden true value cannot be saved.
            /// </summary>
            private void ExportTypeChanged()
            {
                if (RadioAscii.SelectedIndex == 0)
                {
                    CheckDoubles.Checked = false;
                    CheckDoubles.Enabled = false;
                }
                else
                {
                    CheckDoubles.Enabled = true;
                }
            }

            public ExportPlyDialog(bool bAscii, bool bDoubles, bool bNormals, bool bColors, bool bMaterials, bool bDoNotShowDialog)
            {
                Title = LocalizeString("PLY Export Options", 7);
                Resizable = true;
                // The default result is Cancel, so closing the window without pressing OK leaves
                // the settings unchanged.
                Result = Rhino.Commands.Result.Cancel;

                RadioAscii = new RadioButtonList();
                RadioAscii.Items.Add(LocalizeString("ASCII", 16));
                RadioAscii.Items.Add(LocalizeString("Binary", 17));
                RadioAscii.Spacing = new Size(0, RowSpacing);
                RadioAscii.Orientation = Orientation.Vertical;
                // Index 0 is ASCII and index 1 is binary, which matches how Ui reads SelectedIndex
                // back.
                RadioAscii.SelectedIndex = (bAscii ? 0 : 1);
                RadioAscii.SelectedIndexChanged += (sender, e) => { ExportTypeChanged(); };

                CheckDoubles = new CheckBox { Text = LocalizeString("Export vertices as doubles (binary only)", 10) };
                // The checkbox starts in the same state ExportTypeChanged would give it for the
                // starting selection.
                CheckDoubles.Checked = bAscii ? false : bDoubles;
                CheckDoubles.Enabled = !bAscii;

                CheckNormals = new CheckBox { Text = LocalizeString("Export vertex normals", 18) };
                CheckNormals.Checked = bNormals;

                CheckColors = new CheckBox { Text = LocalizeString("Export vertex colors", 19) };
                CheckColors.Checked = bColors;

                CheckMaterial = new CheckBox { Text = LocalizeString("Export object material", 20) };
                CheckMaterial.Checked = bMaterials;

                CheckDoNotShowDialog = new CheckBox { Text = LocalizeString("Always use these settings and don't show this dialog again", 11) };
                CheckDoNotShowDialog.Checked = bDoNotShowDialog;

                // Only the first group is built with first set to true, so it gets no top gap. The
                // two groups below it are each offset by GroupGap.
                var labelPanel = new TableLayout // Top
                {
                    Padding = new Padding(10),
                    Rows =
                    {
                        MakePanel(true, new TableRow(new Label { Text = LocalizeString("Output type", 15) }), new TableRow(RadioAscii)),
                        MakePanel(false, CheckDoubles, CheckNormals, CheckColors, CheckMaterial),
                        MakePanel(false, CheckDoNotShowDialog)
                    }
                };


                // The OK button is labelled "Apply" on macOS; either label closes the dialog with
                // Success.
                DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnOSX ? LocalizeString("Apply", 21) : LocalizeString("OK", 22) }; DefaultButton.Click += (sender, e) =>
                {
                    Close(Rhino.Commands.Result.Success);
                };

                AbortButton = new Button { Text = LocalizeString("Cancel", 23) }; AbortButton.Click += (sender, e) =>
                {
                    Close(Result.Cancel);
                };

                var helpButton = new Button { Text = LocalizeString("Help", 24) }; helpButton.Click += (sender, e) =>
                {
                    CallForHelp();
                };

                TableRow buttons;
                // On macOS, Help sits at the left and Cancel sits before the default button. On
                // other systems, the buttons are centred between null spacer cells in the order
                // OK, Cancel, Help.
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    helpButton.Style = "mac-help";
                    buttons = new TableRow(helpButton, null, null, AbortButton, DefaultButton);
                }
                else
                {
                    buttons = new TableRow(null, DefaultButton, AbortButton, helpButton, null);
                }

                var buttons_layout = new TableLayout // Bottom
                {
                    Spacing = new Size(RowSpacing, RowSpacing),
                    Padding = new Padding(0, GroupGap, 0, 0),
                    Rows = { buttons }
                };

                Content = new TableLayout
                {
                    Padding = new Padding(10),
                    Rows =
                    {
                    labelPanel,
                    buttons_layout
                    }
                };

                this.UseRhinoStyle();
            }

            protected override void OnLoad(EventArgs e)
            {
                // Focus is set before the base load runs so that pressing Enter accepts the dialog
                // right away.
                DefaultButton?.Focus();
                base.OnLoad(e);
            }

            /// <summary>
            /// A topic path relative to the Rhino help root, not a full address.
            /// </summary>
            public string HelpUrl { get { return "fileio/polygon_file_format_ply_import_export.htm"; } }

            private void CallForHelp()
            {
                Rhino.UI.RhinoHelp.Show(HelpUrl);
            }

            /// <summary>
            /// Wraps rows in a layout with fixed row spacing; every group except the first gets
            /// GroupGap of top padding. The check boxes are passed in where TableRow is expected,
            /// each becoming a single-cell row.
            /// </summary>
            static internal TableLayout MakePanel(bool first, params TableRow[] rows)
            {
                TableLayout panel = new TableLayout
                {
                    Spacing = new Size(0, RowSpacing),
                    Padding = new Padding(0, first ? 0 : GroupGap, 0, 0)
                };

                foreach (var r in rows)
                {
                    panel.Rows.Add(r);
                }

                return panel;
            }
        }
    }
}
