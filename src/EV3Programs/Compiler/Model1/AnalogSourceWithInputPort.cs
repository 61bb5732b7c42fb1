/*
 * Base classes for analog sources tied to one port: one stores an InputPort, the other an
 * OutputPort, and both report InvolvesScheduler as true for every source derived from them.
 */
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Model1 {
	public abstract class AnalogSourceWithPort : AnalogSource {
		public readonly InputPort port;
		public AnalogSourceWithPort(InputPort port) {
			this.port = port;
		}

		public override bool InvolvesScheduler {
			get {
				return true;
			}
		}
	}
	
	public abstract class AnalogSourceWithOutputPort : AnalogSource {
		public readonly OutputPort port;
		public AnalogSourceWithOutputPort(OutputPort port) {
			this.port = port;
		}

		public override bool InvolvesScheduler {
			get {
				return true;
			}
		}
	}
}
