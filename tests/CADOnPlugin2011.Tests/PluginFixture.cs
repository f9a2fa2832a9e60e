using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using BraveLix;
using Xunit;
using DocumentManager = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CADOnPlugin2011.Tests
{
    [CollectionDefinition("Plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
    }

    /// <summary>
    /// Starts the plug-in as Initialize does, on a UI thread of its own with a WinForms message
    /// loop, with one drawing open.
    /// </summary>
    public sealed class PluginFixture
    {
        private Control Invoker;

        public PluginFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "CADOnPluginTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                Invoker = new Control();
                Invoker.CreateControl();
                ready.Set();
                System.Windows.Forms.Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();

            Run(() =>
            {
                Drawing = OpenDrawing("first.dwg");
                Plugin = new PluginExtension();
                typeof(PluginExtension).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Plugin);
                typeof(PluginExtension).GetMethod("DoInitialize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Plugin, null);
                OnlineAfterLoad = Plugin.Online;
            });
        }

        public string Folder { get; }
        public PluginExtension Plugin { get; private set; }
        public Document Drawing { get; private set; }
        public bool OnlineAfterLoad { get; private set; }

        /// <summary>
        /// Opens a drawing file, made with some contents, in the host; it becomes current.
        /// </summary>
        public Document OpenDrawing(string name)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, "drawing " + name);
            return Run(() => DocumentManager.DocumentManager.Open(path));
        }

        public void Run(Action action)
        {
            Invoker.Invoke(action);
        }

        public T Run<T>(Func<T> func)
        {
            return (T)Invoker.Invoke(func);
        }

        public void Post(Action action)
        {
            Invoker.BeginInvoke(action);
        }

        /// <summary>
        /// Runs a command as PluginExtension.ExecutePluginCommand does, and the whole of its chain.
        /// Each step's result is disposed at once: the tools framework stand-in has done its work
        /// when a step returns, and the results' events would call Dispatcher.Invoke, which Mono
        /// lacks.
        /// </summary>
        public void RunCommand<T>(string parameter = "") where T : PluginCommandImpl
        {
            Run(() =>
            {
                PluginCommandImpl command = Plugin.GetPluginCommand(typeof(T));
                Assert.True(command.CanExecute(parameter));
                Assert.True(command.IsApplicable(parameter));
                command.Execute(parameter, Plugin.CurrentContext, out CommandActionChain chain);
                while (!chain.Empty)
                {
                    chain.ExecuteNext(out PluginCommandResult result);
                    result?.Dispose();
                }
            });
        }

        /// <summary>
        /// Runs an action and answers the path of the tools project that was loaded while it ran.
        /// </summary>
        public string ProjectLoadedBy(Action action)
        {
            string project = null;
            FrameworkLib._IAppEvents_OnProjectLoadedEventHandler loaded = (loadedProject, recovered) => project = (string)loadedProject;
            Plugin.Application.OnProjectLoaded += loaded;
            try
            {
                action();
                WaitFor(() => project != null);
            }
            finally
            {
                Plugin.Application.OnProjectLoaded -= loaded;
            }
            return project;
        }

        /// <summary>
        /// The file of the project open in the tools application, or null.
        /// </summary>
        public string ToolsProject
        {
            get { return (string)typeof(FrameworkLib.ToolsApp).GetProperty("ProjectPath", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin.Application); }
        }

        /// <summary>
        /// Runs an action while the plug-in's tools configuration folder is missing.
        /// </summary>
        public void WithoutConfiguration(Action action)
        {
            string folder = Plugin.ConfigurationDirectory;
            Directory.Move(folder, folder + ".away");
            try
            {
                action();
            }
            finally
            {
                Directory.Move(folder + ".away", folder);
            }
        }

        public T WaitForForm<T>() where T : Form
        {
            T form = null;
            WaitFor(() => (form = Run(() => System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null);
            return form;
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
