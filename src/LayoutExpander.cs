/*
 * Each frame resizes this RectTransform to its HorizontalOrVerticalLayoutGroup's minimum height
 * and/or width, so the panel follows its content; an axis whose flag is off keeps its sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutExpander : MonoBehaviour
{
	public bool ExpandVertical = true;
	public bool ExpandHorizontal;

	private RectTransform rectTransform;
	private HorizontalOrVerticalLayoutGroup layoutGroup;

	void Start()
	{
		layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
		rectTransform = transform as RectTransform;
	}

	void Update ()
	{
		var currentSize = rectTransform.sizeDelta;

		if (ExpandVertical)
		{
			currentSize.y = layoutGroup.minHeight;
		}

		if (ExpandHorizontal)
		{
			currentSize.x = layoutGroup.minWidth;
		}

		rectTransform.sizeDelta = currentSize;
	}
}
