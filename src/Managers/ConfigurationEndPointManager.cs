/*
 * Keeps a per-locale remote configuration cached on disk and acts on it, and copies bundled
 * building-instruction files and downloaded assets into a persistent assets folder. At start it
 * deserializes the cached configuration.xml, or the bundled default when none is cached. It then
 * requests a fresh copy from a localized endpoint after following redirects; a successful download
 * overwrites the cache, records its locale and is deserialized again. Outside developer mode each
 * deserialization may show the kill dialog, and a locale change clears the cached assets and
 * downloads again.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Utils;
using Managers;

namespace Managers
{
    public class ConfigurationEndPointManager : Manager
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Preference keys prefixed with the full type name: the first holds the locale of the last
        /// saved download, the second the app version whose building instructions were copied.
        /// Changing either string orphans the values already stored under it.
        /// </summary>
        private static readonly string LASTDOWNLOADLOCALEKEY =  MethodBase.GetCurrentMethod().DeclaringType + ".lastDownloadedLocale";
        private static readonly string LASTCOPYBUILDINGINSTRUCTIONSKEY =  MethodBase.GetCurrentMethod().DeclaringType + ".lastCopyBuldingInstructions";

        public static readonly string BuildingInstructionsListFilename = "BuildingInstructions.txt";

        /// <summary>
        /// Template whose locale placeholder is replaced on each download.
        /// </summary>
        private string ConfigEndPointURL = "http://lego.com/%locale%/go/205/android/1";

        private readonly string localeReplace = "%locale%";
        private readonly string configurationXMLFileName = "configuration.xml";

        /// <summary>
        /// Set when a configuration download starts and cleared only in OnRedirectedURL, on both
        /// its error and success paths; while set, further download requests return at once.
        /// </summary>
        private bool isDownloading = false;

        /// <summary>
        /// Null until the first successful deserialization; a parse that throws leaves the previous
        /// value in place.
        /// </summary>
        public configuration ConfigurationData { get; private set; }

        public string LocalBuildingInstructionsFolderPath
        {
            get
            {
                // Adds no separator because localAssetsPath already ends with '/', giving
                // "<persistent>/assets/BuildingInstructions".
                return localAssetsPath + "BuildingInstructions";
            }
        }

        private string defaultConfigurationFile
        {
            get
            {
                return Application.streamingAssetsPath + "/defaultConfiguration.xml";
            }
        }

        private string localAssetsPath
        {
            get
            {
                return Application.persistentDataPath + "/assets/";
            }   
        }

        /// <summary>
        /// StartCoroutine runs the loader synchronously up to its first yield, so with a cached
        /// file the load and the download request finish before the locale handler is subscribed.
        /// Subscribing then calls the handler immediately.
        /// </summary>
        public override void Initialize()
        {
            logger.Info("Init ConfigurationEndPointManager #" + GetHashCode());
            
            EnsureLocalAssetsPathExists();
            
            StartCoroutine(LoadDefaultConfigurationFile());
            
            // We do not need the cache configutation in the UI flow before it is loaded and so do not to disturb
            // we do this on every locale change; which may happen at every locale
            BuildConfigurationManager.Instance.OnLocaleChanged += LocaleChangedHandler;
        }

        /// <summary>
        /// Finishes only after every listed building-instruction file has been copied, because it
        /// yields on the copy coroutine.
        /// </summary>
        public IEnumerator AsyncInitalize()
        {
            logger.Info("Async Init ConfigurationEndPointManager #" + GetHashCode());
            
            EnsureLocalAssetsPathExists();

            // Start the file copy operation
            yield return StartCoroutine(CopyBuildingInstructionsIEnumerator());
        }

        private void EnsureLocalAssetsPathExists ()
        {
            if(!Directory.Exists(localAssetsPath))
            {
                Directory.CreateDirectory(localAssetsPath);
            }
        }
        
        /// <summary>
        /// Reloads the configuration and requests a new download each time the app resumes; if a
        /// download is still running, the request does nothing because of isDownloading.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if(!paused)
            {
                StartCoroutine(LoadDefaultConfigurationFile());
            }
        }

        /// <summary>
        /// The singleton is static, so without this its handler chain would keep a reference to
        /// this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            // make sure we remove our handler from the singleton
            BuildConfigurationManager.Instance.OnLocaleChanged -= LocaleChangedHandler;
        }

        /// <summary>
        /// Prefers the cached download over the bundled default. Only the default path yields, on
        /// its WWW load, so with a cache the whole coroutine completes inside StartCoroutine. Both
        /// paths end by requesting a fresh download.
        /// </summary>
        public IEnumerator LoadDefaultConfigurationFile()
        {
            string content = string.Empty;

            string configurationFilePath = localAssetsPath + configurationXMLFileName;
            if(File.Exists(configurationFilePath))
            {
                logger.Info("Starting to load cached configuration: " + configurationFilePath);
                
                content = File.ReadAllText(configurationFilePath);
            }
            else
            {
                logger.Info("Starting to load default configuration: " + defaultConfigurationFile);

                WWW www = new WWW(defaultConfigurationFile);
                yield return www;

                content = www.text;
            }

            DeserializeConfigurationFile(content);

            DownloadConfigurationFile();
        }

        /// <summary>
        /// Returns at once while a download is running or when no locale is set. Otherwise it sets
        /// the flag and starts the redirect-following coroutine with OnRedirectedURL as its
        /// completion callback.
        /// </summary>
        public void DownloadConfigurationFile()
        {
            if (isDownloading)
            {
                // already loading config from
                return;
            }
            // New endpoint requires a localized URL and a redirect
            if(!string.IsNullOrEmpty(BuildConfigurationManager.Instance.Locale))
            {
                isDownloading = true;
                // The locale is converted with URLHelper.GetLanguageCodeID before it replaces the
                // placeholder.
                string localizedConfigurationURL = ConfigEndPointURL.Replace(localeReplace, URLHelper.GetLanguageCodeID(BuildConfigurationManager.Instance.Locale));
                logger.Info("Starting download from localized endpoint URL: " + localizedConfigurationURL);
                StartCoroutine(URLHelper.FollowURLRedirects(localizedConfigurationURL, OnRedirectedURL));
            }
        }

        /// <summary>
        /// Defines the behaviour when the culture of the application changed.
        /// Change of culture can happen on startup, if a file is stored on SD card, then a new culture is used to load the right localization file
        /// </summary>
        public void LocaleChangedHandler(BlockDefs.ILocalizationHelper localization)
        {
            // An unset key returns the empty string, so on a first run the locale is treated as
            // changed.
            string lastLocale = PlayerPrefs.GetString(LASTDOWNLOADLOCALEKEY);
            string currentLocale = BuildConfigurationManager.Instance.Locale;
            string filePath = localAssetsPath + configurationXMLFileName;
            bool fileExists = File.Exists(filePath);
            
            // Example: last download "de" and current "fr" clears and downloads; "fr" and "fr"
            // with the file present is ignored; "fr" and "fr" with the file gone downloads again.
            if(!currentLocale.Equals(lastLocale) || !fileExists)
            {
                logger.Info("Locale changed, is now " + currentLocale + ", last download was for " + lastLocale + " and a file " + (fileExists == false ? "was not" : "was") + " in the file system, clearing cache and re-downloading" );
                
                ClearAssetsExceptBuildInstructions();

                // Creates the folder when it was missing, because the clear returns early in that
                // case and the download writes into it.
                Directory. CreateDirectory(localAssetsPath);
                DownloadConfigurationFile();
            }
            else
            {
                logger.Debug("Locale is to same locale as last download, " + lastLocale + ", ignoring");
            }
        }

        /// <summary>
        /// Deletes the subfolders and files directly under the assets folder but leaves the
        /// building-instructions folder and the assets folder itself.
        /// </summary>
        private void ClearAssetsExceptBuildInstructions()
        {
            // Verify asset path exists
            if(!Directory.Exists(localAssetsPath))
            {
                return;
            }

            foreach(var directoryPath in Directory.GetDirectories(localAssetsPath))
            {
                if(directoryPath.Equals(LocalBuildingInstructionsFolderPath) || directoryPath.StartsWith(LocalBuildingInstructionsFolderPath))
                {
                    logger.Debug("Skip deleting BuildInstructions folder as they are nonlocalized (" + LocalBuildingInstructionsFolderPath + ")");
                }
                else
                {
                    logger.Debug("Deleting dir: " + directoryPath);
                    Directory.Delete(directoryPath, true);
                }
            }

            foreach(var filePath in Directory.GetFiles(localAssetsPath))
            {
                if(filePath.StartsWith(LocalBuildingInstructionsFolderPath))
                {
                    continue;
                }

                logger.Debug("Deleting file: " + filePath);
                File.Delete(filePath);
            }
        }

        private void ClearDirectoryWithExcludes(string path, params string[] excludes)
        {
            
        }

        /// <summary>
        /// The kill switch takes priority: any non-zero value shows the kill dialog with its text
        /// and skips the version check. Otherwise a MinimumIntVersion above CurrentVersion.version
        /// shows the same dialog with the minimum-version text. Example: minimum 12 and current 11
        /// shows the dialog; 11 and 11 shows nothing.
        /// </summary>
        private void CheckKillswitchAndMinimumVersion()
        {
            logger.Debug("ConfigurationData.killswitch=" + ConfigurationData.killswitch);
            logger.Debug("ConfigurationData.minimumVersion=" + ConfigurationData.minimumversion);

            if (ConfigurationData.killswitch != 0)
            {
                AppManager.Instance.GUIManager.DialogController.DisplayKillApplicationDialog(
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.warning,
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.killswitchtext,
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.ok);
            }
            else if (ConfigurationData.MinimumIntVersion > CurrentVersion.version)
            {
                AppManager.Instance.GUIManager.DialogController.DisplayKillApplicationDialog(
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.warning,
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.minimumversiontext,
                    ConfigurationData.commonconfigurations.appdialogue.customvalues.ok);
            }
        }

        /// <summary>
        /// Completion callback for the redirected download. On error the cached file and the saved
        /// locale stay as they were. On success the bytes overwrite the cache, then the locale is
        /// saved and the file is parsed again.
        /// </summary>
        private void OnRedirectedURL(WWW wo)
        {
            string filePath = localAssetsPath + configurationXMLFileName;
            
            if (wo.error != null)
            {
                logger.Debug("Failed downloading the configuration file: " + wo.error);
                isDownloading = false;
                return;
            }

            logger.Debug("Downloaded the configuration file");
            
            File.WriteAllBytes(filePath, wo.bytes);
            
            PlayerPrefs.SetString(LASTDOWNLOADLOCALEKEY, BuildConfigurationManager.Instance.Locale);

            // Load the newly downloaded file
            DeserializeConfigurationFile(File.ReadAllText(filePath));
            
            isDownloading = false;
        }

        /// <summary>
        /// The null XmlResolver stops the reader from fetching external resources referenced by the
        /// document. Any exception, including one thrown by the kill-switch check, is only logged
        /// at debug level.
        /// </summary>
        private void DeserializeConfigurationFile(string configurationFileContent)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(configuration));

            using (StringReader reader = new StringReader(configurationFileContent))
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    configuration retVal = serializer.Deserialize(XmlReader.Create(reader, settings)) as configuration;
                    logger.Debug("Deserialized configuration");
                    ConfigurationData = retVal;

                    // Developer mode skips the kill-switch and minimum-version checks.
                    if (FeatureManager.ActiveMode() != FeatureManager.Mode.DEVELOPER)
                        CheckKillswitchAndMinimumVersion();
                }
                catch (Exception e)
                {
                    logger.Debug("Failed deserializing configuration with exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Copies the building instructions to the external files directory.
        /// </summary>
        /// <returns>The building instructions I enumerator.</returns>
        public IEnumerator CopyBuildingInstructionsIEnumerator()
        {
            // Returns 0 when the key has never been stored.
            int lastCopyBuildingInstructions = PlayerPrefs.GetInt(LASTCOPYBUILDINGINSTRUCTIONSKEY);

            // In case of a version update we want to make sure the latest building instructions are being loaded.
            if ( !CurrentVersion.version.Equals(lastCopyBuildingInstructions) && Directory.Exists(LocalBuildingInstructionsFolderPath))
            {
                Directory.Delete (LocalBuildingInstructionsFolderPath, true);
            }
                
            // AppType is fixed to RETAIL in BuildConfigurationManager, so this selects the Retail
            // pack.
            string appTypeTxt = BuildConfigurationManager.Instance.AppType.Equals(BlockDefs.AppType.RETAIL) ? "Retail" : "Education";
            // Path to tutorial assets
            string tutorialsPath = Application.streamingAssetsPath + "/Tutorials/ContentPacks/" + appTypeTxt + "/BaseContentPack/Tutorials/";
            // Path to tutorial building instructions assets
            string obbBuildingInstructionsFolderPath = tutorialsPath + "BuildingInstructions/";
            // Path to tutorial building instructions list file
            string fileURL = tutorialsPath + ConfigurationEndPointManager.BuildingInstructionsListFilename;
            // The list holds names separated by ';' with empty entries dropped; a name may include
            // subfolders, which are created before the file is written.
            WWW www = new WWW(fileURL);
            yield return www;

            // See what building instructions we have to copy.
            string [] files = www.text.Split(new char[]{';'}, System.StringSplitOptions.RemoveEmptyEntries);

            // Loop through all the building instructions.
            foreach (string file in files) 
            {
                // Path to local building instructions file.
                string fullLocalFilePath = LocalBuildingInstructionsFolderPath + "/" + file;

                // Check if file already exsits.
                if (File.Exists(fullLocalFilePath)) 
                {
                    // File already exists skip it.
                    continue;
                }

                // Path to building instructions in obb.
                string obbFileURL = obbBuildingInstructionsFolderPath + file;

                // Get building instructions from obb.
                www = new WWW(obbFileURL);
                // Files are fetched one at a time, and each yield waits for that file's load to
                // finish.
                yield return www;

                // Copy building instructions file from obb to local folder.
                Directory.CreateDirectory(Path.GetDirectoryName(fullLocalFilePath));
                File.WriteAllBytes(fullLocalFilePath, www.bytes);
            }
                
            // Save the version we have copied the building instructions to the local file system.
            PlayerPrefs.SetInt(LASTCOPYBUILDINGINSTRUCTIONSKEY, CurrentVersion.version);
        }

        /// <summary>
        /// The URL must contain '?' followed by a revision; without one, the indexing inside the
        /// coroutine throws and neither callback runs. Otherwise exactly one of onDone (with the
        /// local path) or onFailure is called.
        /// </summary>
        public void DownloadAssetWithRevision(string assetURL, Action<string> onDone, Action onFailure)
        {
            StartCoroutine(DownloadAssetWithRevisionIEnumerator(assetURL, onDone, onFailure));
        }

        private IEnumerator DownloadAssetWithRevisionIEnumerator(string assetURL, Action<string> onDone, Action onFailure)
        {
           
            //e.g. http://localhost:8080/downloads/musicsets/robot_song_kit.mp3?rv=1473410803875

            // Extract revision from URL
            string[] revisionAssetURLSplit = assetURL.Split('?');
            // Example: ".../musicsets/song.mp3?rv=123" gives revision "123" (the text after the
            // last '=') and file name "song.mp3". Only the last path segment names the local file
            // and its revision preference key.
            string revisionComponent = revisionAssetURLSplit[1];
            string[] revisionComponentSplit = revisionComponent.Split('=');
            string revision = revisionComponentSplit[revisionComponentSplit.Length - 1];

            // Extract filename and asset name from URL 
            string[] assetURLSplit = revisionAssetURLSplit[0].Split('/');
            // Unescape filename
            string fileName = WWW.UnEscapeURL(assetURLSplit[assetURLSplit.Length-1]);

            // Check whether revision already exists.
            string existingRevision = PlayerPrefs.GetString(fileName);
            // Get path to local file
            string assetDestFolderPath = localAssetsPath;
            string assetDestPath = localAssetsPath + fileName;

            // The unescaped name may contain ".." or separators, so any destination that resolves
            // outside the assets folder is refused and reported as a failure.
            if (!IsPathInsideFolder(assetDestPath, assetDestFolderPath))
            {
                logger.Warn("DownloadAssetIEnumerator Error: asset file name " + fileName + " does not resolve into storage path " + assetDestFolderPath);
                onFailure();
                yield break;
            }

            // Stays true when the stored revision matches and the file exists, so a cached asset
            // is reported as done without a download.
            bool downloaded = true;
            // Check whether revision exists and asset does exist
            if (existingRevision != revision || !File.Exists(assetDestPath))
            {
                logger.Info("Updating " + fileName + " from revision " + existingRevision + " to new revision " + revision + " into storage path " + assetDestPath);

                // Download asset from URL
                WWW www = new WWW(assetURL);
                yield return www;


                if (string.IsNullOrEmpty (www.error))
                {
                    // WriteAllBytes replaces the old revision of this asset only.
                    Directory.CreateDirectory(assetDestFolderPath);
                    // The revision is stored only after the file is written, so a failed download
                    // keeps the old revision and is tried again next time.
                    File.WriteAllBytes(assetDestPath, www.bytes);

                    // Store file revision.
                    PlayerPrefs.SetString(fileName, revision);
                } 
                else
                {
                    logger.Warn("DownloadAssetIEnumerator Error: " + www.error);
                    downloaded = false;
                }
            }

            // Notify if the asset has been downloaded or not and provide path
            if(downloaded)
                onDone(assetDestPath);
            else
                onFailure();
        }

        /// <summary>
        /// Normalizes both paths with GetFullPath and gives the folder a trailing separator before
        /// the ordinal prefix test, so "/a/assets2/x" is not counted as inside "/a/assets".
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            string fullFolder = Path.GetFullPath(folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.Ordinal);
        }
    }
}
