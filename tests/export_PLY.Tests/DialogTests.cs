/*
 * Drives the plug-in's PLY export options dialog through the console platform, then checks what
 * the dialog prints, what the export returns, the header written and the settings saved. Each
 * typed line clicks or toggles the enabled control with that text. A blank line presses the
 * default button, Esc presses the abort button, and the end of input leaves ShowModal with no
 * click. Export runs one export of Host's non-headless document to a fresh temp path on such
 * input.
 */
using System.IO;
using System.Text.RegularExpressions;
using Rhino.FileIO;
using Rhino.PlugIns;
using Xunit;

namespace export_PLY.Tests
{
    public class DialogTests
    {
        const string Doubles = "Export vertices as doubles (binary only)";
        const string DontShow = "Always use these settings and don't show this dialog again";
        const string Notice = "The Export PLY options dialog has been turned off.";

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test loads its own plug-in and
        /// starts with empty Settings.
        /// </summary>
        readonly FileExportPlugIn plugIn = Host.Load();

        (WriteFileResult Result, string Output, string File) Export(string input)
        {
            var file = Host.TempFile();
            var result = WriteFileResult.Failure;
            var output = Host.Run(input, () => result = plugIn.Export(file, Host.Doc(false), new FileWriteOptions()));
            return (result, output, file);
        }

        /// <summary>
        /// Every pass of the dialog loop prints this title, so redraws count too: Help then Esc
        /// gives 2.
        /// </summary>
        static int Shown(string output) => Regex.Matches(output, "== PLY Export Options ==").Count;

        [Fact]
        public void DialogChoicesAreSavedAndWritten()
        {
            var (result, output, file) = Export($"Binary\n{Doubles}\n\n");
            Assert.Equal(WriteFileResult.Success, result);
            Assert.Contains($"[ ] {DontShow}", output);
            Assert.DoesNotContain(Notice, output);
            Assert.Equal(new[] { "format binary_little_endian 1.0", "element vertex 7", "property double x" }, Host.ReadPly(file).Header[1..4]);
            Assert.False(plugIn.Settings.GetBool("ExportASCII", true));
            Assert.True(plugIn.Settings.GetBool("VerticesAsDoubles", false));
        }

        [Fact]
        public void Dialog_AsciiForcesDoublesOffAndCancelChangesNothing()
        {
            // Once ASCII is picked, the doubles checkbox no longer matches an enabled control, and
            // the test expects floats in the file and the setting stored off.
            var (_, output, file) = Export($"Binary\n{Doubles}\nASCII\n{Doubles}\n\n");
            Assert.Contains($"\"{Doubles}\" is not a control.", output);
            Assert.Equal("property float x", Host.ReadPly(file).Header[3]);
            Assert.False(plugIn.Settings.GetBool("VerticesAsDoubles", true));

            // Both inputs must cancel without writing a file: Esc presses the abort button, and
            // "Binary" followed by the end of input closes with no click. Both must also keep the
            // ExportASCII and DoNotShowDialog values stored by the first export.
            foreach (var input in new[] { $"Binary\n{DontShow}\nEsc\n", "Binary\n" })
            {
                (var result, _, file) = Export(input);
                Assert.Equal(WriteFileResult.Cancel, result);
                Assert.False(File.Exists(file));
                Assert.True(plugIn.Settings.GetBool("ExportASCII", false));
                Assert.False(plugIn.Settings.GetBool("DoNotShowDialog", true));
            }
        }

        [Fact]
        public void DontShowAgainNoticesOnceThenWritesWithoutDialog()
        {
            // The first blank line presses the default button and the extra one is there for the
            // notice. The next export gets no input yet must write binary without drawing the
            // dialog.
            var (result, output, _) = Export($"Binary\n{DontShow}\n\n\n");
            Assert.Equal(WriteFileResult.Success, result);
            Assert.Single(Regex.Matches(output, Notice));
            (result, output, var file) = Export("");
            Assert.Equal((WriteFileResult.Success, 0), (result, Shown(output)));
            Assert.Equal("format binary_little_endian 1.0", Host.ReadPly(file).Header[1]);
        }

        [Fact]
        public void OptionsButtonShowsTurnedOffDialogAndSavesWithoutNotice()
        {
            plugIn.Settings.SetBool("DoNotShowDialog", true);
            // The Options button is expected to show the dialog even when it is turned off, and
            // saving from it must keep it off without the notice.
            var output = Host.Run("Binary\n\n", () => plugIn.PressOptionsButton(0));
            Assert.Contains("== PLY Export Options ==", output);
            Assert.DoesNotContain(Notice, output);
            Assert.False(plugIn.Settings.GetBool("ExportASCII", true));
            Assert.True(plugIn.Settings.GetBool("DoNotShowDialog", false));
        }

        [Fact]
        public void HelpShowsTheTopicAndKeepsTheDialogOpen()
        {
            var (result, output, _) = Export("Help\nEsc\n");
            Assert.Contains("fileio/polygon_file_format_ply_import_export.htm", output);
            Assert.Equal((WriteFileResult.Cancel, 2), (result, Shown(output)));
        }

        [Fact]
        public void ResetMessageBoxesShowsTheDialogAgain()
        {
            plugIn.Settings.SetBool("DoNotShowDialog", true);
            PlugIn.ResetAllMessageBoxes();
            var (result, output, _) = Export("");
            // After the reset the dialog is drawn once, and with no input ShowModal returns at the
            // end of input, so the export is cancelled.
            Assert.Equal((WriteFileResult.Cancel, 1), (result, Shown(output)));
        }
    }
}
