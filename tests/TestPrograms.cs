/*
 * Shared sample programs and zip helpers for the tests. Full is program JSON with one comment and
 * a main sequence of start, motor, light, a counted loop and a touch case switch whose second case
 * plays a custom sound. A second sequence is wired from the first. PackEV3A wraps such JSON in an
 * .ev3a bundle with a fixed view state and sound, and Entries unpacks a zip into name-to-bytes
 * pairs for comparison.
 */
using System.Collections.Generic;
using System.IO;
using EV3Programs.Representation;
using EV3Programs.Unparser;
using EV3Programs.Parser;
using ProgramConversion;

namespace Tests
{
    /// <summary>
    /// Programs in the app's program JSON, and helpers to pack and unpack them.
    /// </summary>
    public static class TestPrograms
    {
        /// <summary>An 8-byte RSF header followed by four samples.</summary>
        public static readonly byte[] CustomSoundRsf = { 0x01, 0x00, 0x00, 0x04, 0x1F, 0x40, 0x00, 0x00, 0x80, 0x81, 0x82, 0x83 };

        public const string Full = @"{
 ""comments"":[{""color"":""yellow"",""text"":""Drive"",""id"":""c1"",""x0"":10,""y0"":200,""w"":120,""h"":60}],
 ""sequences"":[
  {""id"":""s1"",""x0"":0,""y0"":0,""steps"":[
    {""id"":""b1"",""stype"":""Start""},
    {""id"":""b2"",""stype"":""Large-Motor"",""port"":""A"",""on"":{""power"":50},""dur"":{""dtype"":""rotations"",""rotations"":2},""off"":{""brake"":true}},
    {""id"":""b3"",""stype"":""Brick-Light"",""color"":""green"",""pattern"":""pulse""},
    {""id"":""b4"",""stype"":""Loop"",""until"":{""ctype"":""Count"",""count"":3},""w"":300,""htop"":40,""hbot"":40,
       ""body"":{""entry"":{""id"":""s2"",""x0"":0,""y0"":0,""steps"":[{""id"":""b5"",""stype"":""Play-Tone"",""freq"":440,""dur"":0.5,""vol"":50,""mode"":""wait""}]},""exit_from"":""s2""}},
    {""id"":""b6"",""stype"":""Case-Switch"",""disc"":{""mtype"":""Touch"",""port"":""1""},""default"":1,""w"":300,""htop"":40,""hbot"":40,
       ""cases"":[{""when"":0,""then"":{""entry"":{""id"":""s3"",""x0"":0,""y0"":0,""steps"":[{""id"":""b7"",""stype"":""Draw-Clear""}]},""exit_from"":""s3""}},
                {""when"":1,""then"":{""entry"":{""id"":""s4"",""x0"":0,""y0"":0,""steps"":[{""id"":""b8"",""stype"":""Play-Sound-File"",""file"":""Hello"",""type"":{""sndtype"":""custom"",""soundData"":""AQAABB9AAACAgYKD""},""vol"":80,""mode"":""once""}]},""exit_from"":""s4""}}]}
  ]},
  {""id"":""s5"",""x0"":400,""y0"":0,""wire_from"":""s1"",""steps"":[{""id"":""b9"",""stype"":""Wait"",""cond"":{""ctype"":""Time-Elapsed"",""amount"":1}}]}
 ]
}";

        /// <summary>Packs a program JSON with a view state and one sound into an .ev3a bundle.</summary>
        public static byte[] PackEV3A(string json)
        {
            var builder = new EV3ABundleBuilder();
            // As in every use in these tests, OnBegin comes before the setters and OnEnd returns
            // the finished bundle.
            builder.OnBegin();
            builder.SetProgram(new EV3JProgramSource(json));
            // BundleTests and ConversionTests check these values and Hello.rsf holding
            // CustomSoundRsf, so changing them changes what those tests expect.
            builder.SetViewState(12.5f, -3f, 1.5f);
            builder.AddSound("Hello", CustomSoundRsf);
            return builder.OnEnd();
        }

        public static Dictionary<string, byte[]> Entries(byte[] zip)
        {
            var entries = new Dictionary<string, byte[]>();
            // The zip is read from memory, and entry names become the keys, so tests index entries
            // by exact name such as Program.ev3j.
            using (var reader = new ZipReader(new MemoryStream(zip)))
            {
                foreach (string name in reader.FilenamesEndingWith(""))
                {
                    entries[name] = reader.ReadFile(name);
                }
            }
            return entries;
        }
    }

    /// <summary>Keeps a custom sound's name, as the brick keeps it.</summary>
    public class KeepNameRenamer : IResourceRenamer
    {
        /// <summary>
        /// The sound data is ignored; the name alone decides the file name.
        /// </summary>
        public string DetermineSoundFileName(string name, byte[] soundData)
        {
            return name;
        }
    }
}
