/*
 * Draws one ring that grows and fades, using a Vectrosity VectorLine. The constructor creates the
 * line as a zero-radius circle in the start colour. Each DrawCircle call rebuilds it for a given
 * elapsed time. DestroyCircle removes its GameObject, and after that the circle must not be drawn
 * again.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using Utils;

namespace UI
{

	public class PulseCircle
	{
		private const int detail = 24;
		
		private float maxRadius;
		
		private Color endColor;
		private Color startColor = Consts.BlueTextColor;
		
		List<Vector2> linePoints = new List<Vector2>(detail);
		VectorLine vectorLine;
		
		private CanvasContentSizeManager ccsm;
		
		public PulseCircle (string circleName, float maxRadius, CanvasContentSizeManager ccsm)
		{
			this.maxRadius = maxRadius;
			
			this.ccsm = ccsm;
			
			endColor = startColor;
			// The end colour is the start colour made fully transparent, so the ring fades out as
			// it grows.
			endColor.a = 0f;
			
			vectorLine = new VectorLine (circleName, linePoints, 2f, LineType.Continuous, Joins.Weld);
			vectorLine.MakeCircle (Vector2.zero, 0f);
			vectorLine.color = Consts.BlueTextColor;
			
			vectorLine.rectTransform.anchorMin = new Vector2 (0.5f, 0.5f);
			vectorLine.rectTransform.anchorMax = new Vector2 (0.5f, 0.5f);

			vectorLine.Draw ();
			
		}
		
		
		public void DrawCircle (Vector3 position, float growTime, float startWidth, float endWidth, float timeSpent)
		{
			
			// Radius and width are scaled by the screen dpi relative to the reference dpi and by
			// the camera scale.
			float scaleCorrection = Screen.dpi / CanvasContentSizeManager.ReferenceDPI  * ccsm.CameraScale;
			
			float value = 0f;
			
			// Progress runs from 0 to 1 over growTime; for example, growTime 1.5 and timeSpent
			// 0.75 give 0.5. From growTime on, it falls back to 0, so the ring returns to radius
			// 0.
			if (timeSpent < growTime)
			{
				value = timeSpent / growTime;
			}
			
			vectorLine.MakeCircle (position, Mathf.Lerp (0f, maxRadius * scaleCorrection, value));
			vectorLine.color = Color.Lerp (startColor, endColor, value);
			vectorLine.SetWidth (Mathf.Lerp (startWidth * scaleCorrection, endWidth * scaleCorrection, value));
			
			vectorLine.Draw ();
		}

		public void DestroyCircle()
		{
			// The null guard makes repeated calls harmless.
			if (vectorLine != null)
			{
                if(vectorLine.rectTransform != null)
				    Object.Destroy (vectorLine.rectTransform.gameObject);

				vectorLine = null;
			}
		}
		
	}

}
