/*
 * Drives the update check end to end through a shared plugin fixture. It places an installer
 * pointer file and an update bulletin in the application directory, runs the check command and
 * reads the resulting dialog. A check with a bulletin lists features and a new version, and a
 * check without one shows an empty, disabled dialog. A check with no installer file shows the same
 * empty state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BraveLix;
using Xunit;

namespace CADOnPlugin2011.Tests
{
    /// <summary>
    /// The "Plugin" collection gives every test in it the same PluginFixture instance, and xUnit
    /// does not run those tests in parallel.
    /// </summary>
    [Collection("Plugin")]
    public class UpdateCheckTests
    {
        private readonly PluginFixture Fixture;

        public UpdateCheckTests(PluginFixture fixture)
        {
            Fixture = fixture;
        }

        /// <summary>
        /// Runs the check and reads the dialog it opens: the features, the new-version label or
        /// none, whether "Apply updates" is enabled, and the last-check label.
        /// </summary>
        private Tuple<string[], string, bool, string> CheckForUpdates()
        {
            Fixture.RunCommand<CheckForUpdatesCommand>();
            var dialog = Fixture.WaitForForm<AvailableUpdatesDialog>();
            return Fixture.Run(() =>
            {
                // Controls are fetched by their field names on the dialog, so renaming those
                // fields breaks this helper.
                var features = (ListView)PluginFixture.Field(dialog, "listViewFeatures");
                var newVersion = (GroupBox)PluginFixture.Field(dialog, "groupBoxNewVersion");
                var seen = Tuple.Create(
                    features.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray(),
                    newVersion.IsDisposed ? null : ((Label)PluginFixture.Field(dialog, "labelNewVersion")).Text,
                    ((Button)PluginFixture.Field(dialog, "buttonApplyUpdates")).Enabled,
                    ((Label)PluginFixture.Field(dialog, "labelLastCheck")).Text);
                // The dialog is closed here so that the next call to CheckForUpdates waits on a
                // fresh form.
                dialog.Close();
                return seen;
            });
        }

        [Fact]
        public void CheckRunsTheInstallerAndListsItsBulletinOrShowsNoneWithoutAnInstaller()
        {
            string appDir = Fixture.Plugin.ApplicationDirectory;
            string installInfo = Path.Combine(appDir, "_install.xml");
            string bulletin = Path.Combine(appDir, "update_bulletin.xml");
            // The install file points at Installer.exe inside the application directory.
            File.WriteAllText(installInfo, "<data><Path>" + Path.Combine(appDir, "Installer.exe") + "</Path></data>");
            File.WriteAllText(bulletin,
                "<data><feature name=\"Points\" desc=\"Faster points\" digest=\"d1\" timestamp=\"86400\" change-type=\"new\" />" +
                "<newversion ver=\"2.1.3\">Notes</newversion></data>");
            var previous = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Local);
            // Storing a known earlier time lets the dialog's last-check label be compared exactly,
            // using the "G" format.
            CheckForUpdatesCommand.StoreCheckTime(previous);
            try
            {
                var found = CheckForUpdates();

                // The 86400-second timestamp is shown as "02 January 1970" in the third column.
                Assert.Equal(new[] { "Points|Faster points|02 January 1970" }, found.Item1);
                Assert.Equal("New version found: 2.1.3", found.Item2);
                Assert.True(found.Item3);
                Assert.Equal("Previous check time: " + previous.ToString("G"), found.Item4);

                File.Delete(bulletin);
                var none = CheckForUpdates();

                Assert.Empty(none.Item1);
                Assert.Null(none.Item2);
                Assert.False(none.Item3);
                DateTime firstCheck = CheckForUpdatesCommand.GetCheckTime();
                // Each check saves its own time, so the stored time now moves past the seeded one.
                Assert.True(firstCheck > previous);

                File.Delete(installInfo);
                var noInstaller = CheckForUpdates();

                Assert.Empty(noInstaller.Item1);
                Assert.False(noInstaller.Item3);
            }
            finally
            {
                // File.Delete does nothing for a file that is already gone, so this cleanup runs
                // safely after the deletes in the test body.
                File.Delete(installInfo);
                File.Delete(bulletin);
            }
        }
    }
}
