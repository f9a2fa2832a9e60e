// Stand-in for the tools framework (FrameworkLib): the tools application object that the plug-in
// creates through COM, its folders, projects and commands. It makes no licence check and passes
// none: no licence or key is read.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using jpcomLib;

namespace FrameworkLib
{
    public enum EPATH
    {
        PATH_APP,
        PATH_ALLUSERS,
        PATH_LANGROOT,
    }

    public static class FrameworkConst
    {
        /// <summary>
        /// The ini file in the all-users folder that points the update check at another server.
        /// </summary>
        public const string SETTING_INI_DEVELOPER_SERVER_FILENAME = "redirect_update.ini";
    }

    public static class ReparsePoint
    {
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr realpath(string path, IntPtr resolved);

        [DllImport("libc")]
        private static extern void free(IntPtr pointer);

        /// <summary>
        /// The folder a link points to; a path that is no link is its own target.
        /// </summary>
        public static string GetTarget(string path)
        {
            IntPtr resolved = realpath(path, IntPtr.Zero);
            if (resolved == IntPtr.Zero)
                throw new IOException("Cannot resolve " + path);
            try
            {
                return Marshal.PtrToStringAnsi(resolved);
            }
            finally
            {
                free(resolved);
            }
        }
    }

    /// <summary>
    /// Creates the framework's COM classes without registration: the class is found in this
    /// library by its Guid.
    /// </summary>
    public static class COMFactory
    {
        /// <summary>
        /// The real framework activates its classes through this manifest; here they are found in
        /// this library, so the manifest is not read.
        /// </summary>
        public static void UseManifestForCreation(string manifestPath)
        {
        }

        public static object CreateComObject(Guid clsid)
        {
            Type type = typeof(COMFactory).Assembly.GetTypes()
                .FirstOrDefault(t => t.IsDefined(typeof(GuidAttribute), false) && t.GUID == clsid);
            if (type == null)
                throw new COMException("Class not registered: " + clsid, unchecked((int)0x80040154));
            return Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// Start-up settings handed to ToolsApp.Init.
    /// </summary>
    public interface IAppInit
    {
    }

    /// <summary>
    /// Values of the licence's protection sections.
    /// </summary>
    public interface IAppProtection
    {
        string this[string section, string key] { get; }
    }

    /// <summary>
    /// No licence is read, so every protection value is empty.
    /// </summary>
    internal class AppProtection : IAppProtection
    {
        public string this[string section, string key] { get { return string.Empty; } }
    }

    public delegate void _IAppEvents_OnProjectLoadedEventHandler(object project, bool recovered);

    /// <summary>
    /// The tools application. Its folders lie under the folder this library runs from.
    /// </summary>
    [Guid("4E580F47-DCEE-4867-927A-E9062437E148")]
    public class ToolsApp
    {
        private readonly string AppDirectory = Path.GetDirectoryName(typeof(ToolsApp).Assembly.Location);
        private IAppInit AppInit;

        public ToolsApp()
        {
            Commands = new ToolsCommandCollection(this);
        }

        public string this[EPATH path]
        {
            get
            {
                switch (path)
                {
                    case EPATH.PATH_ALLUSERS: return Path.Combine(AppDirectory, "AllUsers");
                    case EPATH.PATH_LANGROOT: return Path.Combine(AppDirectory, "Languages");
                    default: return AppDirectory;
                }
            }
        }

        public long MainWindow { get; set; }

        public object Protection { get; } = new AppProtection();

        public object Commands { get; private set; }

        /// <summary>
        /// The open project's file, or null.
        /// </summary>
        internal string ProjectPath { get; private set; }

        internal bool Initialized { get { return AppInit != null; } }

        public event _IAppEvents_OnProjectLoadedEventHandler OnProjectLoaded;

        public void Init(IAppInit init)
        {
            AppInit = init;
        }

        public void Fin()
        {
            CloseProject(true);
            AppInit = null;
        }

        /// <summary>
        /// Creates the project file name.mjt in directory from the configuration file and opens it.
        /// OnProjectLoaded is raised after this returns.
        /// </summary>
        public void CreateProject(string name, string directory, string configurationName, string configurationPath)
        {
            string projectPath = Path.Combine(directory, name + ".mjt");
            File.Copy(configurationPath, projectPath, true);
            ProjectPath = projectPath;
            Later.Run(() => OnProjectLoaded?.Invoke(projectPath, false));
        }

        public void CloseProject(bool discard)
        {
            ProjectPath = null;
        }
    }

    /// <summary>
    /// Runs work after the current call has returned: on the caller's synchronization context when
    /// it has one, as COM events reach a UI thread, else on the thread pool.
    /// </summary>
    internal static class Later
    {
        public static void Run(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => action(), null);
            else
                ThreadPool.QueueUserWorkItem(_ => action());
        }
    }
}
