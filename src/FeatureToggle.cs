/*
 * Binds one UI toggle to one feature. SetFeature needs the Toggle fetched in Awake; it copies the
 * feature's state onto the toggle before it adds the listener, so that first value does not call
 * ToggleFeature. Later changes switch the feature between DAILY and NONE modes.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class FeatureToggle : MonoBehaviour
{
    FeatureManager.Feature feature;
    Toggle toggle;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
    }

    public void SetFeature(FeatureManager.Feature feature)
    {
        this.feature = feature;
        toggle.isOn = AppManager.Instance.FeatureManager.FeatureIsEnabled(feature);
        toggle.onValueChanged.AddListener(ToggleFeature);
    }

    void ToggleFeature(bool isOn)
    {
        if (isOn)
        {
            AppManager.Instance.FeatureManager.Enable(feature, FeatureManager.Mode.DAILY);
        }
        else
        {
            AppManager.Instance.FeatureManager.Enable(feature, FeatureManager.Mode.NONE);
        }
    }
}
