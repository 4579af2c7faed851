using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace export_PLY.Tests
{
    /// <summary>Loads the plug-in as the host does and runs its calls on a given standard input.</summary>
    static class Host
    {
        public static FileExportPlugIn Load() => (FileExportPlugIn)PlugIn.Load(typeof(ExportPlyPlugIn).Assembly);

        /// <summary>A quad with vertex colours and a triangle without, each with its material colour.</summary>
        public static RhinoDoc Doc(bool headless)
        {
            var doc = new RhinoDoc(headless);
            var quad = new Mesh();
            quad.Vertices.AddRange(new Vector3d[] { new(0, 0, 0), new(1, 0, 0), new(1, 1, 0), new(0, 1, 0.1) });
            quad.Normals.AddRange(Enumerable.Repeat(Vector3.UnitZ, 4));
            quad.VertexColors.AddRange(new[] { Color.Red, Color.Lime, Color.Blue, Color.White });
            quad.Faces.Add(new[] { 0, 1, 2, 3 });
            var triangle = new Mesh();
            triangle.Vertices.AddRange(new Vector3d[] { new(0, 0, 2), new(2, 0, 2), new(0, 2, 2.5) });
            triangle.Normals.AddRange(Enumerable.Repeat(new Vector3(-1, 0, 0), 3));
            triangle.Faces.Add(new[] { 0, 1, 2 });
            doc.Objects.Add(new RhinoObject(quad, Color.FromArgb(10, 20, 30)));
            doc.Objects.Add(new RhinoObject(triangle, Color.FromArgb(40, 50, 60)));
            return doc;
        }

        /// <summary>Runs the call with the lines on standard input and returns what it printed.</summary>
        public static string Run(string input, Action call)
        {
            var (stdin, stdout, output) = (Console.In, Console.Out, new StringWriter());
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try { call(); }
            finally { Console.SetIn(stdin); Console.SetOut(stdout); }
            return output.ToString();
        }

        public static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ply");

        /// <summary>The header lines and a reader positioned at the first row.</summary>
        public static (string[] Header, BinaryReader Body) ReadPly(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var text = Encoding.ASCII.GetString(bytes);
            var end = text.IndexOf("end_header\n") + "end_header\n".Length;
            var body = new BinaryReader(new MemoryStream(bytes, end, bytes.Length - end));
            return (text.Substring(0, end).TrimEnd('\n').Split('\n'), body);
        }
    }
}
