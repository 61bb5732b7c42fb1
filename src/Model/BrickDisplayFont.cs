/*
 * Reads pixels from bitmap font files. The length of the font file picks the cell width, the cell
 * height and the number of characters per row. Fonts are cached per asset instance ID for the life
 * of the process, so asking twice for the same asset returns the same object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model
	{
	public class BrickDisplayFont
		{
		private byte[] fontData;

		public int charWidth = 8;
		public int charHeight = 9;
		private int charsPerRow = 16;


		private BrickDisplayFont(TextAsset fontFile)
			{

			fontData = fontFile.bytes;
			UpdateFontSize();
			}

		/// <summary>
		/// Entries are never removed from this cache.
		/// </summary>
		private static Dictionary<int, BrickDisplayFont> fontCache = new Dictionary<int, BrickDisplayFont>();

		public static BrickDisplayFont GetFont(TextAsset fontFile)
			{
			int fontFileId = fontFile.GetInstanceID();

			if (!fontCache.ContainsKey(fontFileId))
				{
				fontCache[fontFileId] = new BrickDisplayFont(fontFile);
				}

			return fontCache[fontFileId];
			}

		public bool GetPixel(char c, int x, int y)
			{
			int n = (int)c;

			// Only codes 32 through 255 have glyphs. Any other character, including control
			// characters, reads as all blank.
			if (n < 32 || n >= 256)
				{
				return false;
				}

			n -= 32;
			int rowIndex = n / charsPerRow;
			int columnIndex = n % charsPerRow;
			
			// Glyphs are laid out in rows of cells, and the bits of each pixel row follow one
			// another. For example, with 8x9 cells and 16 per row, 'A' (65) gives n=33, row 2,
			// column 1. Its pixel (0,0) is then bit (2*9+0)*128+8 = 2312, which is byte 289, bit
			// 0.
			int bitIndex = ((rowIndex * charHeight + y) * charsPerRow * charWidth + columnIndex * charWidth + x);
			int byteIndex = bitIndex / 8;

			if (byteIndex < 0 || byteIndex >= fontData.Length)
				{
				return false;
				}

			bitIndex %= 8;
			// The least significant bit of each byte is the leftmost pixel of that byte.
			return (fontData[byteIndex] & (1 << bitIndex)) != 0;
			}

		private void UpdateFontSize()
			{
			// A file whose length matches no case keeps the defaults of 8 by 9 cells with 16 per
			// row.
			switch (fontData.Length)
				{
				case 672: // 7
					charWidth = 8;
					charHeight = 7;
					charsPerRow = 16;
					break;
				case 768: // 8
					charWidth = 8;
					charHeight = 8;
					charsPerRow = 16;
					break;
				case 864: // 9
					charWidth = 8;
					charHeight = 9;
					charsPerRow = 16;
					break;

				case 3072: // 16
					charWidth = 16;
					charHeight = 16;
					charsPerRow = 16;
					break;
				}
			}
		}
	}
