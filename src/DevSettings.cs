using System;
using Managers;
using Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Developer panel listing one toggle per feature; it removes itself and its opening button in
/// demo or higher build modes.
/// </summary>
public class DevSettings : MonoBehaviour
{
    public GameObject FeatureTogglePrefab = null;
    public Canvas Canvas;

    public bool ShowInAppLogger { get; private set; }

    Button devSettingsButton = null;

    Transform features;

    void Awake()
    {
        features = transform.FindChild("GridLayoutGroup");
        devSettingsButton = GameObject.FindWithTag("DevSettings").GetComponent<Button>();
        // Destroying in Awake keeps Start from ever running, so no toggles are built for those
        // builds.
        if (FeatureManager.ActiveMode() >= FeatureManager.Mode.DEMO){
            Destroy(devSettingsButton.gameObject);
            Destroy(gameObject);
            return;
        }
        devSettingsButton.onClick.AddListener(ToggleDevSettings);
    }

    void Start()
    {
        // Set the cell size based on this transform's width
        GridLayoutGroup group = features.GetComponent<GridLayoutGroup>();
        // Each cell takes 45% of the panel width, so two columns fit with room to spare; a
        // 1000-wide panel gives 450-wide cells.
        group.cellSize = new Vector2(((RectTransform)transform).rect.width * 0.45f, group.cellSize.y);

        // Every enum value gets a toggle, so adding a feature to the enum adds it to the panel
        // with no other change.
        FeatureManager.Feature[] featureVals = Enum.GetValues(typeof(FeatureManager.Feature)) as FeatureManager.Feature[];

        foreach (FeatureManager.Feature feature in featureVals)
        {
            var t = Instantiate(FeatureTogglePrefab);
            t.transform.SetParent(features);

            // reusing this prefab messes up the scale and z position values, so we fix them.
            t.transform.localScale = Vector3.one;
            RectTransform rt = t.transform as RectTransform;
            // Only z is reset to 0; x and y stay as the grid layout places them.
            rt.anchoredPosition3D = new Vector3(rt.anchoredPosition3D.x, rt.anchoredPosition3D.y, 0);


            var featureName = feature.ToString();
            t.name = featureName;

            TMPro.TextMeshProUGUI text = t.GetComponentInChildren<TMPro.TextMeshProUGUI>();
            text.text = featureName;

            FeatureToggle toggle = t.GetComponent<FeatureToggle>();
            // Must run after the instance's Awake so the Toggle component is already cached.
            toggle.SetFeature(feature);
        }
    }

    public void ToggleDevSettings()
    {
        Canvas.enabled = !Canvas.enabled;
    }
}
