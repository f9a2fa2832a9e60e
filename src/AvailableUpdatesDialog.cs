/*
 * Fills a list of available features from the update info, shows the previous check time and the
 * first listed version, and hides the new-version group when no version is given. The Apply
 * updates and Install buttons both go through RunInstaller, which differs only in the mode
 * parameter. After the user confirms, RunInstaller builds a command line for the installer, stores
 * it in PluginExtension.Instance.StartThisProcessAfterExit and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    internal partial class AvailableUpdatesDialog : Form
    {
        /// <summary>
        /// Kept for the release notes button, which reads its first version.
        /// </summary>
        private UpdateInfo UpdateInfo { get; set; }
        private string InstallerPath { get; set; }

        /// <summary>
        /// Localized texts are set first, because the last-check and new-version labels later
        /// append their values to these resource strings.
        /// </summary>
        public AvailableUpdatesDialog(UpdateInfo updateInfo, DateTime lastCheckDateTime, string installerPath)
        {
            InitializeComponent();

            buttonApplyUpdates.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogButtonApplyUpdates");
            buttonClose.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogButtonClose");
            buttonInstall.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogButtonInstall");
            buttonReleaseNotes.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogButtonReleaseNotes");
            columnHeaderDate.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogColumnHeaderDate");
            columnHeaderDescription.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogColumnHeaderDescription");
            columnHeaderFeature.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogColumnHeaderFeature");
            columnHeaderType.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogColumnHeaderType");
            groupBoxFeatures.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogGroupBoxFeatures");
            labelLastCheck.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogLabelLastCheck");
            labelNewVersion.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogLabelNewVersion");
            this.Text = PluginExtension.Instance.ResourceManager.GetString("AvailableUpdatesDialogTitle");

            this.UpdateInfo = updateInfo;
            InstallerPath = installerPath;

            StringBuilder sb = new StringBuilder();
            sb.Append(labelLastCheck.Text);
            sb.Append(" ");
            // A zero tick count is the default DateTime and is shown as the "never" resource text;
            // any other value uses the general "G" format of the current culture.
            sb.Append(lastCheckDateTime.Ticks == 0 ? PluginExtension.Instance.ResourceManager.GetString("LastCheckTimeNever") : lastCheckDateTime.ToString("G"));
            labelLastCheck.Text = sb.ToString();

            // Stays disabled unless the loop below adds at least one feature, so an empty or
            // missing feature list leaves nothing to apply.
            this.buttonApplyUpdates.Enabled = false;

            if (this.UpdateInfo != null && this.UpdateInfo.Features != null)
            {
                foreach(FeatureInfo fi in this.UpdateInfo.Features)
                {
                    AddFeatureInfo(fi);
                    if(this.buttonApplyUpdates.Enabled == false)
                    {
                        this.buttonApplyUpdates.Enabled = true;
                    }
                }
            }

            // With no items, ColumnContent would size columns to empty content, so HeaderSize
            // keeps the header captions readable.
            foreach(ColumnHeader ch in this.listViewFeatures.Columns)
            {
                ch.AutoResize(this.listViewFeatures.Items.Count > 0 ? ColumnHeaderAutoResizeStyle.ColumnContent : ColumnHeaderAutoResizeStyle.HeaderSize);
            }

            // When there is no version, the whole group is removed and disposed, which also takes
            // away the Install and Release notes buttons.
            if(this.UpdateInfo != null && this.UpdateInfo.Versions != null && this.UpdateInfo.Versions.Count > 0)
            {
                StringBuilder newVersion = new StringBuilder();
                newVersion.Append(labelNewVersion.Text);
                newVersion.Append(" ");
                newVersion.Append(this.UpdateInfo.Versions[0].ToString());
                labelNewVersion.Text = newVersion.ToString();
            }
            else
            {
                this.Controls.Remove(this.groupBoxNewVersion);
                this.groupBoxNewVersion.Dispose();
            }
        }

        private void AddFeatureInfo(FeatureInfo fi)
        {
            // Only three subitems are filled (name, description, date), so the fourth column,
            // Type, stays blank.
            ListViewItem li = new ListViewItem
                (
                new string[] { fi.Name, fi.Description, fi.TimeStamp.ToString("dd MMMM yyyy") }
                );
            this.listViewFeatures.Items.Add(li);
        }

        /// <summary>
        /// Reads one key of an INI-style file into RetVal, writing at most Size characters.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        /// <summary>
        /// Choosing No returns without changes and leaves the dialog open; Yes builds the command
        /// from the mode parameter, then an optional update URL override.
        /// </summary>
        private void RunInstaller(bool bInstallNewVersion)
        {
            DialogResult dr = MessageBox.Show(PluginExtension.Instance.ResourceManager.GetString("ProgramShouldBeClosed"),
                PluginExtension.Instance.ResourceManager.GetString("UpdateInstallation"),
                MessageBoxButtons.YesNo);

            if(dr == System.Windows.Forms.DialogResult.Yes)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(bInstallNewVersion ? UpdateCheckerByInstaller.InstallVersionCmdParam : UpdateCheckerByInstaller.InstallFeaturesCmdParam);

                string strOverrideIniFilePath = System.IO.Path.Combine(PluginExtension.Instance.Application[FrameworkLib.EPATH.PATH_ALLUSERS], FrameworkLib.FrameworkConst.SETTING_INI_DEVELOPER_SERVER_FILENAME);
                if(System.IO.File.Exists(strOverrideIniFilePath))
                {
                    System.Text.StringBuilder serverURL = new System.Text.StringBuilder(255);
                    // When the key is missing, the empty default is used, so the override
                    // parameter is appended with an empty URL; values longer than the
                    // 255-character buffer are cut short.
                    GetPrivateProfileString("UpdateServer", "URL", "", serverURL, 255, strOverrideIniFilePath);
                    sb.Append(UpdateCheckerByInstaller.InstallOverrideUpdateURLCmdParam);
                    sb.Append(serverURL.ToString());
                }

                // The quoted installer path is inserted only after all parameters are appended, so
                // it still comes first: a path a\setup.exe gives "a\setup.exe" followed by a space
                // and the mode parameter.
                sb.Insert(0, string.Format("\"{0}\" ", InstallerPath));
                PluginExtension.Instance.StartThisProcessAfterExit = sb.ToString();
                // Setting DialogResult closes the modal dialog with OK.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        private void buttonApplyUpdates_Click(object sender, EventArgs e)
        {
            RunInstaller(false);
        }

        private void buttonInstall_Click(object sender, EventArgs e)
        {
            RunInstaller(true);
        }

        private void buttonReleaseNotes_Click(object sender, EventArgs e)
        {
            // Only the first version's release notes are shown, in a modal dialog owned by this
            // window.
            if(this.UpdateInfo.Versions.Count > 0)
            {
                ReleaseNotesDialog rnd = new ReleaseNotesDialog(this.UpdateInfo.Versions[0].ReleaseNotes);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this.Handle, rnd, true);
            }
        }
    }
}
