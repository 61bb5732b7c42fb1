/*
 * Builds a zip archive entirely in memory. AddFile writes one entry per call, stamped with the
 * current time. Close finishes the archive, releases both streams and returns the archive bytes.
 */
using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace EV3Programs.Unparser {
    
    public class ZipWriter : IDisposable {

        private readonly MemoryStream mems;
        private readonly ZipOutputStream zos;

        public ZipWriter() {
            mems = new MemoryStream();
            zos = new ZipOutputStream(mems);
        }

        /// <summary>
        /// Dispose releases only the zip stream; Close is the way to get the archive bytes out.
        /// </summary>
        void IDisposable.Dispose() {
            zos.Dispose();
        }

        public void AddFile(string name, byte[] data) {
            var entry = new ZipEntry(name);
            entry.DateTime = DateTime.Now;
            entry.Size = data.Length;
            zos.PutNextEntry(entry);
            zos.Write(data, 0, data.Length);
            zos.CloseEntry();
        }

        public byte[] Close() {
            zos.Finish();
            zos.Close();
            var res = mems.ToArray();
            mems.Dispose();
            return res;
        }
    }

} // end namespace EV3Programs.Unparser
