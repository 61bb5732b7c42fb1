/*
 * Represents one saved program: a file path, the bundle bytes held in memory, and a guid kept in
 * PlayerPrefs under a key taken from the program's name. Bytes are read from disk lazily when none
 * are held, IsDirty compares SHA-1 hashes of memory and file, and Persist writes the file and then
 * the metadata. Test programs use a separate folder and are made only while the TESTPROGRAMS
 * feature is on.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using Persistence;
using Managers;
using LitJson;
using System.Security.Cryptography;
using System.Reflection;

public class UserProgram : System.Object
{
	public const string PROGRAMS_FOLDER = "";
	public const string TEST_PROGRAMS_FOLDER = "Testprograms";
	/// <summary>
	/// Both null and a zero-length array count as not loaded.
	/// </summary>
	private byte[] bytes; // when set to null, they will be loaded from the disk lazily
	public string guid;
    private static readonly LEGO.WelraLor.Logger.ILog logger = LEGO.WelraLor.Logger.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public string Path {
		get;
		set;
	}

	public string Name {
		get{
			return System.IO.Path.GetFileNameWithoutExtension(Path);
		}
	}

	public byte[] Bytes {
		get {
			// Once loaded the bytes are cached, so later changes to the file are not seen; if the
			// file is missing, whatever is held is returned.
			if (bytes == null || bytes.Length == 0) {
				if (Exists ()) {
					using (FileStream fs = new FileStream(Path, FileMode.Open)) {
                        logger.Debug("Lazy loading contents of '" + Path + "'");
                        bytes = PersistenceUtil.ReadFully(fs);
					}
				}
			}
			return bytes;
		}
		set {
			bytes = value;
		}
	}

	public bool IsNew { get; set; }

	/// <summary>
	/// Initializes the guid of the program. Makes sure that the guid from a previusly
	/// loaded program with the same name is restored. Otherwise, it creates anew.
	/// </summary>
	private void SetGuids(){
		// The key comes from Name, the file name without extension, so moving Path to another file
		// name changes which record is used.
		string key = UserProgramManager.ProgramStorageKey (Name);
		if (PlayerPrefs.HasKey (key)) {
			string jsonStr = PlayerPrefs.GetString (key);
			var dict = JsonMapper.ToObject<Dictionary<string, object>>(jsonStr);
			// A stored record without a string guid gets a fresh guid, which is saved only when
			// PersistMetadata runs.
			guid = ValueFromDict (dict, "guid", Guid.NewGuid().ToString());
		} else {
			guid = Guid.NewGuid ().ToString ();
		}
	}

	private static string ValueFromDict(Dictionary<string, object> dictionary, String key,  string defaultValue)
	{
		string str = null;
		if(dictionary.ContainsKey(key)){
			object obj;
			dictionary.TryGetValue (key, out obj);
			str = obj as string;
		}
		return str != null ? str : defaultValue;
	}

	public UserProgram(string name) : this(
		name,
		UserProgramManager.PathForProgramName(name))
	{
	}

	/// <summary>
	/// Needs an existing file; its contents are read lazily on first Bytes access, not here.
	/// </summary>
	private UserProgram(string name, string path)
	{
		Path = path;		
		if (string.IsNullOrEmpty(Path))
		{
			throw new ArgumentException("Path must not be null or empty");
		}
		if (!File.Exists(Path))
		{
			throw new FileNotFoundException("No program found at '"+ Path +"'");
		}
		SetGuids ();
	}

	/// <summary>
	/// No file check: the path is computed and the bytes are held in memory, so the program stays
	/// dirty until it is persisted.
	/// </summary>
	public UserProgram(string name, byte[] bundleBytes)
	{
		Path = UserProgramManager.PathForProgramName(name);
		Bytes = bundleBytes;
		SetGuids ();
	}


    public UserProgram(string name, Stream ev3aStream) : this(
        name,
        PersistenceUtil.ReadFully(ev3aStream))
    {
    }

	/// <summary>
	/// From an EV3M program
	/// </summary>
	/// <param name="absPath">Path.</param>
	public static UserProgram FromEV3M (string absPath, string name)
	{
		// The extension check ignores case; a null path, a missing file or another extension gives
		// null. The stream is closed as soon as GetUserProgramForEV3M returns.
		if (absPath != null && File.Exists (absPath) && absPath.ToLower ().EndsWith (UserProgramManager.EXTENSION_EV3M)) {
			using (FileStream fs = new FileStream(absPath, FileMode.Open)) {
                return AppManager.Instance.UserProgramManager.GetUserProgramForEV3M(name, fs);
			}
		} else {
			return null;
		}
	}

	public static UserProgram ImportTestUserProgram(string name, Stream bytes)
	{
		if (AppManager.Instance.FeatureManager.FeatureIsEnabled (FeatureManager.Feature.TESTPROGRAMS)) {
			UserProgram rslt = new UserProgram (name, bytes);
			// The guid lookup already ran against the key for the normal path before Path is moved
			// to the test folder.
			rslt.Path = UserProgramManager.PathForProgramName (name, TEST_PROGRAMS_FOLDER);
			return rslt;
		} else {
			return null;
		}
	}

	public static UserProgram ImportTestUserProgram(string name, byte[] bytes)
	{
		return ImportTestUserProgram (name, new MemoryStream (bytes));
	}

	public static UserProgram LoadTestUserProgram(string name)
	{
		if (AppManager.Instance.FeatureManager.FeatureIsEnabled (FeatureManager.Feature.TESTPROGRAMS)) {
			// This throws FileNotFoundException when the feature is on but the test program file
			// is missing.
			return new UserProgram (
				name,
				UserProgramManager.PathForProgramName (name, TEST_PROGRAMS_FOLDER)
		);
		} else {
			return null;
		}
	}


	public bool Exists ()
	{
		return File.Exists (Path);
	}

	public bool IsDirty()
	{
		string shaFile = FileSha ();
		string shaBytes = ByteSha ();
		// With no file the program is always dirty. ByteSha goes through Bytes, which loads the
		// file when nothing is held, so a program never given bytes compares the file with itself
		// and counts as clean.
		if (string.IsNullOrEmpty(shaFile)) { // True even when shaBytes is null
			return true;
		}
		return !string.Equals (shaFile, shaBytes);
	}

	public bool IsEmptyProgram()
	{
		return Bytes == null || Bytes.Length == 0;
	}

	private string ByteSha()
	{
		if (!IsEmptyProgram ()) {
			using (SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider ()) {
				// Both hashes are SHA-1 in Base64, so they compare equal for identical content
				// even though two implementations are used.
				return Convert.ToBase64String (sha.ComputeHash (Bytes));
			}
		} else {
			return null;
		}
	}

	private string FileSha()
	{
		if (Exists ()) {
			using (FileStream fs = new FileStream(Path, FileMode.Open)) {
				using (SHA1Managed sha = new SHA1Managed ()) {
					return Convert.ToBase64String (sha.ComputeHash (fs));
				}
			}
		} else {
			return null;
		}
	}

	public void Copy(ref UserProgram copyTo){
		// The target gets the same array reference, so changing the bytes in one program changes
		// them in the other.
		copyTo.Bytes = Bytes;
	}

	public void Persist()
	{		
		string parentDir = System.IO.Path.GetDirectoryName (Path);
		// If the directory does not exist yet, create it.
		if (!Directory.Exists (parentDir)) {
			// Creates the missing parent directory along with any missing ancestors before the
			// write.
			Directory.CreateDirectory (parentDir);
		}
		// Overwrites any existing file; a null Bytes makes File.WriteAllBytes throw, and then the
		// metadata is not saved.
		File.WriteAllBytes(Path, Bytes);
		PersistMetadata ();
	}

	public void PersistMetadata()
	{
		string jsonStr = Metadata;
		// Replaces the whole stored record for this name, which then holds only the guid.
		PlayerPrefs.SetString (UserProgramManager.ProgramStorageKey (Name), jsonStr);
	}

	private string Metadata{
		get {
			// Serialises as {"guid":"..."}, the shape SetGuids reads back.
			var metadata = new Dictionary<string,string> ();
			metadata.Add ("guid", guid);
			return JsonMapper.ToJson (metadata);
		}
	}

}
