/*
 * Loads lists of EV3 image and sound resources from Unity Resources, and turns a user program into
 * files on an EV3 brick. Initialize must run first: it fills the name-to-path dictionaries and the
 * category tables that the lookup methods, Localize and the download code read. DownloadProgram
 * drives the transfer. It saves and compiles the current program, uses ResourceDetails to gather
 * each used asset's bytes, compares them with the brick's file listing so unchanged files are
 * skipped, then sends the assets, the bytecode and a completion command. The downloadCancelled
 * flag, set by the progress dialog's cancel callback, is checked by every later step so the rest
 * of a cancelled transfer is skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Bluetooth;
using Bluetooth.Android;
using EV3Programs.Common;
using EV3Programs.Compiler;
using LEGO.WelraLor.Logger;
using Persistence;
using UI.Android;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Provides functions for EV3 resource management - image download, icon access etc
    /// </summary>
    public class EV3ResourcesManager : Manager
    {
        /// <summary>
        /// Static, so every instance and the nested Watch class log through the same logger.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Base folder on the brick; each program gets its own subfolder below it, named after the
        /// program.
        /// </summary>
        private static readonly string prjsDir = "/home/root/lms2012/prjs/";
        /// <summary>
        /// Cleared at the start of each DownloadProgram and set only by DownloadCancelled; the
        /// steps that follow read it to stop early.
        /// </summary>
        private bool downloadCancelled;
        /// <summary>
        /// Maps a bare resource name (file name with no folder and no ".bytes") to its Resources
        /// path without the extension; null until Initialize runs.
        /// </summary>
        private Dictionary<string, string> ev3ImageResources;
        private Dictionary<string, string> ev3SoundResources;

        /// <summary>
        /// Maps a category id (the folder part of a resource path) to its localized display name;
        /// Localize rewrites the values but never the keys.
        /// </summary>
        private Dictionary<string, string> imageCategories;
        private Dictionary<string, string> soundCategories;

        public Dictionary<string, string> ImageCategories
        {
            get { return imageCategories; }
        }

        public Dictionary<string, string> SoundCategories
        {
            get { return soundCategories; }
        }

        /// <summary>
        /// Each dictionary is built only while it is still null, so a repeated call does not reload
        /// the resources. The category tables are created here and then filled as a side effect of
        /// PopulateDictionary.
        /// </summary>
        public override void Initialize()
        {
            if (ev3ImageResources == null)
            {
                if (imageCategories == null)
                {
                    imageCategories = new Dictionary<string, string>();
                }
                // Any app type other than RETAIL falls back to the Education resource set.
                string prefix = BuildConfigurationManager.Instance.AppType == BlockDefs.AppType.RETAIL ? "Retail" : "Education";
                string brickImagesPath = prefix + "/Images/ev3resources";
                logger.Debug("Loading image resource for app type: " + BuildConfigurationManager.Instance.AppType +
                             " - from path: " + brickImagesPath);
                ev3ImageResources = PopulateDictionary(brickImagesPath, AssetType.Image, imageCategories);
                logger.Debug("Populated brick image resource dictionary with " + ev3ImageResources.Count +
                             " entries parsed from " +
                             brickImagesPath + " - categories: " + imageCategories.Count);
                TryLoadAllResources(AssetType.Image);
            }
            if (ev3SoundResources == null)
            {
                if (soundCategories == null)
                {
                    soundCategories = new Dictionary<string, string>();
                }
                string prefix = BuildConfigurationManager.Instance.AppType == BlockDefs.AppType.RETAIL ? "Retail" : "Education";
                string brickSoundsPath = prefix + "/Sounds/ev3resources";
                logger.Debug("Loading sound resource for app type: " + BuildConfigurationManager.Instance.AppType +
                             " - from path: " + brickSoundsPath);
                ev3SoundResources = PopulateDictionary(brickSoundsPath, AssetType.Sound, soundCategories);
                logger.Debug("Populated brick sound resource dictionary with " + ev3SoundResources.Count +
                             " entries parsed from " +
                             brickSoundsPath + " - categories: " + soundCategories.Count);
                TryLoadAllResources(AssetType.Sound);
            }
            // Category names are translated once inside PopulateDictionary and again through
            // Localize whenever the locale changes.
            BuildConfigurationManager.Instance.OnLocaleChanged += Localize;
        }

        /// <summary>
        /// Needs Initialize to have filled ev3SoundResources first; before that the dictionary is
        /// null and this throws.
        /// </summary>
        public bool IsStockSoundName(string name)
        {
            return ev3SoundResources.ContainsKey(name);
        }

        /// <summary>
        /// Rebuilds each category's display name from the same key pattern that PopulateDictionary
        /// uses, so both produce the same text for the same locale.
        /// </summary>
        private void Localize(BlockDefs.ILocalizationHelper loc)
        {
            string prefix = BuildConfigurationManager.Instance.AppType == BlockDefs.AppType.RETAIL ? "Retail" : "Education";
            string translatedPath = "TabletStrings.BrickResources." + prefix + ".";
            string suffix = "Images";
            // Assigning into the dictionary while enumerating its own Keys is not allowed in .NET,
            // so the loop walks a copy of the keys.
            List<string> keySetCopy = new List<string>(imageCategories.Keys);
            foreach (string category in keySetCopy)
            {
                string locKey = translatedPath + suffix + "." + category;
                imageCategories[category] = loc.LocalizedString(locKey);
            }
            suffix = "Sounds";
            keySetCopy = new List<string>(soundCategories.Keys);
            foreach (string category in keySetCopy)
            {
                string locKey = translatedPath + suffix + "." + category;
                soundCategories[category] = loc.LocalizedString(locKey);
            }
            LogCategories();
        }

        private void LogCategories()
        {
        }

        private void TryLoadAllResources(AssetType assetType)
        {
        }

        /// <summary>
        /// For a program named Robot this gives /home/root/lms2012/prjs/Robot/Robot.rbf.
        /// </summary>
        public string TargetPathForCurrentProgram()
        {
            return CurrentProgDir() + CurrentProgName() + ".rbf";
        }

        private string CurrentProgName()
        {
            return AppManager.Instance.UserProgramManager.CurrentUserProgram.Name;
        }

        private string CurrentProgDir()
        {
            return prjsDir + CurrentProgName() + "/";
        }

        /// <summary>
        /// Finds the path through the name dictionaries. An unknown name, or a type other than
        /// Image or Sound, leaves the path null and ends in an exception. A known path whose
        /// TextAsset fails to load instead returns an empty array, which callers treat as a failed
        /// load.
        /// </summary>
        public byte[] ResourceBytes(string resourceName, AssetType type)
        {
            string resourcePath = null;

            if (AssetType.Image.Equals(type))
            {
                resourcePath = ImageResourcePath(resourceName);
            }
            else if (AssetType.Sound.Equals(type))
            {
                resourcePath = SoundResourcePath(resourceName);
            }

            if (resourcePath != null && !string.Empty.Equals(resourcePath))
            {
                logger.Debug("Loading brick resource '" + resourceName + "', path: '" + resourcePath +
                             "' as TextAsset");
                TextAsset resource = Resources.Load<TextAsset>(resourcePath);
                if (resource == null)
                {
                    logger.Error("Unable to load resource. Name: " + resourceName + ", Path: " + resourcePath);
                    return new byte[0];
                }
                return resource.bytes;
            }

            logger.Error("No " + type + " resource found. Name: '" + resourceName + "', Path: '" + resourcePath + "'");
            throw new Exception("Brick resource: '" + resourceName + "', type: '" + type +
                                "' could not be found");
        }

        /// <summary>
        /// Same lookup as ResourceBytes but without loading anything; returns null for unknown
        /// names or for other asset types.
        /// </summary>
        public string ResourcePath(string resourceName, AssetType type)
        {
            string resourcePath = null;

            if (AssetType.Image.Equals(type))
            {
                resourcePath = ImageResourcePath(resourceName);
            }
            else if (AssetType.Sound.Equals(type))
            {
                resourcePath = SoundResourcePath(resourceName);
            }
            return resourcePath;
        }

        /// <summary>
        /// Sources are tried in order. First comes a renamed custom resource held by rrh: its bytes
        /// come from rrh and its path is the asset's own file name. Next comes a stock resource
        /// from the dictionaries. When neither matches, the path is empty and the bytes are empty,
        /// with a warning and no exception.
        /// </summary>
        public void ResourceDetails(Asset asset, out string resourcePath, out byte[] resourceBytes, out bool customSound, RenamingResourceHandler rrh = null)
        {
            resourcePath = ResourcePath(asset.fileName, asset.type);
            customSound = false;
            // The IsNullOrEmpty check keeps a null file name out of the dictionary lookup, which
            // would otherwise throw.
            if (rrh != null && !string.IsNullOrEmpty(asset.fileName) && rrh.ResourceRenameDic.ContainsKey(asset.fileName))
            {
                logger.Debug("Custom sound [Asset fileName: " + rrh.FindName(asset.fileName) + " --> " + asset.fileName + " ]");
                resourcePath = asset.fileName;
                resourceBytes = rrh.ResourceDataDic[asset.fileName];
                customSound = true;
            }
            else if (resourcePath != null)
            {
                resourceBytes = ResourceBytes(asset.fileName, asset.type);
            }
            else
            {
                resourcePath = string.Empty;
                resourceBytes = new byte[0];

                logger.Warn("Not Found. Asset type: " + asset.type + "(asset name: " + asset.fileName + ")");
            }
        }

        /// <summary>
        /// Returns null when Initialize has not run yet or the name is unknown, so callers check
        /// for null.
        /// </summary>
        private string ImageResourcePath(string resourceName)
        {
            string val = null;
            if (ev3ImageResources != null && ev3ImageResources.ContainsKey(resourceName))
            {
                ev3ImageResources.TryGetValue(resourceName, out val);
            }
            return val;
        }

        private string SoundResourcePath(string resourceName)
        {
            string val = null;
            if (ev3SoundResources != null && ev3SoundResources.ContainsKey(resourceName))
            {
                ev3SoundResources.TryGetValue(resourceName, out val);
            }
            return val;
        }

        /// <summary>
        /// The TextAsset is a ';'-separated list of resource paths. For example, the entry
        /// "Retail/Images/files/Animals/Cat.bytes" yields the name "Cat", the path
        /// "Retail/Images/files/Animals/Cat", and the category id "Animals".
        /// </summary>
        private Dictionary<string, string> PopulateDictionary(string brickResourcesFilePath, AssetType resourceType,
            Dictionary<string, string> categories)
        {
            TextAsset brickResources = Resources.Load<TextAsset>(brickResourcesFilePath);
            if (brickResources == null)
            {
                throw new Exception("brickResourcesFilePath: '" + brickResourcesFilePath + "' was not found");
            }
            // A trailing ';' gives an empty last entry; the blank-name check below skips it.
            string[] resources = brickResources.text.Split(';');
            Dictionary<string, string> dictionary = new Dictionary<string, string>(resources.Length);
            foreach (string resource in resources)
            {
                // Replace removes ".bytes" wherever it appears in the entry, not only at the end.
                string resourceAssetsName =
                    resource.Replace("." + "bytes".ToLower(), string.Empty);
                string resourceName;
                if (resourceAssetsName.Contains("/"))
                {
                    resourceName = resourceAssetsName.Substring(resourceAssetsName.LastIndexOf("/") + 1);
                }
                else
                {
                    resourceName = resourceAssetsName;
                }

                if (resourceName != null && !String.Empty.Equals(resourceName.Trim()))
                {
                    // Add throws if two entries end in the same file name, even when they sit in
                    // different folders.
                    dictionary.Add(resourceName, resourceAssetsName);

                    int lastIndexOf = resourceAssetsName.LastIndexOf("/");
                    if (lastIndexOf != -1)
                    {
                        // An entry with no '/' is still added to the dictionary but adds no
                        // category.
                        string parent = resourceAssetsName.Substring(0, lastIndexOf);
                        string id = parent;
                        // Only the text after "/files/" becomes the id. Without that marker, the
                        // whole parent path is used as the id.
                        if (parent.Contains("/files/"))
                        {
                            id = parent.Substring(parent.IndexOf("/files/") + "/files/".Length);
                        }
                        string prefix = BuildConfigurationManager.Instance.AppType == BlockDefs.AppType.RETAIL ? "Retail" : "Education";
                        string assetTypePrefix = AssetType.Image.Equals(resourceType) ? "Images" : "Sounds";
                        string localizationKey = "TabletStrings.BrickResources." + prefix + "." + assetTypePrefix + "." +
                                                 id;
                        BlockDefs.ILocalizationHelper loc = BuildConfigurationManager.Instance.LocalizationHelper;
                        string localizedString = loc.LocalizedString(localizationKey);
                        // Several resources in the same folder write the same id, so each category
                        // appears once.
                        categories[id] = localizedString;
                    }
                }
            }
            return dictionary;
        }

        private void CreateDirResponseHandler(int replySeqNr, byte[] payload)
        {
        }

        /// <summary>
        /// The steps run in a fixed order: connection check, create the folder, save, compile,
        /// filter the assets, show progress, download the assets, download the bytecode, dismiss
        /// the dialog, signal completion. Exactly one of the two callbacks runs in the end, and
        /// completionMethod runs only if no cancel was seen.
        /// </summary>
        public void DownloadProgram(Action<CompilationResult> completionMethod, Action downloadFailedMethod)
        {
            IEV3CommServer commSrv = AppManager.Instance.BluetoothManager.BluetoothManagerWrapper.EV3CommServer;
            CompilationResult cr = new CompilationResult();
            if (!commSrv.IsConnected)
            {
                logger.Info("Not connected to brick - cannot download file");
                downloadFailedMethod();
                return;
            }
            else
            {
                downloadCancelled = false;

                // The program folder is created before any file goes into it; no reply handler is
                // given.
                commSrv.CreateDir(CurrentProgDir(), null);

                // Save
                Watch w = new Watch();
                string json = AppManager.Instance.PersistenceManager.Save(null);
                w.Stop("Saved program in {0} ms");

                RenamingResourceHandler resourceHandler = new RenamingResourceHandler(true);

                // Compile
                w = new Watch();
                cr = CompilerAPI.CompileJson(json, resourceHandler);
                w.Stop("Compiled JSON program. Assets: " + cr.usedAssets.Count + ", Program bytes: " +
                       cr.rbf.Length + " in {0} ms");

                // Any warning stops the download: the compile dialog is shown and the failure
                // callback runs, so nothing is sent to the brick.
                if (cr.warnings.Count > 0)
                {
                    logger.Warn("Found a compile warning: " + cr.warnings[0].GetType());
                    AppManager.Instance.GUIManager.DialogController.DisplayCompileErrorDialog(cr);

                    downloadFailedMethod();
                    return;
                }

                Dictionary<string, byte[]> filteredAssets;
                // The returned count is the bytecode size plus the size of every asset that will
                // be sent, and it sets the size of the progress dialog.
                int progressToDownload = ComputeAssetsToDownload(commSrv, CurrentProgDir(),
                    TargetPathForCurrentProgram(), cr, resourceHandler, out filteredAssets);

                DateTime timeBeforeShowProgress = DateTime.Now;
                // DownloadCancelled is passed as the dialog's cancel action, which is how a user
                // cancel reaches the flag.
                ShowProgress(CurrentProgName(), progressToDownload, DownloadCancelled);

                // Download program support assets
                DownloadAllAssets(commSrv, filteredAssets, progressToDownload - cr.rbf.Length);

                // Download the bytecodes
                DownloadBytecode(commSrv, TargetPathForCurrentProgram(), cr.rbf);

                // Dismiss the progress dialog
                DismissProgress(timeBeforeShowProgress);

                SignalDownloadComplete();
            }

            if (!downloadCancelled)
            {
                completionMethod(cr);
            }
            else
            {
                downloadFailedMethod();
            }
        }

        /// <summary>
        /// Only sets the flag; a transfer already in progress is not interrupted, and the next flag
        /// check skips the remaining steps.
        /// </summary>
        private void DownloadCancelled()
        {
            downloadCancelled = true;
        }

        /// <summary>
        /// The extra unit is used up by IncrementProgress(1) in DismissProgress. For a 500-byte
        /// program with one 2000-byte new asset, the dialog total is 2501.
        /// </summary>
        private void ShowProgress(string progName, int bytesToDownload, Action downloadCancelled)
        {
            // Increment by 1 to account for the bytecode
            int progressTotal = bytesToDownload + 1;
            AndroidNativeUtil.ShowProgressDialog(progName, progressTotal, false, downloadCancelled);
        }

        /// <summary>
        /// The brick folder is listed once, then each used asset is sorted. Empty bytes are skipped
        /// with a warning. A stock asset is checked by name plus .rgf or .rsf. A custom asset is
        /// checked by its renamed path plus .rsf. Assets already on the brick unchanged are
        /// skipped.
        /// </summary>
        private int ComputeAssetsToDownload(IEV3CommServer commSrv, string progDir, string targetFileAndPath,
            CompilationResult cr, RenamingResourceHandler rrh, out Dictionary<string, byte[]> filteredAssets)
        {
            filteredAssets = new Dictionary<string, byte[]>();
            // The RBF bytes are always counted, because the bytecode is always sent, even when
            // every asset is skipped.
            int bytesToDownload = cr.rbf.Length; // Start with the number of bytes of the RBF
            Watch w = new Watch();
            if (cr.usedAssets != null)
            {
                Dictionary<string, BrickAsset> existingFilesOnBrick = ExistingFilesOnBrick(commSrv, progDir);
                foreach (Asset asset in cr.usedAssets.Keys)
                {
                    bool customSound;
                    string resourcePath;
                    byte[] assetBytes;
                    AppManager.Instance.EV3ResourcesManager.ResourceDetails(asset, out resourcePath,
                        out assetBytes, out customSound, rrh);
                    if (assetBytes.Length == 0)
                    {
                        logger.Warn("Failed loading bytes for asset '" + asset.fileName + "', path: '" +
                                    resourcePath + "'");
                    }
                    else if (!customSound && AssetShouldBeDownloaded(asset, assetBytes, existingFilesOnBrick))
                    {
                        string fqPath = progDir + asset.fileName + ComputeExtension(asset);
                        logger.Info("Adding asset to list of assets to download " + fqPath);
                        bytesToDownload += assetBytes.Length;
                        // Keys are full brick paths, and Add throws if two assets map to the same
                        // path.
                        filteredAssets.Add(fqPath, assetBytes); 
                    } 
                    else if (customSound && FileShouldBeDownloaded(resourcePath + ".rsf", assetBytes, existingFilesOnBrick))
                    {
                        string fqPath = progDir + resourcePath + ".rsf";
                        logger.Info("Adding custom sound asset to list of assets to download " + fqPath);
                        bytesToDownload += assetBytes.Length;
                        filteredAssets.Add(fqPath, assetBytes); 
                    } 
                    else
                    {
                        logger.Debug("Asset " + targetFileAndPath + " exists, skipping download");
                    }
                }
            }
            w.Stop("Filtered program assets in {0} ms");
            return bytesToDownload;
        }

        bool AssetShouldBeDownloaded(Asset asset, byte[] assetBytes, Dictionary<string, BrickAsset> existingFilesOnBrick)
        {
            return FileShouldBeDownloaded(asset.fileName + ComputeExtension(asset), assetBytes, existingFilesOnBrick);
        }

        /// <summary>
        /// A file is skipped only if the brick reports the same name, the same size and the same
        /// MD5 text. Because the size is compared first, the hash is only computed when the sizes
        /// match.
        /// </summary>
        bool FileShouldBeDownloaded(string fileName, byte[] fileContents, Dictionary<string, BrickAsset> existingFilesOnBrick)
        {
            logger.Debug("Checking FileShouldBeDownloaded(" + fileName + ", " + fileContents.Length + " ," + existingFilesOnBrick.Count + ")");
            bool shouldBeDownloaded = true;
            if (existingFilesOnBrick.ContainsKey(fileName))
            {
                BrickAsset brickAsset;
                existingFilesOnBrick.TryGetValue(fileName, out brickAsset);
                if (brickAsset != null && brickAsset.Size == fileContents.Length &&
                    brickAsset.MD5.Equals(MD5Checksum(fileContents)))
                {
                    shouldBeDownloaded = false;
                }
            }
            return shouldBeDownloaded;
        }

        /// <summary>
        /// The flag is checked before each asset, so a cancel takes effect between files. The final
        /// timing log is then skipped.
        /// </summary>
        private void DownloadAllAssets(IEV3CommServer commSrv, Dictionary<string, byte[]> filteredAssets, int assetBytesToDownload)
        {
            Watch w = new Watch();
            foreach (KeyValuePair<string, byte[]> entry in filteredAssets)
            {
                if (downloadCancelled)
                {
                    return;
                }
                DownloadAsset(commSrv, entry.Key, entry.Value);
            }
            if (filteredAssets.Count > 0)
            {
                // Log download time
                w.Stop("Downloaded the " + filteredAssets.Count + " filtered program assets (" + assetBytesToDownload +
                       " bytes) in {0} ms");
            }
            else
            {
                logger.Debug("No assets to be downloaded");
            }
        }

        /// <summary>
        /// Keys are bare file names inside progDir, matching the name-plus-extension form built in
        /// ComputeAssetsToDownload. Add throws if the listing has a name twice.
        /// </summary>
        private Dictionary<string, BrickAsset> ExistingFilesOnBrick(IEV3CommServer commSrv, string progDir)
        {
            Watch w = new Watch();
            List<IEV3FileListElement> existingFilesOnBrickList = commSrv.ListFiles(progDir);
            w.Stop("Retrieved list of files in " + progDir + " in {0} ms");
            Dictionary<string, BrickAsset> existingFilesOnBrick = new Dictionary<string, BrickAsset>();
            foreach (var brickElement in existingFilesOnBrickList)
            {
                existingFilesOnBrick.Add(brickElement.Name, new BrickAsset
                {
                    Size = brickElement.Size,
                    MD5 = brickElement.MD5Checksum
                });
            }
            return existingFilesOnBrick;
        }

        /// <summary>
        /// Unlike the inline prefixes elsewhere in this class, which fall back to Education, this
        /// returns an empty string for any app type other than RETAIL and EDU.
        /// </summary>
        private string BuildTypePrefix()
        {
            switch (BuildConfigurationManager.Instance.AppType)
            {
                case BlockDefs.AppType.RETAIL:
                {
                        return "Retail";
                    }
                case BlockDefs.AppType.EDU:
                {
                        return "Education";
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns commSrv unchanged. A cancel seen here skips the send.
        /// </summary>
        private IEV3CommServer DownloadAsset(IEV3CommServer commSrv, string assetFileAndPath, byte[] assetFileBytes)
        {
            if (downloadCancelled)
            {
                return commSrv;
            }
            logger.Debug("Downloading " + assetFileBytes.Length + " bytes to '" + assetFileAndPath + "'");
            DateTime start = DateTime.Now;
            commSrv.DownloadFile(assetFileBytes, assetFileAndPath);
            TimeSpan dnloadTime = DateTime.Now - start;
            // The division is done in floating point, so a zero elapsed time gives an infinite or
            // NaN rate instead of throwing; InvariantCulture keeps the decimal point fixed in the
            // log.
            string kbPrSecond = ((assetFileBytes.Length / 1024f) / dnloadTime.TotalSeconds).ToString("0.0", CultureInfo.InvariantCulture);
            logger.Debug("Completed asset download of " + assetFileBytes.Length + " bytes (" + kbPrSecond + " kB/s) to " + 
                assetFileAndPath + " in " + dnloadTime.TotalMilliseconds + " ms");
            return commSrv;
        }

        /// <summary>
        /// Sent after all the assets, so the bytecode is the last file written into the program
        /// folder.
        /// </summary>
        private void DownloadBytecode(IEV3CommServer commSrv, string targetFileAndPath, byte[] fileContents)
        {
            if (downloadCancelled)
            {
                return;
            }
            logger.Debug("Downloading " + fileContents.Length + " bytes to '" + targetFileAndPath + "'");
            DateTime start = DateTime.Now;
            commSrv.DownloadFile(fileContents, targetFileAndPath);
            TimeSpan dnloadTime = DateTime.Now - start;
            string kbPrSecond = ((fileContents.Length / 1024f) / dnloadTime.TotalSeconds).ToString("0.0", CultureInfo.InvariantCulture);
            logger.Debug("Completed download of " + fileContents.Length + " bytes (" + kbPrSecond + " kB/s) to " + 
                targetFileAndPath + " in " + dnloadTime.TotalMilliseconds + " ms");
        }

        /// <summary>
        /// Keeps the dialog on screen for at least one second after it was shown. The wait is a
        /// busy loop that gives up as soon as a cancel is seen; in that case the dialog is left for
        /// the cancel path to handle.
        /// </summary>
        private void DismissProgress(DateTime startShowProgress)
        {
            if (downloadCancelled)
            {
                return;
            }
            // If we download less than a second we still want to show the UI
            while (DateTime.Now - startShowProgress < TimeSpan.FromSeconds(1))
            {
                if (downloadCancelled)
                {
                    return;
                }
            }
            logger.Debug("Download complete, dismissing dialog (if still visible), and sending DownloadCompleteCommand to brick. Dialog has been shown for " + (DateTime.Now - startShowProgress).TotalMilliseconds + " ms");
            // Fills the one extra progress unit that ShowProgress added for the bytecode.
            AndroidNativeUtil.IncrementProgress(1); //Adds one to the progress counter
            AndroidNativeUtil.DismissProgressDialog();
        }

        /// <summary>
        /// Assets of any other type get no extension.
        /// </summary>
        private string ComputeExtension(Asset asset)
        {
            string extension = string.Empty;
            if (AssetType.Image.Equals(asset.type))
            {
                extension = ".rgf";
            }
            else if (AssetType.Sound.Equals(asset.type))
            {
                extension = ".rsf";
            }
            return extension;
        }

        /// <summary>
        /// Skipped after a cancel. The reply handler only logs, and the reply sequence number is
        /// not used.
        /// </summary>
        private void SignalDownloadComplete()
        {
            if (downloadCancelled)
            {
                return;
            }
            int replySeqNr;
            DirectCommands.DownloadComplete(out replySeqNr, new SuccessOnlyReplyHandler(
                delegate(int seqNr, byte[] response)
                {
                    logger.Debug("DownloadComplete command completed");
                }));
        }

        /// <summary>
        /// Produces 32 uppercase hex characters for the 16-byte MD5 hash; "X2" writes the byte 0x0a
        /// as "0A".
        /// </summary>
        private string MD5Checksum(byte[] assetBytes)
        {
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(assetBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Measures wall-clock time from construction. Stop passes the elapsed milliseconds in as
        /// {0}, so any other unescaped brace in msg makes string.Format throw a FormatException.
        /// </summary>
        private class Watch
        {
            private readonly DateTime start;

            public Watch()
            {
                start = DateTime.Now;
            }

            public void Stop(string msg)
            {
                TimeSpan time = DateTime.Now - start;
                logger.Debug(string.Format(msg, time.TotalMilliseconds));
            }
        }

        /// <summary>
        /// Holds the size and checksum the brick reports for one file, used by
        /// FileShouldBeDownloaded to decide whether to skip it.
        /// </summary>
        private class BrickAsset
        {
            public int Size;
            public string MD5;
        }
    }
}
