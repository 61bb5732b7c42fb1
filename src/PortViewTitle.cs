/*
 * Unity component that only holds a private TextMeshPro UI text reference.
 */
using UnityEngine;
using TMPro;

public class PortViewTitle : MonoBehaviour {

  private TextMeshProUGUI portViewTitle;
}
