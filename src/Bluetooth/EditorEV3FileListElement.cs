using System;
using System.Security.Cryptography;
using System.Text;

namespace Bluetooth {
    /// <summary>
    /// A file or folder in a listing of the simulated brick; a folder has no data and its name
    /// ends in "/".
    /// </summary>
    public class EditorEV3FileListElement : IEV3FileListElement {
        private readonly string name;
        private readonly byte[] data;

        public EditorEV3FileListElement (string name, byte[] data) {
            this.name = name;
            this.data = data;
        }

        public string Name {
            get {
                return name;
            }
        }

        public bool IsFolder {
            get {
                return data == null;
            }
        }

        public bool IsFile {
            get {
                return data != null;
            }
        }

        /// <summary>
        /// Upper-case hex, as the brick lists it; empty for a folder.
        /// </summary>
        public string MD5Checksum {
            get {
                if (data == null) {
                    return String.Empty;
                }
                StringBuilder sb = new StringBuilder ();
                foreach (byte b in MD5.Create ().ComputeHash (data)) {
                    sb.Append (b.ToString ("X2"));
                }
                return sb.ToString ();
            }
        }

        public int Size {
            get {
                return data == null ? 0 : data.Length;
            }
        }

        public override string ToString () {
            return name + " (" + Size + " bytes, MD5 " + MD5Checksum + ")";
        }
    }
}
