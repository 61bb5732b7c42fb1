using System.Collections;
using TMPro;
using UnityEngine;
using System;

public class MainSceneLoader : MonoBehaviour
{
    public TextMeshProUGUI LoadingText;
    public Managers.ConfigurationEndPointManager configurationEndPointManager;

    void Awake()
    {
        LoadingText.text = BuildConfigurationManager.Instance.LocalizationHelper.LocalizedString("MessagesWarningsErrors.ProjectLoading");
    }

    IEnumerator Start()
    {
        GooglePlayDownloader.LogDebug("Checking if Split Binary and running on Android");
        if(BuildConfigurationManager.IsSplitBinaryBuild() == true && GooglePlayDownloader.RunningOnAndroid() == true)
        {
            GooglePlayDownloader.LogDebug("Detected split binary");
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            GooglePlayDownloader.LogDebug("Using expansion file path " + expPath);

            // First level directory doesn't exist, while google services are running. Time to download the OBB files if not yet fetched, or if the apk update has happened before the download finished (Named .google.android.obb instead of obb.android.obb)
            if(expPath != null)
            {
                bool isFetching = false;
                string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                // Polls once per frame. The first pass starts the download, later passes check for
                // the main OBB file.
                while (mainPath == null)
                {
                    GooglePlayDownloader.LogDebug("Obb's not yet fetched, mainPath '" + mainPath + "'");
                    if (isFetching == false) {
                        GooglePlayDownloader.LogDebug("Did not find OBB files, start downloading");
                        isFetching = true;
                        GooglePlayDownloader.FetchOBB();
                    } else {
                        mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                    }
                    yield return null;
                }
                GooglePlayDownloader.LogDebug("Arrived at mainPath '" + mainPath + "'");
            }
        }

        System.Console.WriteLine("MainSceneLoader Start: " + Time.realtimeSinceStartup);
         // Configuration must finish before the main scene loads, because it reads these
         // endpoints.
         yield return StartCoroutine(this.configurationEndPointManager.AsyncInitalize());
        System.Console.WriteLine("MainSceneLoader End: " + Time.realtimeSinceStartup);
        GooglePlayDownloader.LogDebug("Loading main scene");
        // Load main scene
        AsyncOperation asyncLoading = Application.LoadLevelAdditiveAsync((int)BuildSceneEnum.Blockly);

        // Wait until the level is done loading
        yield return asyncLoading;

        // Runs only after the additive load completes, so the new scene exists before the loader
        // removes itself.
        Destroy(this.configurationEndPointManager.gameObject);
        // Remove loading scene
        Destroy(gameObject);
    }
}
