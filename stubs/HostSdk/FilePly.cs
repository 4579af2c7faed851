// Stand-in for the host CAD program's PLY writer: writes the document's meshes as the options say.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.FileIO
{
    public static class FilePly
    {
        public static WriteFileResult Write(string filename, RhinoDoc doc, FilePlyWriteOptions options)
        {
            var objects = doc.Objects;
            var header = new List<string> { "ply", options.ExportASCII ? "format ascii 1.0" : "format binary_little_endian 1.0" };
            var coordinate = options.ExportDoubles ? "double" : "float";
            header.Add("element vertex " + objects.Sum(o => o.Mesh.Vertices.Count));
            header.AddRange(new[] { "x", "y", "z" }.Select(a => $"property {coordinate} {a}"));
            if (options.ExportNormals) header.AddRange(new[] { "nx", "ny", "nz" }.Select(a => "property float " + a));
            if (options.ExportColors) header.AddRange(new[] { "red", "green", "blue" }.Select(a => "property uchar " + a));
            header.Add("element face " + objects.Sum(o => o.Mesh.Faces.Count));
            header.Add("property list uchar int vertex_indices");
            if (options.ExportMaterial)
            {
                header.Add("property int material_index");
                header.Add("element material " + objects.Count);
                header.AddRange(new[] { "red", "green", "blue" }.Select(a => "property uchar diffuse_" + a));
            }
            header.Add("end_header");

            // Each row is a list of typed values, written as text or as little-endian binary.
            var rows = new List<object[]>();
            foreach (var o in objects)
            {
                var mesh = o.Mesh;
                for (int i = 0; i < mesh.Vertices.Count; i++)
                {
                    var v = mesh.Vertices[i];
                    var row = new List<object>();
                    row.AddRange(options.ExportDoubles ? new object[] { v.X, v.Y, v.Z } : new object[] { (float)v.X, (float)v.Y, (float)v.Z });
                    if (options.ExportNormals) row.AddRange(new object[] { mesh.Normals[i].X, mesh.Normals[i].Y, mesh.Normals[i].Z });
                    if (options.ExportColors)
                    {
                        var color = mesh.VertexColors.Count > 0 ? mesh.VertexColors[i] : o.MaterialColor;
                        row.AddRange(new object[] { color.R, color.G, color.B });
                    }
                    rows.Add(row.ToArray());
                }
            }
            int offset = 0;
            for (int m = 0; m < objects.Count; m++)
            {
                foreach (var face in objects[m].Mesh.Faces)
                {
                    var row = new List<object> { (byte)face.Length };
                    row.AddRange(face.Select(i => (object)(i + offset)));
                    if (options.ExportMaterial) row.Add(m);
                    rows.Add(row.ToArray());
                }
                offset += objects[m].Mesh.Vertices.Count;
            }
            if (options.ExportMaterial)
                rows.AddRange(objects.Select(o => new object[] { o.MaterialColor.R, o.MaterialColor.G, o.MaterialColor.B }));

            try
            {
                using var stream = File.Create(filename);
                using var writer = new BinaryWriter(stream);
                writer.Write(System.Text.Encoding.ASCII.GetBytes(string.Join("\n", header) + "\n"));
                foreach (var row in rows)
                {
                    if (options.ExportASCII)
                        writer.Write(System.Text.Encoding.ASCII.GetBytes(string.Join(" ", row.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))) + "\n"));
                    else
                        foreach (var x in row) WriteBinary(writer, x);
                }
                return WriteFileResult.Success;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return WriteFileResult.Failure;
            }
        }

        static void WriteBinary(BinaryWriter writer, object value)
        {
            // BinaryWriter writes little-endian.
            switch (value)
            {
                case double d: writer.Write(d); break;
                case float f: writer.Write(f); break;
                case byte b: writer.Write(b); break;
                case int i: writer.Write(i); break;
            }
        }
    }
}
