// Stand-in for the CAD host program. It does the host's part and no more: opens the drawing files
// named on its command line (the first becomes current), loads CADOnPlugin2011.dll from its own
// folder, calls Initialize, runs each command name read from standard input through the plug-in's
// [CommandMethod] method on its UI thread, and calls Terminate at the end of the input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;

namespace HostProgram
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            var ui = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(ui);

            var drawings = args.Select(file => Application.DocumentManager.Open(Path.GetFullPath(file))).ToList();
            if (drawings.Count > 0)
                Application.DocumentManager.MdiActiveDocument = drawings[0];

            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Assembly plugin = Assembly.LoadFrom(Path.Combine(folder, "CADOnPlugin2011.dll"));
            var extension = (IExtensionApplication)Activator.CreateInstance(
                plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t)));
            try
            {
                extension.Initialize();
            }
            catch (System.Exception ex)
            {
                Console.Error.WriteLine("Initialize could not run: " + ex.Message);
                return 1;
            }
            Console.WriteLine("Plug-in loaded. Type a command name per line; end the input to close.");

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    string name = line.Trim();
                    if (name.Length > 0)
                        ui.Post(_ => RunCommand(plugin, name), null);
                }
                ui.Post(_ => System.Windows.Forms.Application.ExitThread(), null);
            });
            reader.IsBackground = true;
            reader.Start();
            System.Windows.Forms.Application.Run();

            extension.Terminate();
            return 0;
        }

        /// <summary>
        /// Runs the method whose CommandMethod attribute names the command: a static one, or an
        /// instance method on a new object of its class.
        /// </summary>
        static void RunCommand(Assembly plugin, string name)
        {
            MethodInfo method = plugin.GetTypes()
                .SelectMany(t => t.GetMethods())
                .FirstOrDefault(m => m.GetCustomAttributes(typeof(CommandMethodAttribute), false)
                    .Cast<CommandMethodAttribute>().Any(a => string.Equals(a.GlobalName, name, StringComparison.OrdinalIgnoreCase)));
            if (method == null)
            {
                Console.Error.WriteLine("Unknown command: " + name);
                return;
            }
            try
            {
                method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine(name + " failed: " + ex.InnerException.Message);
            }
        }
    }
}
