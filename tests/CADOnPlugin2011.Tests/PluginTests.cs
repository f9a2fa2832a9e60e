/*
 * Tests the plug-in's behaviour in the host against the plug-in shared through the Plugin
 * collection fixture. They cover what loading sets up and how switching drawings moves the current
 * context and rewrites the plug-in's ribbon tab. They also cover the tools program's run and the
 * command that starts it, the temporary tools project of an import, the progress dialog and the
 * about box. Host and UI calls go through the fixture's Run or Post, so they happen on its UI
 * thread, and the plug-in's private state is reached by reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using BraveLix;
using Xunit;
using Host = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CADOnPlugin2011.Tests
{
    [Collection("Plugin")]
    public class PluginTests
    {
        private readonly PluginFixture Fixture;

        public PluginTests(PluginFixture fixture)
        {
            Fixture = fixture;
        }

        private CommandContext ContextOf(Document drawing)
        {
            // Contexts is private, and contexts are looked up by the drawing's full name.
            return ((ContextCollection)PluginFixture.Field(Fixture.Plugin, "Contexts")).Find(drawing.Name);
        }

        [Fact]
        public void LoadingGivesTheOpenDrawingAContextAndLoadsEveryCommand()
        {
            PluginExtension plugin = Fixture.Plugin;

            // The first drawing was opened before the plug-in started, yet it still gets its own
            // context on load.
            Assert.True(plugin.Standalone);
            Assert.Equal(Fixture.Drawing.Name, ContextOf(Fixture.Drawing).DocumentPath);
            // Every non-generic command type in the plug-in's assembly must come back from
            // GetPluginCommand as an instance of exactly that type.
            foreach (Type type in typeof(PluginExtension).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(PluginCommandImpl)) && !t.ContainsGenericParameters))
                Assert.IsType(type, plugin.GetPluginCommand(type));
            string pluginFolder = Path.GetDirectoryName(typeof(PluginExtension).Assembly.Location);
            // Loading adds the plug-in folder, followed by a semicolon, to the host's trusted
            // paths.
            Assert.Contains(pluginFolder + ";", (string)Host.GetSystemVariable("TRUSTEDPATHS"));
            // The fixture read this value right after load: loading alone does not sign in.
            Assert.False(Fixture.OnlineAfterLoad);
        }

        [Fact]
        public void SwitchingDrawingsGivesEachItsContextAndRefreshesOurRibbonTab()
        {
            // Our tab holds a licence button whose macro ends in a space, the upload and options
            // buttons, and a split button with the tools macro; the options button starts disabled
            // with raw text.
            var license = new RibbonCommandButton { Macro = "SELVATRO_LICENSE " };
            var upload = new RibbonCommandButton { Macro = "SELVATRO_ENTERPRISE_UPLOAD" };
            var options = new RibbonCommandButton { Macro = "SELVATRO_ENTERPRISE_OPTIONS", Text = "ENTERPRISE_OPTIONS", IsEnabled = false };
            var tools = new RibbonSplitButton();
            tools.Items.Add(new RibbonCommandButton { Macro = "MAGNET_TOOLS" });
            var ours = new RibbonTab { Id = "ID_SELVATRO_MAGNET_STANDALONE_TAB", Name = "SELVATRO_TAB" };
            ours.Panels.Add(new RibbonPanel { Source = new RibbonPanelSource { Title = "Panel" } });
            foreach (RibbonItem item in new RibbonItem[] { license, upload, options, tools })
                ours.Panels[0].Source.Items.Add(item);
            // A second tab has the same name but another Id, so the test can show that only our
            // tab is matched.
            var other = new RibbonTab { Id = "ID_OTHER", Name = "SELVATRO_TAB" };
            other.Panels.Add(new RibbonPanel { Source = new RibbonPanelSource() });
            other.Panels[0].Source.Items.Add(new RibbonCommandButton { Macro = "SELVATRO_LICENSE" });
            var ribbon = new RibbonPaletteSet();
            ribbon.RibbonControl.Tabs.Add(ours);
            ribbon.RibbonControl.Tabs.Add(other);

            // Module 2 is made unavailable, and the upload button's state is expected to follow
            // it.
            Fixture.Plugin.EnterpriseServiceClient.BasicServiceControl.SetModuleAvailable(2, false);
            RibbonServices.RibbonPaletteSet = ribbon;
            try
            {
                // Opening a drawing makes it current, which sets off the context switch and the
                // ribbon refresh checked below.
                Document second = Fixture.OpenDrawing("second.dwg");

                Assert.Same(ContextOf(second), Fixture.Plugin.CurrentContext);
                Assert.Equal(second.Name, Fixture.Plugin.CurrentContext.DocumentPath);
                Assert.NotSame(ContextOf(Fixture.Drawing), Fixture.Plugin.CurrentContext);

                // The licence button and the tools split button are removed, and only upload and
                // options remain, in that order.
                Assert.Equal(new RibbonItem[] { upload, options }, ours.Panels[0].Source.Items);
                Assert.False(upload.IsEnabled);
                Assert.True(options.IsEnabled);
                Assert.False(options.IsChecked);
                Assert.Equal("Enterprise options", options.Text);
                Assert.Equal("Selvatro", ours.Name);
                // The other tab keeps its item and its name.
                Assert.Single(other.Panels[0].Source.Items);
                Assert.Equal("SELVATRO_TAB", other.Name);
            }
            finally
            {
                // Cleared so that later tests do not refresh this ribbon.
                RibbonServices.RibbonPaletteSet = null;
            }
        }

        [Fact]
        public void ToolsProgramBehindTheLicenceGateRunsForTheCurrentDrawingAndFollowsItsSaves()
        {
            PluginCommandImpl tools = Fixture.Plugin.GetPluginCommand(typeof(CADOnToolsCommand));
            Document drawing = Fixture.OpenDrawing("tools.dwg");
            string WorkingDocumentName()
            {
                new CADOnToolsWorkingDocumentHolder().GetWorkingDocumentName(out string name);
                return name;
            }

            Assert.True(tools.CanExecute(string.Empty));
            // The command can run, but it is not applicable with an empty parameter, so
            // RunCommand, which asserts both, is not used here.
            Assert.False(tools.IsApplicable(string.Empty));
            // The chain is run directly on the UI thread, and its results are not disposed.
            Fixture.Run(() =>
            {
                tools.Execute(string.Empty, Fixture.Plugin.CurrentContext, out CommandActionChain chain);
                while (!chain.Empty)
                    chain.ExecuteNext(out PluginCommandResult result);
            });

            Process process = SelvatroToolsProcess.Process;
            Assert.NotNull(process);
            try
            {
                Assert.False(process.HasExited);
                // While the program runs, the command cannot be started again, and the working
                // document is the current drawing.
                Assert.False(tools.CanExecute(string.Empty));
                Assert.Equal(drawing.Name, WorkingDocumentName());
                string saved = Path.Combine(Fixture.Folder, "tools saved.dwg");
                // After SaveAs under a new name, the working document name follows the save.
                Fixture.Run(() => drawing.Database.SaveAs(saved, DwgVersion.AC1027));
                Assert.Equal(saved, WorkingDocumentName());
            }
            finally
            {
                process.Kill();
            }
            // The program's exit is noticed after Kill returns, so CanExecute is polled until it
            // is true again.
            PluginFixture.WaitFor(() => tools.CanExecute(string.Empty));
        }

        [Fact]
        public void ImportReadsTheFileIntoATemporaryToolsProjectAndClosesIt()
        {
            string points = Path.Combine(Fixture.Folder, "import.txt");
            File.WriteAllText(points, "1,2,3");

            // The loaded project's text must end with the file's text, and no tools project is
            // left open afterwards.
            string project = Fixture.ProjectLoadedBy(() => Fixture.RunCommand<ImportFileCommand>(",1," + points + ","));

            Assert.EndsWith("1,2,3", File.ReadAllText(project));
            Assert.Null(Fixture.ToolsProject);
        }

        [Fact]
        public void ProgressIsShownWhileASessionRunsAndClosesAtFullProgress()
        {
            var progress = new BraveLix.ProgressBar();

            // A Running state shows the dialog at 0%; a progress message then replaces its text,
            // and full progress disposes it.
            Fixture.Run(() => progress.OnSessionState(jpcomLib.ESessionState.Running));
            ProgressDialog dialog = Fixture.WaitForForm<ProgressDialog>();
            Assert.Equal("0%", Fixture.Run(() => dialog.Text));
            Fixture.Run(() => progress.OnSessionProgress(40, "Importing"));
            Assert.Equal("Importing", Fixture.Run(() => dialog.Text));
            Fixture.Run(() => progress.OnSessionProgress(100, "Done"));

            Assert.True(Fixture.Run(() => dialog.IsDisposed));
        }

        [Fact]
        public void AboutShowsTheAssemblyTexts()
        {
            // Posted rather than run, so the test thread does not wait for the call and finds the
            // dialog by polling.
            Fixture.Post(() => Fixture.Plugin.SelvatroAbout());
            AboutDialog dialog = Fixture.WaitForForm<AboutDialog>();
            // Texts are read in control order, and the dialog is closed before the assertion so
            // that a failure does not leave it open.
            string[] texts = Fixture.Run(() => dialog.Controls.Cast<Control>().Select(c => c.Text).ToArray());
            Fixture.Run(() => dialog.Close());

            Assert.Equal(new[] { "CADOn Plugin", "1.9.1210", "Selvatro Tools and Enterprise commands for the CAD host.",
                "Selvatro CADOn Plugin", "Copyright © BraveLix 2019", "Build date: 2019-12-10 (build 1912101335)", "OK" }, texts);
        }
    }
}
