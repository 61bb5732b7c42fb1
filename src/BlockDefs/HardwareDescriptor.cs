/*
 * Holds one hardware entry's ID, its ev3AutoID value and whether it is an output. Each value is
 * fixed at construction and readable both as a public field and through a method; display text
 * comes from ILocalizationHelper keyed by the ID.
 */
namespace BlockDefs {
	public class HardwareDescriptor : IHardwareDescriptor {
		public readonly string id;
		public readonly int ev3AutoID;
		public readonly bool isOutput;

		public HardwareDescriptor (string id, int ev3AutoID, bool isOutput) {
			this.id = id;
			this.ev3AutoID = ev3AutoID;
			this.isOutput = isOutput;
		}

		public bool IsOutput () {
			return this.isOutput;
		}

		public int EV3AutoID () {
			return this.ev3AutoID;
		}

		public string DisplayName (ILocalizationHelper helper)
		{
			return helper.HardwareDisplayName (this.id);
		}
	}
}
