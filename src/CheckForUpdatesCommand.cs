/*
 * Runs an update check and reports it in a dialog. DoExecute starts an UpdateCheckerByInstaller,
 * whose Finished event fires on a background thread. Checker_Finished posts back to the main
 * synchronization context, records the check time in the per-user registry and shows
 * AvailableUpdatesDialog with the previous check time.
 */
using System;
using System.Windows.Controls;

using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;
using FrameworkLib;
using Autodesk.AutoCAD.Runtime;

namespace BraveLix
{
    public class CheckForUpdatesCommand :
        PluginCommand<CheckForUpdatesCommand>
    {
        public CheckForUpdatesCommand()
            : base()
        {
        }

        #region IPluginCommand Members

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter, CommandContext context, out CommandActionChain result)
        {
            CommandActionChain commandActions = new CommandActionChain(parameter, context);
            commandActions.AddAction(DoExecute);
            result = commandActions;
        }

        public override bool IsApplicable(object parameter)
        {
            return true;
        }
        #endregion

        private void DoExecute(CommandContext context, object parameter, out PluginCommandResult result)
        {
            result = null;
            
            UpdateCheckerByInstaller checker = new UpdateCheckerByInstaller();
            checker.Finished += Checker_Finished;
            checker.Check();
        }

        /// <summary>
        /// Saved as a QWORD via DateTime.ToBinary, so GetCheckTime can restore both the value and
        /// its Kind exactly.
        /// </summary>
        public static void StoreCheckTime(DateTime dateTime)
        {
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Selvatro\Autodesk Plugins\", "LastUpdateCheck",
                dateTime.ToBinary(), RegistryValueKind.QWord);
        }

        public static DateTime GetCheckTime()
        {
            long time = 0;
            // With no stored value GetValue yields null and unboxing it to long throws. The catch
            // leaves time at 0, so DateTime.FromBinary(0) returns DateTime.MinValue.
            try { time = (long)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Selvatro\Autodesk Plugins\", "LastUpdateCheck", null); }
            catch (Exception) { }
            return DateTime.FromBinary(time);
        }

        private void Checker_Finished(object sender, EventArgs e)
        {
            UpdateCheckerByInstaller checker = (UpdateCheckerByInstaller)sender;
            if (checker != null)
            {
                PluginExtension.Instance.MainSynchronizationContext.Post(state =>
                    {
                        // Read before StoreCheckTime overwrites it, so the dialog shows when the
                        // previous check ran rather than this one.
                        DateTime lastCheckTime = GetCheckTime();
                        StoreCheckTime(DateTime.Now);
                        var dlg = new AvailableUpdatesDialog(
                            checker.UpdateInfo, lastCheckTime, checker.InstallerPath);
                        // Choosing OK quits the AutoCAD session through its COM application
                        // object; any other dialog result leaves it running.
                        if (Application.ShowModalDialog(IntPtr.Zero, dlg, true) == System.Windows.Forms.DialogResult.OK)
                        {
                            var acad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication as Autodesk.AutoCAD.Interop.AcadApplication;
                            if (acad != null)
                            {
                                acad.Quit();
                            }
                        }
                    }, null);
            }
        }

        /// <summary>
        /// Command-line entry that goes through the same CanExecute and Execute path as the ribbon.
        /// </summary>
        [CommandMethod("SELVATRO_CHECK_FOR_UPDATES")]
        public static void SelvatroCheckForUpdates()
        {
            CommandMethodImpl(String.Empty);
        }
    }
}
