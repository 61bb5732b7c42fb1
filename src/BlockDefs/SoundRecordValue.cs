namespace BlockDefs{

    /// <summary>
    /// An enum value that represents an actual recorded sound file.
    /// </summary>    
    public class SoundRecordValue : EnumValue {
        /// <summary>
        /// Sound binary representation.
        /// </summary>
        public readonly byte[] soundData;
        
        /// <summary>
        /// Filename of the sound.
        /// </summary>
        public readonly string filename;

        /// <summary>
        /// The filename serves as XML ID, value and suffix, so the recording is identified by its
        /// filename.
        /// </summary>
        public SoundRecordValue(string filename, byte[] soundData) 
            : base(filename, filename, filename) {
            // The array reference is stored as passed; later changes made through the caller's
            // reference show up here.
            this.soundData = soundData;
            this.filename = filename;
        }
        
        /// <summary>
        /// The ToString of an sound file value is the value itself.<br/>
        /// ToString is what appears to users when the value is converted to string
        /// </summary>
        public override string ToString () {
            return filename;
        }
    }
}
