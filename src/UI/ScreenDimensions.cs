namespace UI
{
	/// <summary>
	/// Plain holder for display metrics; the properties only store and return values and do no
	/// conversion between them.
	/// </summary>
	public struct ScreenDimensions
	{
		float width;

		float height;

		float widthDpi;

		float heightDpi;

		float density;

		float densityDpi;

		float scaledDensity;

		float diagonal;

		/// <summary>
		/// The width.
		/// </summary>
		public float WidthPixels
		{
			// Raw pixel count, independent of the dpi fields.
			get
			{
				return width;
			}
			set
			{
				width= value;
			}
		}

		/// <summary>
		/// The height.
		/// </summary>
		public float HeightPixels
		{
			get
			{
				return height;
			}
			set
			{
				height= value;
			}
		}

		/// <summary>
		/// The width dpi.
		/// </summary>
		public float WidthDpi
		{
			get
			{
				return widthDpi;
			}
			set
			{
				widthDpi= value;
			}
		}

		/// <summary>
		/// The height dpi.
		/// </summary>
		public float HeightDpi
		{
			get
			{
				return heightDpi;
			}
			set
			{
				heightDpi= value;
			}
		}

		/// <summary>
		/// The diagonale, in inches.
		/// </summary>
		public float DiagonalInches 
		{
			get
			{
				return diagonal;
			}
			set
			{
				diagonal = value;
			}
		}

		/// <summary>
		/// The density relative to 160 dpi.
		/// </summary>
		public float Density
		{
			get
			{
				return density;
			}
			set
			{
				density = value;
			}
		}

		/// <summary>
		/// The density, dpi.
		/// </summary>
		public float DensityDpi
		{
			get
			{
				return densityDpi;
			}
			set
			{
				densityDpi = value;
			}
		}

		/// <summary>
		/// A scaling factor for fonts displayed on the display, includes user preferences and density.
		/// </summary>
		public float ScaledDensity
		{
			get
			{
				return scaledDensity;
			}
			set
			{
				scaledDensity = value;
			}
		}

		/// <summary>
		/// Lists every field in one line for logging.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("ScreenDimensions [ width: {0}, height: {1}, widthDpi: {2}, heightDpi: {3}, density: {4}, densityDpi: {5}, scaledDensity: {6}, Screen size(diagonal inches): {7} ]" , width, height, widthDpi, heightDpi, density, densityDpi, scaledDensity, diagonal);
		}
	}
}
