namespace Modi
{
	/// <summary>
	/// Main modus wrapper
	/// </summary>
	public class UIMainModus : ExclusiveState<MainModus>
	{
		public UIMainModus(MainModus initialState) : base(initialState)
		{
		}


		/// <summary>
		/// Checks if the main activity is ProgrammingCanvasModus
		/// </summary>
		/// <param name="pcModus">selected modus to be returned if there is one.</param>
		/// <returns>Whether or not the selected Modus is a ProgrammingCanvasModus</returns>
		public bool IsInProgrammingCanvasMode(out ProgrammingCanvasModus pcModus)
		{
			pcModus = Modus as ProgrammingCanvasModus;
			return pcModus != null;
		}
	}
}
