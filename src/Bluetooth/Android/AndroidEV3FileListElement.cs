namespace Bluetooth.Android
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Android implementation of the EV3FileLIstElement
    /// </summary>
    public class AndroidEV3FileListElement : IAndroidWrapper, IEV3FileListElement
    {
        private AndroidJavaObject javaObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidEV3FileListElement"/> class.
        /// </summary>
        /// <param name="ev3File">Ev3 file.</param>
        public AndroidEV3FileListElement(AndroidJavaObject ev3File)
        {
            // Each property below calls into this Java object on every read, so values are never
            // cached.
            this.javaObject = ev3File;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // Read fresh from Java on each access, so two reads may differ if the Java object
            // changes.
            get { return this.javaObject.Call<string>("getName"); }
        }

        /// <summary>
        /// Gets a value indicating whether this file list element is a folder
        /// </summary>
        /// <value><c>true</c> if this instance is folder; otherwise, <c>false</c>.</value>
        public bool IsFolder
        {
            get { return this.javaObject.Call<bool>("isFolder"); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a file.
        /// </summary>
        public bool IsFile
        {
            get { return this.javaObject.Call<bool>("isFile"); }
        }

        /// <summary>
        /// Gets the MD5Checksum
        /// </summary>
        public string MD5Checksum
        {
            get { return this.javaObject.Call<string>("getMD5Checksum"); }
        }

        /// <summary>
        /// Gets the EV3File size
        /// </summary>
        public int Size
        {
            // Returned as int, so a size beyond int range cannot be shown.
            get { return this.javaObject.Call<int>("getSize"); }
        }

        /// <summary>
        /// Returns the AndroidEV3FileListElement as a String
        /// </summary>
        /// <returns>The AndroidEV3FileListElement as string</returns>
        public override String ToString()
        {
            // Uses the Java text so the log output matches the Java side.
            return this.javaObject.Call<string>("toString");
        }

        /// <summary>
        /// Android specific interface
        /// </summary>
        public AndroidJavaObject JavaObject
        {
            get { return this.javaObject; }
        }
    }
}
