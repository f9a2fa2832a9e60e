/*
 * Tests file-backed helpers by writing throwaway input files and checking what each parser or
 * helper returns. The helpers covered are the translation table, the update bulletin reader, the
 * project side-file names, the trash list, the command step chain and the document context lookup.
 * Each test builds its own input, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraveLix;
using Xunit;

namespace CADOnPlugin2011.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which is then overwritten; the file is left
        /// behind after the test.
        /// </summary>
        private static string WriteTemp(string contents)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, contents);
            return path;
        }

        [Fact]
        public void TranslationPairsBracketedLinesReadsPastARepeatedSourceAndFallsBackToTheSource()
        {
            var translate = new TranslateFile();
            // Lines pair up as source then translation. "[Save]" is paired with "[]", so an empty
            // translation falls back to the source text. The later "[Cancel]" repeat must not stop
            // "[Open]" from being read.
            translate.Load(WriteTemp("[Cancel]\n[Abbrechen]\n[Save]\n[]\nno bracket\n[Lost]\n[Cancel]\n[Abbrechen]\n[Open]\n[Öffnen]\n"));

            Assert.Equal("Abbrechen", translate.Translate("Cancel"));
            Assert.Equal("Save", translate.Translate("Save"));
            Assert.Equal("Öffnen", translate.Translate("Open"));
            Assert.Equal("Lost", translate.Translate("Lost"));
            // A "#$menu" suffix is dropped before lookup: a known key still translates, and an
            // unknown one like "Close" comes back without the suffix.
            Assert.Equal("Abbrechen", translate.Translate("Cancel#$menu"));
            Assert.Equal("Close", translate.Translate("Close#$menu"));
        }

        [Fact]
        public void UpdateInfoReadsFeaturesAndVersionAndRejectsABrokenFile()
        {
            UpdateInfo info = UpdateInfo.LoadFromXml(WriteTemp(
                "<data><feature name=\"A\" desc=\"a\" digest=\"1\" timestamp=\"86400\" change-type=\"newinstalled\" />" +
                "<feature name=\"B\" desc=\"b\" digest=\"2\" timestamp=\"\" change-type=\"other\" />" +
                "<newversion ver=\"3.1\">notes</newversion></data>"));

            // The timestamp is seconds since the Unix epoch, so 86400 is one day later, 2 January
            // 1970.
            Assert.Equal(new DateTime(1970, 1, 2), info.Features[0].TimeStamp);
            Assert.Equal(FeatureInfo.FeatureUpdateType.NewInstalledFeature, info.Features[0].UpdateType);
            // An empty timestamp gives DateTime.MinValue, and an unknown change-type gives NotSet
            // rather than an error.
            Assert.Equal(DateTime.MinValue, info.Features[1].TimeStamp);
            Assert.Equal(FeatureInfo.FeatureUpdateType.NotSet, info.Features[1].UpdateType);
            Assert.Equal("3.1", info.Versions[0].ToString());
            Assert.Equal("notes", info.Versions[0].ReleaseNotes);
            // A feature missing its other attributes, or a version that cannot be parsed, makes
            // the whole load return null.
            Assert.Null(UpdateInfo.LoadFromXml(WriteTemp("<data><feature name=\"A\" /></data>")));
            Assert.Null(UpdateInfo.LoadFromXml(WriteTemp("<data><newversion ver=\"x.1\" /></data>")));
        }

        [Fact]
        public void ProjectSideFilesReplaceTheLastExtension()
        {
            // Only the text after the last dot is replaced, so "site.v1.mjt" keeps "v1". The
            // directory is rejoined with a backslash.
            Assert.Equal("/d/p\\site.v1.options.jff", FileUtils.MakeOptionsFileName("/d/p/site.v1.mjt"));
            Assert.Equal("/d/p\\site.settings.jff", FileUtils.MakeSettingsFileName("/d/p/site.mjt"));
        }

        [Fact]
        public void EmptyingTheTrashDeletesTheListedFiles()
        {
            string file = WriteTemp("x");
            Trash.MoveFileToTrash(file);
            // Moving to trash only records the path; the file stays on disk until the trash is
            // emptied.
            Assert.True(File.Exists(file));

            Trash.EmptyTrash();

            Assert.False(File.Exists(file));
            // Emptying also removes the list file kept in the user directory.
            Assert.False(File.Exists(Path.Combine(FileUtils.GetUserDir(), "CADOnTrash.txt")));
        }

        [Fact]
        public void ChainRunsStepsInOrderAndDropsAThrowingStep()
        {
            var ran = new List<string>();
            var chain = new CommandActionChain("p", null);
            chain.AddAction((CommandContext c, object p, out PluginCommandResult r) => { ran.Add("first " + p); r = null; });
            // The throwing step must not escape ExecuteNext; it is skipped with a null result and
            // the chain moves on.
            chain.AddAction((CommandContext c, object p, out PluginCommandResult r) => { throw new InvalidOperationException(); });
            chain.AddAction((CommandContext c, object p, out PluginCommandResult r) => { ran.Add("third"); r = null; });

            for (int i = 0; i < 3; i++)
            {
                chain.ExecuteNext(out PluginCommandResult result);
                Assert.Null(result);
            }

            Assert.Equal(new[] { "first p", "third" }, ran);
            // Three calls consume all three steps, so the chain reports empty.
            Assert.True(chain.Empty);
        }

        [Fact]
        public void ContextsAreFoundByPathWithoutRegardToCase()
        {
            var contexts = new ContextCollection();
            var context = new CommandContext(null) { DocumentPath = @"C:\Work\Site.dwg" };
            contexts.Add(context);

            Assert.Same(context, contexts.Find(@"c:\work\SITE.DWG"));
            Assert.True(contexts.Contains(@"C:\WORK\site.dwg"));
            Assert.Null(contexts.Find(@"C:\Work\Other.dwg"));
        }
    }
}
