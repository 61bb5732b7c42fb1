/*
 * Converts programs between the app's .ev3a bundles and the share (.ev3m) and desktop (.ev3)
 * formats through UserProgramManager. ShareFile hand-builds a minimal share zip from a project
 * XML, a program XML wrapped around a block diagram, and a sound. Import can then be checked block
 * by block, and broken input must be refused with an IOException. The round-trip tests export a
 * packed program, import it, export and import it again, and compare the two imports rather than
 * the source. The desktop test only inspects the zip's entries and the block targets written into
 * the .ev3p.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EV3Programs.Compiler;
using EV3Programs.Unparser;
using Managers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ConversionTests
    {
        /// <summary>The full sample with a colour switch, and a comment holding a quote and a line break.</summary>
        private static readonly string Program = TestPrograms.Full
            .Replace(@"""mtype"":""Touch""", @"""mtype"":""Color""")
            .Replace(@"""text"":""Drive""", @"""text"":""Say \""hi\""\nthen drive""");

        /// <summary>
        /// A loop holding a Record sound never recorded; touch, brick-button and IR-compare switches
        /// in a row, a block after them; a loose switch on the canvas.
        /// </summary>
        private const string Switches = @"{
 ""sequences"":[
  {""id"":""s1"",""x0"":0,""y0"":0,""steps"":[
    {""id"":""b1"",""stype"":""Start""},
    {""id"":""b2"",""stype"":""Loop"",""until"":{""ctype"":""Count"",""count"":2},""w"":900,""htop"":40,""hbot"":40,
       ""body"":{""entry"":{""id"":""s2"",""x0"":0,""y0"":0,""steps"":[{""id"":""b3"",""stype"":""Play-Sound-File"",""file"":""My Sound"",""type"":{""sndtype"":""custom"",""soundData"":""AQAAAB9AAAA=""},""vol"":100,""mode"":""wait""}]},""exit_from"":""s2""}},
    {""id"":""b4"",""stype"":""If-Switch"",""cond"":{""ctype"":""Discrete"",""source"":{""mtype"":""Touch"",""port"":""1""},""is_in"":[1]},""w"":900,""htop"":40,""hbot"":40,
       ""then"":{""entry"":{""id"":""s3"",""x0"":0,""y0"":0,""steps"":[{""id"":""b5"",""stype"":""Draw-Clear""}]},""exit_from"":""s3""},
       ""else"":{""entry"":{""id"":""s4"",""x0"":0,""y0"":0,""steps"":[{""id"":""b6"",""stype"":""Draw-Clear""}]},""exit_from"":""s4""}},
    {""id"":""b7"",""stype"":""Case-Switch"",""disc"":{""mtype"":""Pressed-Brick-Button""},""default"":1,""w"":900,""htop"":40,""hbot"":40,
       ""cases"":[{""when"":0,""then"":{""entry"":{""id"":""s5"",""x0"":0,""y0"":0,""steps"":[{""id"":""b8"",""stype"":""Draw-Clear""}]},""exit_from"":""s5""}},
                {""when"":1,""then"":{""entry"":{""id"":""s6"",""x0"":0,""y0"":0,""steps"":[{""id"":""b9"",""stype"":""Draw-Clear""}]},""exit_from"":""s6""}}]},
    {""id"":""b10"",""stype"":""If-Switch"",""cond"":{""ctype"":""Absolute"",""source"":{""mtype"":""IR-Proximity"",""port"":""4""},""comparison"":""<"",""threshold"":50},""w"":900,""htop"":40,""hbot"":40,
       ""then"":{""entry"":{""id"":""s7"",""x0"":0,""y0"":0,""steps"":[{""id"":""b11"",""stype"":""Draw-Clear""}]},""exit_from"":""s7""},
       ""else"":{""entry"":{""id"":""s8"",""x0"":0,""y0"":0,""steps"":[{""id"":""b12"",""stype"":""Draw-Clear""}]},""exit_from"":""s8""}},
    {""id"":""b13"",""stype"":""Draw-Clear""}
  ]},
  {""id"":""s9"",""x0"":0,""y0"":-1500,""steps"":[
    {""id"":""b14"",""stype"":""If-Switch"",""cond"":{""ctype"":""Discrete"",""source"":{""mtype"":""Touch"",""port"":""2""},""is_in"":[1]},""w"":900,""htop"":40,""hbot"":40,
       ""then"":{""entry"":{""id"":""s10"",""x0"":0,""y0"":0,""steps"":[{""id"":""b15"",""stype"":""Draw-Clear""}]},""exit_from"":""s10""},
       ""else"":{""entry"":{""id"":""s11"",""x0"":0,""y0"":0,""steps"":[{""id"":""b16"",""stype"":""Draw-Clear""}]},""exit_from"":""s11""}}
  ]}
 ]
}";

        /// <summary>
        /// XML namespaces of the program format. ShareFile puts the root and BlockDiagram elements
        /// in PF and binds prefix x to X3 and prefix p to PF for the Diagram markup.
        /// </summary>
        private const string PF = "http://www.ni.com/PlatformFramework";
        private const string X3 = "http://www.ni.com/X3";

        /// <summary>
        /// Names one source file, P.ev3p, which is the entry name ShareFile stores the program XML
        /// under.
        /// </summary>
        private static readonly string Project =
            "<Target xmlns='" + PF + "' Name='Brick'><SourceFileReference Name='P' StoragePath='P.ev3p' /></Target>";

        /// <summary>Start → light → clear, and a lone block; the clear block's in-terminal is off the light's out-terminal.</summary>
        private const string Diagram =
            "<x:StartBlock Id='1' Bounds='0 0 90 138'><p:Terminal Id='SequenceOut' Hotspot='90 91' /></x:StartBlock>" +
            "<x:ConfigurableMethodCall Id='2' Bounds='90 0 110 138' Target='LedOn\\.gvi'>" +
            "<x:ConfigurableTerminal Id='Color' ConfiguredValue='2' /><x:ConfigurableTerminal Id='Pulse' ConfiguredValue='True' />" +
            "<p:Terminal Id='SequenceIn' Hotspot='0 91' /><p:Terminal Id='SequenceOut' Hotspot='110 91' /></x:ConfigurableMethodCall>" +
            "<x:ConfigurableMethodCall Id='3' Bounds='400 0 110 138' Target='DisplayClear\\.gvi'><p:Terminal Id='SequenceIn' Hotspot='0 91' /></x:ConfigurableMethodCall>" +
            "<x:ConfigurableMethodCall Id='4' Bounds='0 300 110 138' Target='LedOff\\.gvi' />" +
            "<p:Wire Id='5' Joints='N(1:SequenceOut) N(2:SequenceIn)' /><p:Wire Id='6' Joints='N(2:SequenceOut) h(20) N(3:SequenceIn)' />";

        /// <summary>
        /// programFile becomes the root element's name, so a test can swap in a wrong root. The
        /// diagram goes inside BlockDiagram unchanged. The sound is stored as Beep.rsf, and the
        /// import test expects it back under that name.
        /// </summary>
        private static byte[] ShareFile(string programFile, string diagram)
        {
            var zip = new ZipWriter();
            zip.AddFile("Project.lvproject", Encoding.UTF8.GetBytes(Project));
            zip.AddFile("P.ev3p", Encoding.UTF8.GetBytes("<" + programFile + " xmlns='" + PF + "'><VirtualInstrument xmlns='http://www.ni.com/LabVIEW.VI'>"
                + "<BlockDiagram xmlns:x='" + X3 + "' xmlns:p='" + PF + "'>" + diagram + "</BlockDiagram></VirtualInstrument></" + programFile + ">"));
            zip.AddFile("Beep.rsf", TestPrograms.CustomSoundRsf);
            return zip.Close();
        }

        /// <summary>
        /// Each call makes a fresh GameObject with its own UserProgramManager component, so no
        /// manager state carries between tests.
        /// </summary>
        private static UserProgramManager Manager()
        {
            return new GameObject("UserProgramManager").AddComponent<UserProgramManager>();
        }

        /// <summary>
        /// Reads the program JSON out of the bundle bytes that a UserProgram holds.
        /// </summary>
        private static string ProgramJson(UserProgram program)
        {
            return Encoding.UTF8.GetString(TestPrograms.Entries(program.Bytes)["Program.ev3j"]);
        }

        [Fact]
        public void ImportsAShareFileIntoAProgram()
        {
            UserProgram program = Manager().GetUserProgramForEV3M("Shared", new MemoryStream(ShareFile("SourceFile", Diagram)));

            Assert.Equal("Shared", program.Name);
            Assert.Equal(TestPrograms.CustomSoundRsf, TestPrograms.Entries(program.Bytes)["Beep.rsf"]);
            string json = ProgramJson(program);
            // Blocks keep their ids; a wire whose ends meet chains blocks, one whose ends do not
            // starts a sequence wired from the first, and an unwired block stands alone.
            Assert.Contains(@"{""id"":""seq1"",""steps"":[{""stype"":""Start"",""id"":""1""},{""stype"":""Brick-Light"",""color"":""red"",""pattern"":""pulse"",""id"":""2""}],""x0"":0,""y0"":-276}", json);
            // The expected places fit x0 = 2 × x and y0 = −2 × (y + 138) from each block's Bounds.
            // Block 3 at x 400 gives 800, block 4 at y 300 gives −2 × 438 = −876, and the blocks
            // at y 0 give −276.
            Assert.Contains(@"{""id"":""seq3"",""steps"":[{""stype"":""Draw-Clear"",""id"":""3""}],""x0"":800,""y0"":-276,""wire_from"":""seq1""}", json);
            // LedOff has no configured terminals and comes out black and constant, while block 2's
            // Color 2 and Pulse True come out red and pulse.
            Assert.Contains(@"{""id"":""seq4"",""steps"":[{""stype"":""Brick-Light"",""color"":""black"",""pattern"":""constant"",""id"":""4""}],""x0"":0,""y0"":-876}", json);
        }

        /// <summary>
        /// Two ways a share file is refused: a root element named Project where the program file is
        /// expected, and an element from a foreign namespace inside the block diagram. Each must
        /// throw IOException with the given text.
        /// </summary>
        [Theory]
        [InlineData("Project", "", "Not an EV3P file")]
        [InlineData("SourceFile", "<Stray xmlns='urn:other' />", "Unrecognized element")]
        public void RefusesABrokenShareFile(string programFile, string extra, string message)
        {
            byte[] file = ShareFile(programFile, Diagram + extra);
            var e = Assert.Throws<IOException>(() => Manager().GetUserProgramForEV3M("Broken", new MemoryStream(file)));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void ExportsToTheTabletFormatAndReadsTheSameProgramBack()
        {
            UserProgramManager manager = Manager();
            // Under de-DE the decimal separator is a comma, so a number formatted with the current
            // culture would break values like 12.5 in the view state and the JSON. The finally
            // block puts the culture back for later tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var original = new UserProgram("Robot", TestPrograms.PackEV3A(Program));
                // true asks for the tablet .ev3m form, whose path ends in the program's name;
                // false, in ExportsToTheDesktopFormat, gives .ev3.
                string path = UserProgramManager.ExportUserProgramToEV3Format(original, true);
                Assert.EndsWith("Robot.ev3m", path);
                // Reading the export back and exporting again makes first and second two imports
                // of the same program, which must then match entry for entry.
                UserProgram first = manager.GetUserProgramForEV3M("Robot", new MemoryStream(File.ReadAllBytes(path)));
                path = UserProgramManager.ExportUserProgramToEV3Format(first, true);
                UserProgram second = manager.GetUserProgramForEV3M("Robot", new MemoryStream(File.ReadAllBytes(path)));

                Dictionary<string, byte[]> a = TestPrograms.Entries(first.Bytes);
                Dictionary<string, byte[]> b = TestPrograms.Entries(second.Bytes);
                Assert.Equal(TestPrograms.CustomSoundRsf, b["Hello.rsf"]);
                // The view state set by PackEV3A survives two conversions with its fractions
                // intact.
                Assert.Equal("{\"x0\":12.5,\"y0\":-3,\"scale\":1.5}", Encoding.UTF8.GetString(b["Viewstate"]));
                Assert.Equal(Encoding.UTF8.GetString(a["Program.ev3j"]), Encoding.UTF8.GetString(b["Program.ev3j"]));
                Assert.Contains(@"""y0"":200,""w"":120,""h"":60,""color"":""yellow"",""text"":""Say \""hi\""\nthen drive""", ProgramJson(second));
                // The twice-converted program must still compile with no warnings while custom
                // sounds keep their names.
                Assert.Empty(CompilerAPI.CompileEV3A(second.Bytes, new KeepNameRenamer()).warnings);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SwitchesAndAnUnrecordedSoundComeBackTheSame()
        {
            UserProgramManager manager = Manager();
            string path = UserProgramManager.ExportUserProgramToEV3Format(new UserProgram("Switches", TestPrograms.PackEV3A(Switches)), true);
            UserProgram first = manager.GetUserProgramForEV3M("Switches", new MemoryStream(File.ReadAllBytes(path)));
            path = UserProgramManager.ExportUserProgramToEV3Format(first, true);
            UserProgram second = manager.GetUserProgramForEV3M("Switches", new MemoryStream(File.ReadAllBytes(path)));

            string json = ProgramJson(first);
            Assert.Equal(json, ProgramJson(second));
            // The loop and every switch keep their width, the block after the switches stays in
            // their sequence, and the sound keeps its empty recording.
            Assert.Equal(5, Regex.Matches(json, @"""w"":900\.0,").Count);
            Assert.DoesNotContain("wire_from", json);
            // The keys come back as soundData then sndtype, the reverse of the source order, with
            // the recording's data unchanged.
            Assert.Contains(@"""type"":{""soundData"":""AQAAAB9AAAA="",""sndtype"":""custom""}", json);
        }

        [Fact]
        public void ExportsToTheDesktopFormat()
        {
            var program = new UserProgram("Robot", TestPrograms.PackEV3A(Program));
            string path = UserProgramManager.ExportUserProgramToEV3Format(program, false);

            Assert.EndsWith("Robot.ev3", path);
            Dictionary<string, byte[]> entries = TestPrograms.Entries(File.ReadAllBytes(path));
            // The program file is named after the program, Robot.ev3p, and the project file points
            // at it through StoragePath.
            Assert.Equal(new[] { "___ProjectTitle", "Activity.x3a", "ActivityAssets.laz", "Hello.rsf", "Project.lvprojx", "Robot.ev3p" }, new SortedSet<string>(entries.Keys));
            Assert.Equal(TestPrograms.CustomSoundRsf, entries["Hello.rsf"]);
            Assert.Contains("StoragePath=\"Robot.ev3p\"", Encoding.UTF8.GetString(entries["Project.lvprojx"]));
            string ev3p = Encoding.UTF8.GetString(entries["Robot.ev3p"]);
            // One target per kind of block in the colour-switch sample, each written with a
            // backslash before the dot as in the Diagram targets. Every one must appear in the
            // program XML.
            foreach (string target in new[] { "StartBlock\\.vix", "MotorDistanceRotations\\.vix", "LedReset\\.vix", "LoopIndex\\.vix", "PlayTone\\.vix", "ColorValue\\.vix", "DisplayClear\\.vix", "PlaySoundFile\\.vix", "TimeCompare\\.vix" })
            {
                Assert.Contains(target, ev3p);
            }
            // The comment's quote and line break appear literally in the XML Content, not as JSON
            // escapes.
            Assert.Contains("<Content>Say \"hi\"\nthen drive</Content>", ev3p);
        }
    }
}
