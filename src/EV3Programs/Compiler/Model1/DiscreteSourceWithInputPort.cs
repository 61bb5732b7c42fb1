/*
 * Base class for discrete sources on an InputPort, reporting InvolvesScheduler as true, plus a
 * variant that also stores the IR channel number a derived source passes to its visitor.
 */
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Model1 {
	public abstract class DiscreteSourceWithPort : DiscreteSource {
		public readonly InputPort port;
		public DiscreteSourceWithPort(InputPort port) {
			this.port = port;
		}

		public override bool InvolvesScheduler {
			get {
				return true;
			}
		}
	}
	
	public abstract class DiscreteIRChannelSource : DiscreteSourceWithPort {
		public readonly int channel;
		public DiscreteIRChannelSource(InputPort port, int channel) : base(port) {
			this.channel = channel;
		}
	}

}
