// Stand-in for the host CAD program's SDK: only the types and members that the plug-in and the
// example call. The host program itself (documents, windows, help, services) is not rebuilt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Reflection;
using Rhino.FileIO;

namespace Rhino
{
    public class RhinoDoc
    {
        public RhinoDoc(bool headless) { IsHeadless = headless; }
        public bool IsHeadless { get; }
        public List<DocObjects.RhinoObject> Objects { get; } = new List<DocObjects.RhinoObject>();
    }

    public static class RhinoApp
    {
        // No main window here.
        public static IntPtr MainWindowHandle() => IntPtr.Zero;
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
}

namespace Rhino.Geometry
{
    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
    }

    public class Mesh
    {
        public List<Vector3d> Vertices { get; } = new List<Vector3d>();
        public List<Vector3> Normals { get; } = new List<Vector3>();
        /// <summary>Empty, or one colour per vertex.</summary>
        public List<Color> VertexColors { get; } = new List<Color>();
        /// <summary>Triangles (3 indices) and quads (4 indices).</summary>
        public List<int[]> Faces { get; } = new List<int[]>();
    }

    public record struct Vector3d(double X, double Y, double Z);
}

namespace Rhino.DocObjects
{
    public record RhinoObject(Geometry.Mesh Mesh, Color MaterialColor);
}

namespace Rhino.PlugIns
{
    public enum WriteFileResult { Cancel, Failure, Success }

    public class PersistentSettings
    {
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        public bool GetBool(string key, bool defaultValue) => m_bools.TryGetValue(key, out var v) ? v : defaultValue;
        public void SetBool(string key, bool value) => m_bools[key] = value;
    }

    public abstract class PlugIn
    {
        static readonly List<PlugIn> s_loaded = new List<PlugIn>();

        /// <summary>Settings kept in memory for the host's session.</summary>
        public PersistentSettings Settings { get; } = new PersistentSettings();
        public string Name => GetType().Assembly.GetName().Name;
        public Version Version => GetType().Assembly.GetName().Version;

        protected virtual void ResetMessageBoxes() { }

        /// <summary>The host loads a plug-in by creating the one PlugIn-derived class of its assembly.</summary>
        public static PlugIn Load(Assembly assembly)
        {
            UI.ConsolePlatform.Start();
            var type = assembly.GetTypes().Single(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            var plugIn = (PlugIn)Activator.CreateInstance(type);
            s_loaded.Add(plugIn);
            return plugIn;
        }

        /// <summary>The host's "reset message boxes" reaches every loaded plug-in.</summary>
        public static void ResetAllMessageBoxes()
        {
            foreach (var plugIn in s_loaded) plugIn.ResetMessageBoxes();
        }
    }

    public abstract class FileExportPlugIn : PlugIn
    {
        protected abstract FileTypeList AddFileTypes(FileWriteOptions options);
        protected abstract WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options);
        protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension) { }

        public FileTypeList FileTypes() => AddFileTypes(new FileWriteOptions());

        /// <summary>Exports as the host's export command does; the plug-in's first file type is chosen.</summary>
        public WriteFileResult Export(string filename, RhinoDoc doc, FileWriteOptions options) => WriteFile(filename, 0, doc, options);

        /// <summary>The Options button of the export file dialog.</summary>
        public void PressOptionsButton(int index)
        {
            var type = FileTypes().Types[index];
            DisplayOptionsDialog(RhinoApp.MainWindowHandle(), type.Description, type.Extension);
        }
    }
}

namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
        public bool SuppressDialogBoxes { get; set; }
    }

    public class FileTypeList
    {
        public List<(string Description, string Extension, bool ShowOptionsButton)> Types { get; } = new();
        public int AddFileType(string description, string extension, bool showOptionsButtonInFileDialog)
        {
            Types.Add((description, extension, showOptionsButtonInFileDialog));
            return Types.Count - 1;
        }
    }

    public class FilePlyWriteOptions
    {
        public FilePlyWriteOptions(FileWriteOptions options) { }
        public bool ExportDoubles { get; set; }
        public bool ExportASCII { get; set; }
        public bool ExportNormals { get; set; }
        public bool ExportColors { get; set; }
        public bool ExportMaterial { get; set; }
    }
}

namespace Rhino.UI
{
    public static class Localization
    {
        // English is the only language here.
        public static string LocalizeString(string english, int contextId) => english;
        public static string LocalizeCommandOptionName(string english, int contextId) => english;
    }

    public static class EtoExtensions
    {
        // No theme.
        public static void UseRhinoStyle(this Eto.Forms.Window window) { }
    }

    public static class RhinoEtoApp
    {
        public static Eto.Forms.Window MainWindow => null;
    }

    public static class RhinoHelp
    {
        public static void Show(string topic) => Console.WriteLine("Help: " + topic);
    }
}

namespace Rhino.UI.Runtime
{
    public interface IPlatformService
    {
        Eto.Forms.Window GetEtoWindow(IntPtr handle);
    }

    public static class PlatformServiceProvider
    {
        // The host hands in no platform service here.
        public static IPlatformService Service => null;
    }
}

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        public static bool RunningOnOSX => OperatingSystem.IsMacOS();
    }
}
