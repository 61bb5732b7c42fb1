/*
 * Makes a click on the attached Button call the GUI manager's HideOverlay, registered once in
 * Start.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class OverlayCloseButton : MonoBehaviour
{

    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(AppManager.Instance.GUIManager.HideOverlay);
    }

}
