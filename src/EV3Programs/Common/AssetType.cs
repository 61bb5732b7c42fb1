namespace EV3Programs.Common
{
	/// <summary>
	/// Determine the specific type of an asset.
	/// </summary>
	public enum AssetType
	{
		/// <summary>
		/// Sound is 0, the default for an unset AssetType.
		/// </summary>
		Sound,
		Image
	}
}
