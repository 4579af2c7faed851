/*
 * Checks the plug-in from the host's side: loading it, its file type, the build constants behind
 * its version, and exports that show no dialog. A headless document is written with the default
 * options. With SuppressDialogBoxes the plug-in instead prompts on standard input, where a line
 * names an option to change and Esc cancels that export. Results are read back with Host.ReadPly
 * and compared by header line, and for binary files by bytes at computed offsets.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.FileIO;
using Rhino.PlugIns;
using Xunit;

namespace export_PLY.Tests
{
    public class ExportTests
    {
        [Fact]
        public void HostLoadsThePlugInAndItsFileType()
        {
            var plugIn = Host.Load();
            Assert.Same(ExportPlyPlugIn.Instance, plugIn);
            Assert.Equal(("PLY (*.ply)", "ply"), plugIn.FileTypes().Types.Select(t => (t.Description, t.Extension)).Single());
        }

        [Fact]
        public void BuildConstantsAgreeAndVersionThePlugIn()
        {
            var version = Version.Parse(RhinoBuildConstants.VERSION_STRING);
            Assert.Equal(version, Host.Load().Version);
            Assert.Equal((version.Major, version.Minor), (RhinoBuildConstants.MAJOR_VERSION, RhinoBuildConstants.MINOR_VERSION));
            Assert.Equal(RhinoBuildConstants.MAJOR_MINOR_VERSION_STRING, $"{version.Major}.{version.Minor}");
            Assert.Equal(RhinoBuildConstants.MAJOR_VERSION_STRING, $"{version.Major}");
            // RegistryRoot must end in a backslash, the major version and ".0".
            Assert.EndsWith($"\\{RhinoBuildConstants.MAJOR_VERSION}.0", RhinoBuildConstants.RegistryRoot);
            Assert.Equal(RhinoBuildConstants.LICENSE_GUID_V9_COMMERCIAL, RhinoBuildConstants.LICENSE_GUID_THIS_VERSION);
            Assert.Equal(RhinoBuildConstants.LICENSE_GUID_V8_COMMERCIAL, RhinoBuildConstants.LICENSE_GUID_PREV_VERSION);
        }

        [Fact]
        public void HeadlessExportWritesTheDefaultsWithoutAsking()
        {
            var file = Host.TempFile();
            // The assertion runs inside the call, and empty output on empty input shows the
            // headless export asked nothing.
            var output = Host.Run("", () => Assert.Equal(WriteFileResult.Success, Host.Load().Export(file, Host.Doc(true), new FileWriteOptions())));
            Assert.Equal("", output);
            var (header, _) = Host.ReadPly(file);
            Assert.Equal(new[] { "ply", "format ascii 1.0", "element vertex 7", "property float x", "property float y", "property float z",
                "property float nx", "property float ny", "property float nz", "element face 2", "property list uchar int vertex_indices",
                "property int material_index", "element material 2", "property uchar diffuse_red", "property uchar diffuse_green",
                "property uchar diffuse_blue", "end_header" }, header);
            // After the 17 header lines, rows[3] is the quad's fourth vertex with normal 0 0 1 and
            // rows[6] is the triangle's third vertex with normal -1 0 0. rows[7] is the quad face
            // plus material 0, and rows[8] is the triangle face, its indices 0 1 2 shifted by the
            // quad's 4 vertices to 4 5 6. The two material colours follow.
            var rows = File.ReadAllLines(file).Skip(header.Length).ToArray();
            Assert.Equal(new[] { "0 1 0.1 0 0 1", "0 2 2.5 -1 0 0", "4 0 1 2 3 0", "3 4 5 6 1", "10 20 30", "40 50 60" },
                new[] { rows[3], rows[6], rows[7], rows[8], rows[9], rows[10] });
        }

        [Fact]
        public void ScriptedExportTakesCommandLineOptionsAndKeepsThem()
        {
            var plugIn = Host.Load();
            var doc = Host.Doc(false);
            var (first, second) = (Host.TempFile(), Host.TempFile());
            var scripted = new FileWriteOptions { SuppressDialogBoxes = true };
            // ExportType switches ASCII to Binary, which brings VerticesAsDoubles into the prompt,
            // and ExportMaterial turns material off. The last blank line takes the second export's
            // prompt as it stands, so equal bytes show that the choices were kept.
            var output = Host.Run("ExportType\nVerticesAsDoubles\nExportMaterial\n\n\n", () =>
            {
                Assert.Equal(WriteFileResult.Success, plugIn.Export(first, doc, scripted));
                Assert.Equal(WriteFileResult.Success, plugIn.Export(second, doc, scripted));
            });
            Assert.StartsWith("Set Export Options ( ExportType=ASCII  ExportNormals=Yes  ExportColors=Yes  ExportMaterial=Yes ):", output);
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(second));
            var (header, body) = Host.ReadPly(first);
            Assert.Equal("format binary_little_endian 1.0", header[1]);
            Assert.Equal("property double x", header[3]);
            Assert.Equal(new[] { "property uchar red", "property uchar green", "property uchar blue", "element face 2" }, header[9..13]);
            Assert.DoesNotContain(header, h => h.Contains("material"));
            // Vertex 0: x y z as doubles, normal as floats, its own colour.
            Assert.Equal((0d, 0d, 0d, 0f, 0f, 1f), (body.ReadDouble(), body.ReadDouble(), body.ReadDouble(), body.ReadSingle(), body.ReadSingle(), body.ReadSingle()));
            Assert.Equal(new byte[] { 255, 0, 0 }, body.ReadBytes(3));
            // The triangle has no vertex colours: its material colour is written.
            body.BaseStream.Position = 4 * 39 + 24 + 12;
            Assert.Equal(new byte[] { 40, 50, 60 }, body.ReadBytes(3));
            // Each vertex row is 3 doubles, 3 floats and 3 bytes, 39 bytes in all. 4*39+24+12 =
            // 192 reaches the triangle's first colour, and 7*39 = 273 is where the face rows
            // start.
            body.BaseStream.Position = 7 * 39;
            // A face row is a count byte followed by int32 indices, with no material index because
            // material is off.
            Assert.Equal((4, 0, 1, 2, 3), (body.ReadByte(), body.ReadInt32(), body.ReadInt32(), body.ReadInt32(), body.ReadInt32()));
            Assert.Equal((3, 4, 5, 6), (body.ReadByte(), body.ReadInt32(), body.ReadInt32(), body.ReadInt32()));
        }

        [Fact]
        public void CommandLine_EscDropsThatPassOnlyAndDoublesAreOfferedOnlyForBinary()
        {
            var plugIn = Host.Load();
            var file = Host.TempFile();
            var output = Host.Run("VerticesAsDoubles\nExportNormals\nEsc\n", () =>
                Assert.Equal(WriteFileResult.Cancel, plugIn.Export(file, Host.Doc(false), new FileWriteOptions { SuppressDialogBoxes = true })));
            // A new plug-in starts in ASCII, so doubles are refused. ExportNormals, toggled before
            // Esc, must read false despite a true default, so the change is stored though nothing
            // is written.
            Assert.Contains("\"VerticesAsDoubles\" is not an option.", output);
            Assert.DoesNotContain("VerticesAsDoubles=", output);
            Assert.False(File.Exists(file));
            Assert.False(plugIn.Settings.GetBool("ExportNormals", true));

            output = Host.Run("ExportType\nExportColors\nEsc\n", () => plugIn.Export(file, Host.Doc(false), new FileWriteOptions { SuppressDialogBoxes = true }));
            // After ExportType switches to Binary, the prompt offers VerticesAsDoubles, still set
            // to No.
            Assert.Contains("ExportType=Binary  VerticesAsDoubles=No", output);
            Assert.False(plugIn.Settings.GetBool("ExportASCII", true));
        }
    }
}
