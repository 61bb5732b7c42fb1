/*
 * Compiles the shared test program and checks the bytecode: JSON and its packed bundle compile
 * alike, a repeat-mode tone compiles the same whatever its duration, a tank step on one port twice
 * is refused, and a sensor mode's port parameter is the sensor's own definition.
 */
using System;
using System.Text;
using EV3Programs.Common;
using EV3Programs.Compiler;
using Xunit;

namespace Tests
{
    public class CompilerTests
    {
        [Fact]
        public void CompilesProgramJsonAndItsBundleToTheSameBytecode()
        {
            // KeepNameRenamer in both compiles, so only the input form differs.
            CompilationResult fromJson = CompilerAPI.CompileJson(TestPrograms.Full, new KeepNameRenamer());
            CompilationResult fromBundle = CompilerAPI.CompileEV3A(TestPrograms.PackEV3A(TestPrograms.Full), new KeepNameRenamer());

            byte[] rbf = fromJson.rbf;
            Assert.Equal("LEGO", Encoding.ASCII.GetString(rbf, 0, 4));
            // Header: four ASCII magic bytes, the file's own length as an int at offset 4, and a
            // 16-bit 104 at offset 8.
            Assert.Equal(rbf.Length, BitConverter.ToInt32(rbf, 4));
            Assert.Equal(104, BitConverter.ToInt16(rbf, 8));
            Assert.Empty(fromJson.warnings);
            Assert.Equal(rbf, fromBundle.rbf);
            // The stock sound Hello is among the used assets.
            Assert.Contains(fromJson.usedAssets.Keys, a => a.ToString().Contains("Hello"));
        }

        [Fact]
        public void APlayToneInRepeatModeSoundsWhateverItsDuration()
        {
            // Replaces the wait-mode tone in TestPrograms.Full with a repeat-mode one of the given
            // duration, then compiles.
            Func<string, byte[]> repeat = dur => CompilerAPI.CompileJson(TestPrograms.Full.Replace(
                @"""dur"":0.5,""vol"":50,""mode"":""wait""", @"""dur"":" + dur + @",""vol"":50,""mode"":""repeat"""), new KeepNameRenamer()).rbf;

            // Durations 1 and 0 must give identical bytes.
            Assert.Equal(repeat("1"), repeat("0"));
        }

        [Fact]
        public void RefusesAnInvalidProgram()
        {
            // Steering and tank steps need two different ports.
            string json = TestPrograms.Full.Replace(
                @"{""id"":""b7"",""stype"":""Draw-Clear""}",
                @"{""id"":""b7"",""stype"":""Move-Tank"",""port1"":""B"",""port2"":""B"",""off"":{""brake"":true}}");
            var ex = Assert.Throws<ProgramValidityException>(() => CompilerAPI.CompileJson(json, new KeepNameRenamer()));
            Assert.Contains("port pair", ex.Message);
        }

        [Fact]
        public void EachSensorSourceCarriesTheSensorsPort()
        {
            // Same reference, not just an equal copy of the color sensor port definition.
            Assert.Same(BlockDefs.BlockDefs.p_ColorSensor_Port, BlockDefs.BlockDefs.dms_Color.PortParameterDefinition());
        }
    }
}
