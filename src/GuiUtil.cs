using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class GuiUtil
{
	protected GuiUtil()
	{
	}
	/// <summary>
	/// Covers t itself and its children, but GetComponentsInChildren skips inactive objects by
	/// default.
	/// </summary>
	public static void SetTextSize(Transform t, int size){
		TextMeshProUGUI[] tList = t.GetComponentsInChildren<TextMeshProUGUI>();
		foreach(TextMeshProUGUI tmu in tList){
			tmu.fontSize = size;
		}
	}
	public static void SetGraphicColor(Transform t, Color color){
		MaskableGraphic[] list = t.GetComponentsInChildren<MaskableGraphic>();
		foreach(MaskableGraphic item in list){
			item.color = color;
		}
	}
	public static void SetGraphicAlpha(MaskableGraphic graphicItem, float alpha){
		// Color is a struct, so the copy is edited and then assigned back.
		Color alphaColor = graphicItem.color;
		alphaColor.a = alpha;
		graphicItem.color = alphaColor;
	}
	public static void SetGraphicAlphaTMPro(TextMeshProUGUI graphicItem, float alpha){
		// Without a vertex gradient the text uses its single colour, so the plain alpha path is
		// enough.
		if(!graphicItem.enableVertexGradient){
			SetGraphicAlpha(graphicItem, alpha);
			return;
		}
		VertexGradient gradient = graphicItem.colorGradient;
		gradient.topLeft.a = alpha;
		gradient.topRight.a = alpha;
		gradient.bottomLeft.a = alpha;
		gradient.bottomRight.a = alpha;
		// Keeps each corner's colour and only changes its alpha.
		graphicItem.colorGradient = gradient;
	}
	public static void SetGraphicAlpha(Transform t, float alpha){
		MaskableGraphic[] items = t.GetComponentsInChildren<MaskableGraphic>();
		SetGraphicAlpha(items, alpha);
	}
	public static void SetGraphicAlpha(MaskableGraphic[] graphicItems, float alpha){
		foreach(MaskableGraphic item in graphicItems){
			// Text items go through the gradient-aware path so that gradient corners fade as well.
			if(item is TextMeshProUGUI){
				SetGraphicAlphaTMPro(item as TextMeshProUGUI, alpha);
			}else{
				SetGraphicAlpha(item, alpha);	
			}
		}
	}

	/// <summary>
	/// The first call only clears firstRun and returns the value unchanged; later calls add
	/// deltaTime/animTimeInSecs, clamped to 0..1, e.g. 0.5 s at 0.1 s frames adds 0.2 per frame.
	/// </summary>
	public static float GetLerpValue(ref float currentValue, ref bool firstRun, float animTimeInSecs, bool invert = false){
		if(!firstRun){
			currentValue += (Time.deltaTime / (animTimeInSecs));
			currentValue = Mathf.Clamp01(currentValue);
		}else{
			firstRun = false;
		}
		// With invert set, 0.2 becomes 0.8, so the result counts down instead.
		return invert ? 1 - currentValue : currentValue;
	}
}
