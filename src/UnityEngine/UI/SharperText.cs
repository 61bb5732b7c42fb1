/*
 * A Text component that generates glyphs at textureScaleFactor times the normal size and scales
 * the vertices back down, so the glyph texture has more pixels per screen unit. PixelsPerUnit
 * gives the factor used to scale down. OnFillVBO generates the vertices and shifts them by the
 * pixel-snap offset of the anchor corner.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/SharperText", 11)]
	public class SharperText : Text
	{
		[SerializeField]
		public int textureScaleFactor = 2;

		public SharperText() {}

		public float PixelsPerUnit
		{
			get
			{
				// Without a canvas, the result is just the factor. With a dynamic or missing font,
				// it is canvas.scaleFactor times the factor. Otherwise it is the font's size over
				// fontSize times the factor; for example, 32 over 16 times 2 gives 4.
				Canvas parentCanvas = canvas;
				if (!parentCanvas)
				{
					return textureScaleFactor;
				}

				if (!font || font.dynamic)
				{
					return parentCanvas.scaleFactor * textureScaleFactor;
				}

				if (fontSize <= 0 || font.fontSize <= 0)
				{
					return textureScaleFactor;
				}

				return font.fontSize / (float)fontSize * textureScaleFactor;
			}
		}

		[System.Obsolete("Graphic.OnFillVBO is obsolete. So this override needs to also be marked obsolete in order not to get compiler warnings.", false)]
		protected override void OnFillVBO(List<UIVertex> vbo)
		{
			// Nothing is generated without a font.
			if (font == null)
			{
				return;
			}

			// generate the glyphs at a higher resolution, then scale the vertices back down
			Vector2 scaledSize = rectTransform.rect.size * textureScaleFactor;
			TextGenerationSettings generationSettings = GetGenerationSettings(scaledSize);
			generationSettings.fontSize = generationSettings.fontSize * textureScaleFactor;
			cachedTextGenerator.Populate(m_Text, generationSettings);

			Rect bounds = rectTransform.rect;
			Vector2 anchorPivot = GetTextAnchorPivot(alignment);

			Vector2 anchorPoint = Vector2.zero;
			// The anchor corner follows the alignment: right alignment uses xMax, otherwise xMin;
			// bottom alignment uses yMin, otherwise yMax.
			anchorPoint.x = anchorPivot.x == 1f ? bounds.xMax : bounds.xMin;
			anchorPoint.y = anchorPivot.y == 0f ? bounds.yMin : bounds.yMax;

			// This is the offset between the pixel-snapped anchor and the raw anchor; adding it to
			// every vertex puts the text on whole pixels.
			Vector2 pixelOffset = PixelAdjustPoint(anchorPoint) - anchorPoint;
			IList<UIVertex> generatedVertices = cachedTextGenerator.verts;
			// For a dynamic font on a canvas with scale 1 and factor 2, this gives 0.5, which
			// undoes the doubled layout.
			float vertexScale = 1f / PixelsPerUnit;

			if (pixelOffset != Vector2.zero)
			{
				for (int index = 0; index < generatedVertices.Count; index++)
				{
					UIVertex vertex = generatedVertices[index];
					vertex.position = vertex.position * vertexScale;
					vertex.position.x += pixelOffset.x;
					vertex.position.y += pixelOffset.y;
					vbo.Add(vertex);
				}
			}
			else
			{
				// With no offset, the vertices are only scaled back down.
				for (int index = 0; index < generatedVertices.Count; index++)
				{
					UIVertex vertex = generatedVertices[index];
					vertex.position = vertex.position * vertexScale;
					vbo.Add(vertex);
				}
			}
		}
	}
}
