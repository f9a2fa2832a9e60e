/*
 * Tests the plug-in's enterprise service commands against one plug-in shared through the Plugin
 * collection fixture. They cover sign-in, connecting a project, uploading a drawing or a file's
 * folder into a local store, turning a download into queued imports, and exporting through a
 * temporary tools project. The store is the local folder behind the service owner's end point, and
 * it is emptied for each test so that every test starts with no stored files. Work that touches
 * the plug-in runs on the fixture's UI thread through Run or RunCommand, and results that arrive
 * later are polled with WaitFor. The last test drives the application caller directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using BraveLix;
using EntServiceAppLib;
using Xunit;

namespace CADOnPlugin2011.Tests
{
    /// <summary>
    /// Joins the Plugin collection, so these tests share one PluginFixture, one plug-in and one UI
    /// thread with the other classes in it, and they run one after another.
    /// </summary>
    [Collection("Plugin")]
    public class EnterpriseTests
    {
        private readonly PluginFixture Fixture;
        private readonly string Store;

        public EnterpriseTests(PluginFixture fixture)
        {
            Fixture = fixture;
            string appDir = Fixture.Plugin.ApplicationDirectory;
            // The end point is a URI whose local path is the store folder; deleting the folder
            // here means each test sees only the files it writes itself.
            Store = new Uri(new EnterpriseServiceOwner(appDir, string.Empty).EndPoint).LocalPath;
            if (Directory.Exists(Store))
                Directory.Delete(Store, true);
        }

        private void SignInWithSubscription()
        {
            // Each test that runs an enterprise command calls this first: it signs in, then marks
            // module 2 available.
            Fixture.RunCommand<EnterpriseLogonCommand>();
            Fixture.Plugin.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(2, true);
        }

        /// <summary>
        /// Counts the service's answers: each SetReady call adds one to Ready.
        /// </summary>
        private class Handler : IRequestEventsHandler
        {
            public int Ready;

            public void SetReady()
            {
                Ready++;
            }
        }

        [Fact]
        public void LogonSignsInAndShowsTheLogonCommandChecked()
        {
            Fixture.RunCommand<EnterpriseLogonCommand>();
            // Online is read on the UI thread and polled, so the test does not assume the sign-in
            // has finished when RunCommand returns.
            PluginFixture.WaitFor(() => Fixture.Run(() => Fixture.Plugin.Online));

            Assert.True(Fixture.Plugin.GetPluginCommand(typeof(EnterpriseLogonCommand)).IsChecked(null));
        }

        [Fact]
        public void ProjectManagerConnectsAProject()
        {
            SignInWithSubscription();
            Fixture.RunCommand<EnterpriseProjectManagerCommand>();

            Assert.True(Fixture.Plugin.IsProjectConnected);
        }

        [Fact]
        public void UploadOfTheCurrentDrawingSavesItIntoTheStore()
        {
            SignInWithSubscription();
            var drawing = Fixture.OpenDrawing("upload.dwg");
            string opened = drawing.Name;
            Fixture.RunCommand<EnterpriseUploadCurrentDrawingCommand>();

            string stored = Path.Combine(Store, "upload.dwg");
            // The stored file can appear after the command returns, so it is polled; OpenDrawing
            // wrote "drawing upload.dwg" into the file, and the copy must hold that text.
            PluginFixture.WaitFor(() => File.Exists(stored));
            Assert.Equal("drawing upload.dwg", File.ReadAllText(stored));
            // The upload leaves the drawing under a new name, and the current context's document
            // path must follow it.
            Assert.NotEqual(opened, drawing.Name);
            Assert.Equal(drawing.Name, Fixture.Plugin.CurrentContext.DocumentPath);
        }

        [Fact]
        public void UploadOfAFileCopiesItsFolder()
        {
            SignInWithSubscription();
            string folder = Path.Combine(Fixture.Folder, "export");
            Directory.CreateDirectory(Path.Combine(folder, "parts"));
            File.WriteAllText(Path.Combine(folder, "site.tp3"), "points");
            File.WriteAllText(Path.Combine(folder, "parts", "a.txt"), "part");

            // Calls the service's upload dialog method for site.tp3 directly on the UI thread; the
            // store is checked right after, so the whole export folder, including the parts
            // subfolder, must already be copied when the call returns.
            Fixture.Run(() => new EnterpriseMethodCaller("ShowUploadCurrentProjectDialog", Fixture.Plugin.EnterpriseServiceClient,
                Path.Combine(folder, "site.tp3"), Fixture.Plugin.CurrentContext));

            Assert.Equal("points", File.ReadAllText(Path.Combine(Store, "site.tp3")));
            Assert.Equal("part", File.ReadAllText(Path.Combine(Store, "parts", "a.txt")));
        }

        [Fact]
        public void DownloadQueuesAnImportOfEachStoredFile()
        {
            SignInWithSubscription();
            Directory.CreateDirectory(Store);
            File.WriteAllText(Path.Combine(Store, "points.txt"), "1,2,3");
            // NextCommands is private, so it is read by reflection; the download is expected to
            // queue its imports there.
            var queue = (IList)PluginFixture.Field(Fixture.Plugin, "NextCommands");

            Fixture.RunCommand<EnterpriseDownloadCommand>();
            // The queue is read and cleared on the UI thread; clearing it keeps the queued import
            // from being left in the shared plug-in for later tests.
            object[] queued = Fixture.Run(() => queue.Cast<object>().ToArray());
            Fixture.Run(() => queue.Clear());

            object import = Assert.Single(queued);
            Assert.Equal(typeof(ImportFileCommand), import.GetType().GetProperty("Type").GetValue(import));
            Assert.Same(Fixture.Plugin.CurrentContext, import.GetType().GetProperty("Context").GetValue(import));
            string parameter = (string)import.GetType().GetProperty("Parameter").GetValue(import);
            string file = parameter.Substring(3, parameter.Length - 4);
            Assert.Equal(",1," + file + ",", parameter);
            Assert.Equal("1,2,3", File.ReadAllText(file));
        }

        [Fact]
        public void ExportWritesTheTemporaryToolsProjectToTheNamedFileAndNeedsThatProject()
        {
            SignInWithSubscription();
            string output = Path.Combine(Fixture.Folder, "export.mjf");
            // The same fields as an import parameter, plus a fourth field holding a Guid.
            string parameter = ",1," + output + ",{063BDB45-D741-4CDD-B57E-BDA35FEAC7C3}";

            // The project loaded while the export runs is the temporary one it creates, and the
            // output must equal its text.
            string project = Fixture.ProjectLoadedBy(() => Fixture.RunCommand<ExportFileCommand>(parameter));

            Assert.Equal(File.ReadAllText(project), File.ReadAllText(output));

            // No temporary project can be made: a project open in the tools application is neither
            // exported nor closed.
            File.Delete(output);
            // A project is opened in the tools application from the plug-in's configuration, and
            // then the export runs with the configuration folder moved away.
            Fixture.Run(() => Fixture.Plugin.Application.CreateProject("open", Fixture.Folder, "CADOnPlugin",
                Path.Combine(Fixture.Plugin.ConfigurationDirectory, "CADOnPlugin.ttcfg")));
            string open = Fixture.ToolsProject;
            Fixture.WithoutConfiguration(() => Fixture.RunCommand<ExportFileCommand>(parameter));

            Assert.False(File.Exists(output));
            Assert.Equal(open, Fixture.ToolsProject);
            // Closed so that the shared application is left with no project.
            Fixture.Plugin.Application.CloseProject(true);
        }

        [Fact]
        public void EndPointIsEmptyWithoutTheSettingsFile()
        {
            // Fixture.Folder holds no settings file, so the owner has no end point.
            Assert.Equal(string.Empty, new EnterpriseServiceOwner(Fixture.Folder, string.Empty).EndPoint);
        }

        [Fact]
        public void CallerRefusesAMissingFolderIgnoresRequestsWhenDownloadingAndAnswersEachOtherRequestOnce()
        {
            string buffer = Path.Combine(Fixture.Folder, "buffer");
            Directory.CreateDirectory(buffer);
            var handler = new Handler();

            var upload = new EnterpriseServiceApplicationCaller(null) { FilePath = Path.Combine(Fixture.Folder, "missing", "site.tp3") };
            // An upload of a file whose folder does not exist throws at once.
            Assert.Throws<DirectoryNotFoundException>(() => upload.RequestCurrentProjectAsync(buffer, handler));

            var download = new EnterpriseServiceApplicationCaller(null) { Download = true, FilePath = Path.Combine(Fixture.Folder, "first.dwg") };
            // With Download set, the request is ignored: no answer is given, and nothing is
            // written to the buffer.
            download.RequestCurrentProjectAsync(buffer, handler);

            Assert.Equal(0, handler.Ready);
            Assert.Empty(Directory.GetFileSystemEntries(buffer));

            // The current drawing cannot be saved into a buffer folder that is gone: the service is
            // answered all the same.
            var drawing = new EnterpriseServiceApplicationCaller(null);
            Fixture.Run(() =>
            {
                // Init is given the UI thread's synchronization context, so the request is made on
                // that thread; its answer arrives later and is polled.
                drawing.Init(SynchronizationContext.Current);
                drawing.RequestCurrentProjectAsync(Path.Combine(Fixture.Folder, "gone"), handler);
            });
            PluginFixture.WaitFor(() => handler.Ready == 1);

            // Files to import are answered once, and so is an empty list.
            var importer = new EnterpriseServiceApplicationCaller(null);
            importer.ImportFilesAsync(new[] { "a.txt", "b.txt" }, handler);
            // These answers are checked without waiting, so each is given before ImportFilesAsync
            // returns: one answer for two files, and one more for an empty list.
            Assert.Equal(2, handler.Ready);
            importer.ImportFilesAsync(new string[0], handler);
            Assert.Equal(3, handler.Ready);
        }
    }
}
