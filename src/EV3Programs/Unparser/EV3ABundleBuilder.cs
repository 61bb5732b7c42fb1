/*
 * Packs a program bundle into an in-memory zip and returns its bytes. OnBegin must run first,
 * because every other method writes into the zip writer it creates. Each Set or Add call then adds
 * one zip entry. OnEnd closes the writer and returns the finished archive. A later OnBegin starts
 * over with a new writer.
 */
using System.Text;
using LitJson;

namespace EV3Programs.Unparser
{
    public class EV3ABundleBuilder : Representation.BundleBuilder<byte[]>
    {
        private ZipWriter zipWriter;

        public void OnBegin()
        {
            zipWriter = new ZipWriter();
        }

        public byte[] OnEnd()
        {
            return zipWriter.Close();
        }

        public void SetProgram(Representation.ProgramSource programSource)
        {
            // Walks the program source through the serializing builder, which produces the
            // program's JSON text. That text is stored as "Program.ev3j" in UTF-8.
            string program = programSource.RunThroughBuilder<SerializerScope, SerializerScope, SerializerSequence, SerializerStep, SerializerMotorDur, SerializerCondition, SerializerBranch, SerializerSource, SerializerSource, string>(new SerializingProgramBuilder());
            zipWriter.AddFile("Program.ev3j", Encoding.UTF8.GetBytes(program));
        }

        public void SetViewState(float x, float y, float scale)
        {
            // Writes a single JSON object with the keys "x0", "y0" and "scale", in that order,
            // into the "Viewstate" entry.
            var jsonWriter = new JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("x0");
            jsonWriter.Write(x);
            jsonWriter.WritePropertyName("y0");
            jsonWriter.Write(y);
            jsonWriter.WritePropertyName("scale");
            jsonWriter.Write(scale);
            jsonWriter.WriteObjectEnd();
            string viewstate = jsonWriter.ToString();
            zipWriter.AddFile("Viewstate", Encoding.UTF8.GetBytes(viewstate));
        }

        public void AddSound(string name, byte[] data)
        {
            // The extension marks the asset type: ".rsf" for sounds and ".rgf" for images.
            zipWriter.AddFile(name + ".rsf", data);
        }

        public void AddImage(string name, byte[] data)
        {
            zipWriter.AddFile(name + ".rgf", data);
        }
    }
}
