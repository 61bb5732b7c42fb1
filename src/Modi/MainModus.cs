namespace Modi
{
	/// <summary>
	/// Empty abstract MainModus class to maintain a common visual structure
	/// </summary>
	public abstract class MainModus : Modus
	{
		protected MainModus()
		{}
	}
}
