// Plays the host's part: loads the plug-in, holds a document of two meshes and runs the commands
// typed one a line: Export FILE, -Export FILE, Options, ResetMessageBoxes.
using System;
using System.Drawing;
using System.Reflection;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

// Load starts the console Eto platform and creates the assembly's one concrete PlugIn class.
// Single throws if there are none or several, and the cast throws unless that class derives from
// FileExportPlugIn.
var plugIn = (FileExportPlugIn)PlugIn.Load(Assembly.Load("export_PLY"));
Console.WriteLine($"{plugIn.Name} {plugIn.Version}");
foreach (var type in plugIn.FileTypes().Types)
    Console.WriteLine($"file type: {type.Description}, extension {type.Extension}");

var doc = new RhinoDoc(Array.IndexOf(args, "--headless") >= 0);
var quad = new Mesh();
// The quad gets one colour per vertex and the triangle gets none, so a colour export falls back to
// the triangle's material colour.
quad.Vertices.AddRange(new Vector3d[] { new(0, 0, 0), new(1, 0, 0), new(1, 1, 0), new(0, 1, 0) });
quad.Normals.AddRange(new System.Numerics.Vector3[] { new(0, 0, 1), new(0, 0, 1), new(0, 0, 1), new(0, 0, 1) });
quad.VertexColors.AddRange(new[] { Color.Red, Color.Lime, Color.Blue, Color.White });
quad.Faces.Add(new[] { 0, 1, 2, 3 });
var triangle = new Mesh();
triangle.Vertices.AddRange(new Vector3d[] { new(0, 0, 1), new(1, 0, 1), new(0, 1, 1.5) });
triangle.Normals.AddRange(new System.Numerics.Vector3[] { new(0, 0, 1), new(0, 0, 1), new(0, 0, 1) });
triangle.Faces.Add(new[] { 0, 1, 2 });
doc.Objects.Add(new RhinoObject(quad, Color.FromArgb(200, 200, 200)));
doc.Objects.Add(new RhinoObject(triangle, Color.FromArgb(255, 128, 0)));

string line;
while ((line = Console.In.ReadLine()) != null)
{
    // Splitting at the first space only keeps spaces in a file name: "Export my part.ply" gives
    // ["Export", "my part.ply"], and a blank line gives [""], which the empty case ignores.
    var parts = line.Trim().Split(' ', 2);
    switch (parts[0])
    {
        case "Export":
        case "-Export":
            if (parts.Length < 2) { Console.WriteLine("Export needs a file name."); break; }
            // -Export sets SuppressDialogBoxes, as a scripted export does, while plain Export
            // leaves dialogs allowed.
            var options = new FileWriteOptions { SuppressDialogBoxes = parts[0] == "-Export" };
            Console.WriteLine(plugIn.Export(parts[1], doc, options));
            break;
        // Index 0 is the first file type that the plug-in lists.
        case "Options": plugIn.PressOptionsButton(0); break;
        case "ResetMessageBoxes": PlugIn.ResetAllMessageBoxes(); break;
        case "": break;
        default: Console.WriteLine($"Unknown command: {parts[0]}"); break;
    }
}
