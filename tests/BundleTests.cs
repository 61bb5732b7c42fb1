/*
 * Round-trips .ev3a bundles through EV3ABundleParser and EV3ABundleBuilder and checks what
 * survives. The first test packs the full sample, then parses and rebuilds it twice, and compares
 * entries across the three generations. The second hand-builds a zip whose view state is not JSON
 * and checks that the parser puts in a default.
 */
using System.Collections.Generic;
using System.Text;
using EV3Programs.Parser;
using EV3Programs.Unparser;
using Xunit;

namespace Tests
{
    public class BundleTests
    {
        [Fact]
        public void ReadingAndWritingABundleKeepsItsContent()
        {
            byte[] first = TestPrograms.PackEV3A(TestPrograms.Full);
            // Each pass parses a bundle and writes it again through a fresh builder, so comparing
            // second with third shows whether a rebuild is stable.
            byte[] second = EV3ABundleParser.ParseBundle(first, new EV3ABundleBuilder());
            byte[] third = EV3ABundleParser.ParseBundle(second, new EV3ABundleBuilder());

            Dictionary<string, byte[]> a = TestPrograms.Entries(first);
            Dictionary<string, byte[]> b = TestPrograms.Entries(second);
            Dictionary<string, byte[]> c = TestPrograms.Entries(third);
            // PackEV3A added the sound under the name Hello, so the rebuilt bundle holds exactly
            // these three entries.
            Assert.Equal(new[] { "Hello.rsf", "Program.ev3j", "Viewstate" }, new SortedSet<string>(b.Keys));
            Assert.Equal(TestPrograms.CustomSoundRsf, b["Hello.rsf"]);
            Assert.Equal(a["Viewstate"], b["Viewstate"]);
            Assert.Equal(a["Program.ev3j"], b["Program.ev3j"]);
            Assert.Equal(b["Program.ev3j"], c["Program.ev3j"]);
            // The custom sound inside the program keeps its bytes too.
            Assert.Contains("\"soundData\":\"AQAABB9AAACAgYKD\"", Encoding.UTF8.GetString(b["Program.ev3j"]));
        }

        [Fact]
        public void ABundleWithABrokenViewStateFallsBackToTheDefault()
        {
            var builder = new EV3ABundleBuilder();
            builder.OnBegin();
            builder.SetProgram(new EV3JProgramSource(TestPrograms.Full));
            // SetViewState is never called for this bundle, and only its program entry is copied
            // into the hand-made zip.
            byte[] noViewState = builder.OnEnd();
            var zip = new ZipWriter();
            zip.AddFile("Program.ev3j", TestPrograms.Entries(noViewState)["Program.ev3j"]);
            zip.AddFile("Viewstate", Encoding.UTF8.GetBytes("{ not json"));

            byte[] read = EV3ABundleParser.ParseBundle(zip.Close(), new EV3ABundleBuilder());

            Assert.Equal("{\"x0\":0,\"y0\":0,\"scale\":1}", Encoding.UTF8.GetString(TestPrograms.Entries(read)["Viewstate"]));
        }
    }
}
