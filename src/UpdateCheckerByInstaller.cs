/*
 * Finds the product installer, runs it in a silent update-check mode, and then reads the update
 * data it writes. The constructor locates the installer through an _install.xml file at or above
 * the application directory. Check starts a background thread that builds the installer's
 * arguments and creates a fresh temporary folder for its output. That thread then starts the
 * process and waits for its exit, a shutdown signal or a ten-minute limit. Results are left in
 * Error and UpdateInfo, and Finished is raised on that background thread, so its handlers run
 * there.
 */
using FrameworkLib;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace BraveLix
{
    class UpdateCheckerByInstaller
    {
        public const string UpdateInfoFileName = "update_info.xml";
        public const string InstallInfoFileName = "_install.xml";
        public const string ConfigInfoFileName = "_config.xml";
        public const string CheckUpdatesCmdParam = "silent_mode check_for_updates";
        public const string InstallFeaturesCmdParam = "update_mode features";
        public const string InstallVersionCmdParam = "update_mode newversion";
        public const string InstallOverrideUpdateURLCmdParam = " override_live_update_url ";
        /// <summary>
        /// 600000 ms, which is 10 minutes.
        /// </summary>
        public const int WaitForInstallerPeriod = 60 * 1000 * 10; // ms * s * number of minutes

        public event EventHandler Finished;
        public UpdateInfo UpdateInfo { get; private set; }
        public string InstallerPath { get; private set; }
        public string Error { get; private set; }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section,
           string Key, string Default, StringBuilder RetVal,
           int Size, string FilePath);

        /// <summary>
        /// Set by OnInstallerProcessExited; it is index 0 in the WaitAny call, and that outcome is
        /// the only one that reads the results.
        /// </summary>
        private readonly AutoResetEvent UpdaterProcessFinishedEvent = new AutoResetEvent(false);
        private AutoResetEvent ShutdownRequestedEvent = new AutoResetEvent(false);

        public UpdateCheckerByInstaller()
        {
            try
            {
                string app_dir = PluginExtension.Instance.ApplicationDirectory;
                // Follows a reparse point to its target when possible; on failure the original
                // path is kept.
                try { app_dir = ReparsePoint.GetTarget(app_dir); }
                catch (Exception) { }
                // Throws if the directory does not exist, and the outer catch then leaves
                // InstallerPath null.
                System.IO.File.GetAttributes(app_dir);
                // Searches upward, stopping at the first file that names a path. For C:\A\B it
                // tries C:\A\B\_install.xml, then C:\A\_install.xml, then C:\_install.xml.
                // GetParent of the root returns null, which ends the loop.
                do
                {
                    string xml_file_path = System.IO.Path.Combine(app_dir, UpdateCheckerByInstaller.InstallInfoFileName);
                    if (System.IO.File.Exists(xml_file_path))
                    {
                        InstallerPath = ProcessXmlFile(xml_file_path);
                        if (!String.IsNullOrEmpty(InstallerPath))
                            break;
                    }
                    app_dir = System.IO.Directory.GetParent(app_dir)?.FullName;
                }
                while (!String.IsNullOrEmpty(app_dir));
            }
            catch (Exception) { }
        }

        private string ProcessXmlFile(string xmlFilePath)
        {
            try
            {
                // DTD processing is ignored and no resolver is set, so no external DTDs or
                // entities are fetched while parsing.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                // Expects <data><Path>…</Path></data>, and any missing element throws so the
                // method returns null. Forward slashes become backslashes, so a/b.exe becomes
                // a\b.exe.
                using (XmlReader reader = XmlReader.Create(xmlFilePath, settings))
                    return XDocument.Load(reader).Element("data").Element("Path").Value.Replace("/", "\\");
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Takes only the high 16 bits of the exit code. Each single listed flag maps to its own
        /// localized message. Anything else, including a combination such as 0x50000000, gets the
        /// general installer error.
        /// </summary>
        public static string InstallerExitCodeToError(uint installer_exit_code)
        {
            switch (installer_exit_code)
            {
                case 0x08000000:
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateErrorCreatingUpdateInfoFile");
                case 0x10000000: // error in session folder path
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateIncorrectUpdateInfoFolderPath");
                case 0x20000000:
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateErrorParsingBulletin");
                case 0x40000000:
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateNoUpdateBulletin");
                case 0x80000000:
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateNoInternetConnection");
                default:
                    return PluginExtension.Instance.ResourceManager.GetString("ErrorUpdateGeneralInstallerError");
            };
        }

        private bool IsWorking()
        {
            return false;
        }

        private void ShutDown()
        {
            if (IsWorking())
            {
                SetTerminate();
            }
        }

        private void SetTerminate()
        {
            ShutdownRequestedEvent.Set();
        }

        public void Check()
        {
            try {
                // Built on the calling thread, so a failure here is caught below and Finished is
                // never raised.
                string ini_filename = Path.Combine(PluginExtension.Instance.Application[EPATH.PATH_ALLUSERS], FrameworkConst.SETTING_INI_DEVELOPER_SERVER_FILENAME);
                Thread background_thread = new Thread((ThreadStart)delegate
                {
                    try
                    {
                        StringBuilder args = new StringBuilder();
                        if (File.Exists(ini_filename))
                        {
                            // GetPrivateProfileString writes at most 254 characters plus a
                            // terminator into this buffer, and a missing key yields the empty
                            // default.
                            StringBuilder update_url = new StringBuilder(255);
                            GetPrivateProfileString("UpdateServer", "URL", "", update_url, 255, ini_filename);
                            args.Append(InstallOverrideUpdateURLCmdParam);
                            args.Append("\"");
                            // Quotes are stripped so the URL can be wrapped in exactly one pair.
                            // With the file present, the arguments read override_live_update_url
                            // "<url>" silent_mode check_for_updates "<folder>"; without the file,
                            // the override part is left out.
                            args.Append(update_url.ToString().Replace("\"", String.Empty));
                            args.Append("\"");
                        }
                        args.Append(" ");

                        // Create temporary folder for output xml file                        
                        string folderPath = Path.GetTempFileName();
                        // GetTempFileName creates an empty file with a unique name, and deleting
                        // it to create a directory of the same name gives a folder with a fresh
                        // name.
                        File.Delete(folderPath);
                        Directory.CreateDirectory(folderPath);
                        Trash.MoveFileToTrash(folderPath);

                        // Produce arguments for installer and start it.
                        args.Append(CheckUpdatesCmdParam);
                        args.Append(" ");
                        args.Append("\"");
                        args.Append(folderPath);
                        args.Append("\" ");

                        using (var process = new System.Diagnostics.Process())
                        {
                            process.StartInfo.FileName = InstallerPath;
                            process.StartInfo.Arguments = args.ToString();
                            // Exited is raised only when EnableRaisingEvents is set, and the
                            // handler is attached before Start so a fast exit still signals the
                            // event.
                            process.EnableRaisingEvents = true;
                            process.Exited += OnInstallerProcessExited;
                            process.Start();
                            // Wait for completion of the updater or shut down notification.
                            if (WaitHandle.WaitAny(new WaitHandle[] { UpdaterProcessFinishedEvent, ShutdownRequestedEvent }, WaitForInstallerPeriod) == 0)
                            {
                                // Only the high 16 bits set Error: exit code 0x40000003 masks to
                                // 0x40000000, while any code below 0x10000 leaves Error null.
                                if ((process.ExitCode & 0xFFFF0000) != 0)
                                    Error = InstallerExitCodeToError((uint)process.ExitCode & 0xFFFF0000);
                                // Loaded even when Error was set; on a timeout or a shutdown
                                // signal neither value is read, and UpdateInfo stays null.
                                UpdateInfo = UpdateInfo.LoadFromXml(Path.Combine(folderPath, UpdateInfoFileName));
                            }
                        }

                        // Notify the owner that data have been checked.
                        Finished?.Invoke(this, new EventArgs());
                    }
                    catch (SystemException ex)
                    {
                        // The installer could not be run, for example none was found: the owner is
                        // told all the same.
                        Trace.Message(ex);
                        // Error takes the exception text in place of an installer exit-code
                        // message.
                        Error = ex.Message;
                        Finished?.Invoke(this, new EventArgs());
                    }
                });
                background_thread.Start();
            }
            catch (SystemException ex)
            {
                Trace.Message(ex);
            }
        }

        private void OnInstallerProcessExited(object sender, EventArgs e)
        {
            UpdaterProcessFinishedEvent.Set();
        }
    }
}
