/*
 * Holds the app-wide locale state in a lazily created singleton and reads text files bundled with
 * the build. The constructor restores the saved locale from player preferences and parses a
 * semicolon-separated list of code=language pairs into SupportedLocales and a lookup table. It
 * also builds a fixed en-US helper. Setting Locale saves it, rebuilds LocalizationHelper and
 * CurrentCultureInfo, and notifies subscribers; new subscribers are also called at once with the
 * current helper. Every file read goes through a platform-specific URL builder, a blocking WWW
 * load and BOM-aware decoding into a string.
 */
using UnityEngine;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using BlockDefs;
using LEGO.WelraLor.Logger;
using Managers;

public class BuildConfigurationManager {
    /// <summary>
    /// Receives the helper built for the newly active locale; the same signature serves the
    /// immediate call a new subscriber gets.
    /// </summary>
    public delegate void LocaleChangedHandler(ILocalizationHelper localization);

    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Created on the first read of Instance and never reassigned after that.
    /// </summary>
    private static BuildConfigurationManager instance;

    /// <summary>
    /// Subscribing also calls the handler once with the current LocalizationHelper, so a late
    /// subscriber gets the active strings without waiting for the next change; unsubscribing makes
    /// no such call.
    /// </summary>
    public event LocaleChangedHandler OnLocaleChanged
    {
        add
        {
            _onLocaleChanged += value;
            logger.Debug("Subscriber added, OnLocaleChanged.Count: " + OnLocaleChangedListenerCount);
            // Runs synchronously inside the += statement, after the handler is already in the
            // chain, so if it throws the subscription stays in place.
            value(LocalizationHelper);
        }
        remove
        {
            _onLocaleChanged -= value;
            logger.Debug("Subscriber removed, OnLocaleChanged.Count: " + OnLocaleChangedListenerCount);
        }
    }

    /// <summary>
    /// Counts the delegates in the multicast chain for the debug logs; a null chain means no
    /// subscribers and counts as zero.
    /// </summary>
    private int OnLocaleChangedListenerCount
    {
        get
        {
            if(_onLocaleChanged != null)
            {
                return _onLocaleChanged.GetInvocationList().Length;
            }
            return 0;
        }
    }

    /// <summary>
    /// Maps each locale code from localelist.txt to its language text; filled once in the
    /// constructor and read by GetLanguage.
    /// </summary>
    private Dictionary<string, string> localeLanguageDict = new Dictionary<string, string>();

    /// <summary>
    /// Assigning Locale goes through its setter, which builds LocalizationHelper and
    /// CurrentCultureInfo, so a saved code that GetLanguageCodeID does not map makes construction
    /// throw.
    /// </summary>
    private BuildConfigurationManager()
    {
        if(PlayerPrefs.HasKey("Lang"))
        {
            Locale = PlayerPrefs.GetString("Lang");
        }
        else
        {
            // The setter also writes en-US under the "Lang" key, so later constructions take the
            // saved-locale branch; the flag is reset after that because the setter sets it to
            // true.
            Locale = "en-US";
            HasUserSelectedLanguage = false;
        }

        List<string> localeList = new List<string>();
        // Example: "da=Dansk;de=Deutsch" yields SupportedLocales {da, de} and the lookups da→Dansk
        // and de→Deutsch. An empty entry, such as one after a trailing ';', or an entry without
        // '=' throws IndexOutOfRangeException, and a repeated code throws from Dictionary.Add.
        string[] localeInfo = GetTextForStreamingAssetsPath("Localization/localelist.txt").Split(';');
        foreach(string info in localeInfo)
        {
            string[] infoAsArray = info.Split('=');
            string localeCode = infoAsArray[0];
            localeList.Add(localeCode);
            localeLanguageDict.Add(localeCode, infoAsArray[1]);
        }
        SupportedLocales = localeList.ToArray();

        // Built with updateCulture false, so this English helper leaves CurrentCultureInfo as the
        // active locale set it.
        EnLocalizationHelper = CreateLocalizationHelperForLocale("en-US", false);
    }

    public static readonly string SplitBinaryResourceName = "SplitBinary";

    /// <summary>
    /// Returns false when SplitBinary.txt is missing, fails to load (ArgumentException) or is
    /// empty. Otherwise it parses the text as a boolean, which accepts "true" or "false" in any
    /// letter case. Any other text counts as a split build.
    /// </summary>
    public static bool IsSplitBinaryBuild ()
    {
        string dataSource = null;
        try
        {
            dataSource = GetTextForStreamingAssetsPath(SplitBinaryResourceName + ".txt");
        }
        catch (System.ArgumentException)
        {
            dataSource = null;
        }
        if ( string.IsNullOrEmpty(dataSource))
        {
            GooglePlayDownloader.LogDebug("No SplitBinary text asset found - IsSplitBinaryBuild returning False");
            return false;
        }

        bool retVal;
        try
        {
            GooglePlayDownloader.LogDebug("Found SplitBinary text asset with content: " + dataSource);
            // Parse boolean: will return 'true' if lowercased text is 'true'
            retVal = System.Boolean.Parse(dataSource);
        }
        catch (System.FormatException e)
        {
            GooglePlayDownloader.LogDebug("Unable to parse " + dataSource + " into boolean. Will assume split binary");
            logger.Error("Unable to parse " + dataSource + " into boolean. Will assume split binary", e);
            // Unparseable content is treated as a split build; for example, "yes" returns true.
            retVal = true;
        }
        return retVal;
    }

    /// <summary>
    /// Read once at type initialization and given a trailing slash, so callers can append a file
    /// name directly.
    /// </summary>
    public static readonly string PersistencePath = Application.persistentDataPath + "/";

    /// <summary>
    /// Shared by every helper this class creates; created on the first helper request and kept
    /// afterwards.
    /// </summary>
    private static BlockDefs.LocalizationHelper.StreamingAssetsReader streamingReader = null;
    /// <summary>
    /// Builds a helper for one locale that reads its files through GetTextForStreamingAssetsPath.
    /// With updateCulture true it first sets CurrentCultureInfo, and an unmapped code throws there
    /// before any helper is made.
    /// </summary>
    private ILocalizationHelper CreateLocalizationHelperForLocale(string locale, bool updateCulture = true)
    {
        if (updateCulture)
        {
            CurrentCultureInfo = new CultureInfo(GetLanguageCodeID(locale));
        }
        if(streamingReader == null)
        {
            streamingReader = new BlockDefs.LocalizationHelper.StreamingAssetsReader(path => GetTextForStreamingAssetsPath(path));
        }
        return new LocalizationHelper(locale, streamingReader);
    }

    private string _locale;

    /// <summary>
    /// Backing chain for OnLocaleChanged; it is null while nobody is subscribed, hence the null
    /// checks before it is used.
    /// </summary>
    private LocaleChangedHandler _onLocaleChanged;

    /// <summary>
    /// Assigning the current value only logs. A new value is flagged as user-selected and saved to
    /// preferences, and then LocalizationHelper and the culture are replaced. Subscribers are
    /// invoked last, so a handler that reads Locale or LocalizationHelper sees the new values.
    /// </summary>
    public string Locale
    {
        get
        {
            return _locale;
        }
        set
        {
            if(_locale != value)
            {
                HasUserSelectedLanguage = true;
                _locale = value;
                logger.Debug("Locale changed to " + value);
                PlayerPrefs.SetString("Lang", value);
                LocalizationHelper = CreateLocalizationHelperForLocale(Locale);
                if(_onLocaleChanged != null)
                {
                    _onLocaleChanged(LocalizationHelper);
                }
            }
            else
            {
                logger.Debug("Ignoring locale change to " + value + " as the new value is identical to the locale already set");
            }
        }
    }

    public bool HasUserSelectedLanguage { get; private set; }

    public string[] SupportedLocales { get; private set; }

    /// <summary>
    /// The first access runs the constructor, which reads preferences and loads streaming assets
    /// with blocking calls.
    /// </summary>
    public static BuildConfigurationManager Instance
    {
        get
        {
            if (instance == null)
                instance = new BuildConfigurationManager();

            return instance;
        }
    }

    /// <summary>
    /// Always reports RETAIL.
    /// </summary>
    public AppType AppType
    {
        get
        {
            return AppType.RETAIL;
        }
    }

    /// <summary>
    /// Replaced on each locale change, so code that kept an older reference still holds the
    /// previous language's helper.
    /// </summary>
    public ILocalizationHelper LocalizationHelper { get; private set; }

    /// <summary>
    /// Built once in the constructor and never replaced by locale changes.
    /// </summary>
    public ILocalizationHelper EnLocalizationHelper { get; private set; }

    public CultureInfo CurrentCultureInfo { get; private set; }

    /// <summary>
    /// Throws KeyNotFoundException for a code that is not in localelist.txt.
    /// </summary>
    public string GetLanguage(string localeCode)
    {
        return localeLanguageDict[localeCode];
    }

    /// <summary>
    /// Synchronous: loads the bytes with the blocking loader, then decodes them; throws
    /// ArgumentException when the asset is missing or fails to load.
    /// </summary>
    public static string GetTextForStreamingAssetsPath(string path)
    {
        return GetTextWithoutBOM(LoadRawBytesFromStreamingAssets(path));
    }

    /// <summary>
    /// Maps the exact codes listed here to full culture names for CultureInfo, for example
    /// "zh-Hans" → "zh-CN" and "da" → "da-DK". Any other code, such as "en-GB" or "DE", throws.
    /// </summary>
    public string GetLanguageCodeID(string localeCode)
    {
        string languageCodeID = string.Empty;

        switch (localeCode)
        {
            case "da":
                languageCodeID = "da-DK";
                break;

            case "de":
                languageCodeID = "de-DE";
                break;

            case "en-US":
                languageCodeID = "en-US";
                break;

            case "es":
                languageCodeID = "es-ES";
                break;

            case "fr":
                languageCodeID = "fr-FR";
                break;

            case "ja":
                languageCodeID = "ja-JP";
                break;

            case "ko":
                languageCodeID = "ko-KR";
                break;

            case "nl":
                languageCodeID = "nl-NL";
                break;

            case "ru":
                languageCodeID = "ru-RU";
                break;

            case "zh-Hans":
                languageCodeID = "zh-CN";
                break;

            default:
                throw new System.Exception("Could not find language code ID for localeCode: " + localeCode);
        }
        return languageCodeID;
    }

    /// <summary>
    /// With detection enabled, StreamReader picks the encoding from a byte-order mark and leaves
    /// the mark out of the text; without a mark it decodes as UTF-8.
    /// </summary>
    public static string GetTextWithoutBOM(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes))
        using (StreamReader reader = new StreamReader(stream, true))
        {
            return reader.ReadToEnd();
        }
    }

    /// <summary>
    /// Both failure paths throw ArgumentException: no WWW object, or a WWW whose error text is set.
    /// </summary>
    public static byte[] LoadRawBytesFromStreamingAssets(string path)
    {
        WWW www = LoadXmlFromStreamingAssets(path);

        if (www == null)
        {
            logger.Error("www is null - throwing ArgumentException for path '" + path + "'");
            throw new System.ArgumentException("StreamingAsset does not exist at path " + path);
        }

        if (www != null && !string.IsNullOrEmpty(www.error))
        {
            logger.Error("www has error details for load of '" + path + "' - Error: " + www.error);
            throw new System.ArgumentException("StreamingAsset at path " + path + " failed loading");
        }

        logger.Debug("Finished loading " + www.bytesDownloaded + " bytes from file '"+ path +"'");
        return www.bytes;
    }

    private static WWW LoadXmlFromStreamingAssets(string relativePath)
    {
        string fileNameUrl = null;

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxEditor)
        {
            string absolutePathPrefix = string.Empty;
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                absolutePathPrefix = "/";
            }
            string localAssetsPath = Application.dataPath + "/Plugins/Android/assets/" + relativePath;
            // Spaces are escaped as %20 so the path forms a valid URL.
            if (File.Exists(localAssetsPath))
                fileNameUrl = "file://" + absolutePathPrefix + localAssetsPath.Replace(" ", "%20");
            else
            {
                localAssetsPath = Application.dataPath + "/StreamingAssets/" + relativePath;
                if (File.Exists(localAssetsPath))
                    fileNameUrl = "file://" + absolutePathPrefix + localAssetsPath.Replace(" ", "%20");
            }
            logger.Debug("FileNameUrl for (" + relativePath + "): " + fileNameUrl);
        }
        else
        {
            fileNameUrl = Application.streamingAssetsPath + "/" + relativePath;
            if (!fileNameUrl.Contains("://"))
                fileNameUrl = "file://" + fileNameUrl;

            if (Application.platform == RuntimePlatform.Android)
            using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // get the current Android activity
                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                // Call the Context.getPackageResourcePath method
                logger.Debug(" Context.getPackageResourcePath: " + currentActivity.Call<string>("getPackageResourcePath"));

                fileNameUrl = "jar:file://" + currentActivity.Call<string>("getPackageResourcePath") + "!/assets/" + relativePath;
            }
        }

        var www = new WWW(fileNameUrl);
        logger.Debug("WWW instantiated with " + www.url);

        // Spins until the load reports completion and blocks the calling thread, which makes every
        // loader above synchronous.
        do
        {
        } while (!www.isDone);

        return www;
    }
}
