/*
 * Entry point that starts the external tools process from inside AutoCAD. The framework calls
 * IsApplicable and CanExecute to decide whether the command is offered, then calls Execute.
 * Execute returns a one-step CommandActionChain whose only action hands the caller's parameter to
 * RunSelvatroTools. Typing MAGNET_TOOLS reaches the same path through CommandMethodImpl.
 */
using System;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.Text;
using System.Resources;
using System.Reflection;
using AcInterop = Autodesk.AutoCAD.Interop;
using jpcomLib;
using System.IO;
using Microsoft.Win32;
using FrameworkLib;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace BraveLix
{
    [Guid("A400BF12-68DA-46cb-9A8C-CA134E4CD6EA")]
    public partial class CADOnToolsCommand :
        PluginCommand<CADOnToolsCommand>
    {
        /// <summary>
        /// Full path of MAGNETTools.exe in the plugin's application directory; the file's existence
        /// is not checked here.
        /// </summary>
        string MagnetToolsExecutablePath
        {
            get
            {
                return Path.Combine(PluginExtension.Instance.ApplicationDirectory,
                    "MAGNETTools.exe");
            }
        }

        AcInterop.AcadDocument AcadDocument;
        public string DocumentName { get; private set; }
        /// <summary>
        /// Show-command value for ShowWindowAsync that restores a minimized window, to be paired
        /// with IsIconic.
        /// </summary>
        public const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        public CADOnToolsCommand()
            : base()
        {
        }

        public override bool CanExecute(object parameter)
        {
            // The command can run only while SelvatroToolsProcess.Process is null, so a second
            // launch is refused while a process is tracked.
            return SelvatroToolsProcess.Process == null;
        }

        public override void Execute(object parameter, CommandContext context, out CommandActionChain result)
        {
            CommandActionChain commandActions = new CommandActionChain(parameter, context);
            commandActions.AddAction(DoExecute);
            result = commandActions;
        }

        public override bool IsApplicable(object parameter)
        {
            return !PluginExtension.Instance.Standalone;
        }

        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            result = null;
            RunSelvatroTools(parameter);
        }

        /// <summary>
        /// Records the saved file name so CADOnToolsWorkingDocumentHolder can report it;
        /// DocumentName stays null until this runs.
        /// </summary>
        private void OnAcadDocument_EndSave(string file_name)
        {
            DocumentName = file_name;
        }

        [CommandMethod("MAGNET_TOOLS")]
        public void MagnetTools()
        {
            // In standalone mode a localized warning is shown first, and any failure loading the
            // resource or showing the box is ignored before the command is dispatched.
            if (PluginExtension.Instance.Standalone)
            {
                String str;
                try
                {
                    ResourceManager rm = new ResourceManager("CADOnPlugin2011.resources.Strings", Assembly.GetExecutingAssembly());
                    str = rm.GetString("MagnetToolsIsNotAvailableWarning");
                    MessageBox.Show(String.Format(str, String.Empty));
                }
                catch (Exception)
                {
                }
            }
            CommandMethodImpl(String.Empty);
        }
    }
}
