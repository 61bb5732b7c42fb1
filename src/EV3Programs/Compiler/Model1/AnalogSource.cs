/*
 * Defines the value sources a compiled program can read, split into analog sources and discrete
 * sources, each with its own visitor. Every concrete source stores its port, and for some a
 * channel, unit, button set or check type. Its Visit method calls the one visitor method named
 * after its class and hands over those fields, so a visitor turns any source into a result of type
 * R without casting. Discrete sources also report DomainSize, the number of distinct values they
 * can yield, and every source reports InvolvesScheduler.
 */
using EV3Programs.Common;
using EV3Programs.Representation;

namespace EV3Programs.Compiler.Model1 {
	/// <summary>
	/// Base of the continuously valued sources. Adding a subclass means adding a matching abstract
	/// method to AnalogSourceVisitor, which every visitor then has to implement.
	/// </summary>
	public abstract class AnalogSource {
		public abstract R Visit<R>(AnalogSourceVisitor<R> v);
		public abstract bool InvolvesScheduler {
			get;
		}
	}
		
	public class ReflectedLightIntensitySource : AnalogSourceWithPort {
		public ReflectedLightIntensitySource(InputPort port) : base(port) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.ReflectedLightIntensitySource(port);
		}
	}
	
	public class AmbientLightIntensitySource : AnalogSourceWithPort {
		public AmbientLightIntensitySource(InputPort port) : base(port) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.AmbientLightIntensitySource(port);
		}
	}

	public class IRProximitySource : AnalogSourceWithPort {
		public IRProximitySource(InputPort port) : base(port) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.IRProximitySource(port);
		}
	}
	
	/// <summary>
	/// The beacon sources carry a channel as well as the port, and both go to the visitor, so
	/// beacons on different channels of one port are told apart.
	/// </summary>
	public class IRBeaconHeadingSource : AnalogIRChannelSource {
		public IRBeaconHeadingSource(InputPort port, int channel) : base(port, channel) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.IRBeaconHeadingSource(port, channel);
		}
	}
	
	public class IRBeaconProximitySource : AnalogIRChannelSource {
		public IRBeaconProximitySource(InputPort port, int channel) : base(port, channel) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.IRBeaconProximitySource(port, channel);
		}
	}
	
	/// <summary>
	/// Base of sources with a finite set of values, whose count DomainSize gives, fixed per class:
	/// 3 for touch, 8 for color, 2 for presence, 12 for the IR remote, 6 for the pressed button and
	/// 2 for a button check.
	/// </summary>
	public abstract class DiscreteSource {
		public abstract R Visit<R>(DiscreteSourceVisitor<R> v);
		public abstract int DomainSize { get; }
		public abstract bool InvolvesScheduler { get; }
	}

	/// <summary>
	/// The length unit is stored next to the port and passed to the visitor, so two objects on one
	/// port can ask for different units.
	/// </summary>
	public class USDistanceSource : AnalogSourceWithPort {
		public readonly LengthUnit unit;
		public USDistanceSource(InputPort port, LengthUnit unit) : base(port) {
			this.unit = unit;
		}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.USDistanceSource(port, unit);
		}
	}
	
	public class GyroAngleSource : AnalogSourceWithPort {
		public GyroAngleSource(InputPort port) : base(port) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.GyroAngleSource(port);
		}
	}

	public class GyroRateSource : AnalogSourceWithPort {
		public GyroRateSource(InputPort port) : base(port) {}

		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.GyroRateSource(port);
		}
	}

	/// <summary>
	/// The motor sources read from an OutputPort rather than an InputPort, so they derive from
	/// AnalogSourceWithOutputPort and their visitor methods take an OutputPort.
	/// </summary>
	public class MotorRotationsSource : AnalogSourceWithOutputPort {
		public MotorRotationsSource(OutputPort port) : base(port) {}
		
		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.MotorRotationsSource(port);
		}
	}	
	
	public class MotorDegreesSource : AnalogSourceWithOutputPort {
		public MotorDegreesSource(OutputPort port) : base(port) {}
		
		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.MotorDegreesSource(port);
		}
	}
	
	public class MotorSpeedSource : AnalogSourceWithOutputPort {
		public MotorSpeedSource(OutputPort port) : base(port) {}
		
		public override R Visit<R> (AnalogSourceVisitor<R> v)
		{
			return v.MotorSpeedSource(port);
		}
	}
	
	public class TouchSource : DiscreteSourceWithPort {
		public TouchSource(InputPort port) : base(port) {}

		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.TouchSource(port);
		}

		public override int DomainSize {
			get { return 3; }
		}
	}

	public class ColorSource : DiscreteSourceWithPort {
		public ColorSource(InputPort port) : base(port) {}

		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.ColorSource(port);
		}

		public override int DomainSize {
			get { return 8; }
		}
	}
	
	public class USPresenceSource : DiscreteSourceWithPort {
		public USPresenceSource(InputPort port) : base(port) {}

		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.USPresenceSource(port);
		}
		
		public override int DomainSize {
			get { return 2; }
		}
	}
	
	public class IRRemoteSource : DiscreteIRChannelSource {
		public IRRemoteSource(InputPort port, int channel) : base(port, channel) {}

		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.IRRemoteSource(port, channel);
		}
		
		public override int DomainSize {
			get { return 12; }
		}
	}

	/// <summary>
	/// Needs no port, so its visitor method takes no arguments, and InvolvesScheduler is false,
	/// unlike the port-based sources whose base classes return true.
	/// </summary>
	public class PressedBrickButtonSource : DiscreteSource {
		public PressedBrickButtonSource() : base() {}
		
		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.PressedBrickButtonSource();
		}
		
		public override int DomainSize {
			get { return 6; }
		}

		public override bool InvolvesScheduler {
			get {
				return false;
			}
		}
	}

	/// <summary>
	/// buttonSet is a uint passed through unchanged together with the check type, and the source
	/// has a domain of 2 values.
	/// </summary>
	public class BrickButtonsCheckSource : DiscreteSource {
		public readonly uint buttonSet;
		public readonly ButtonCheckType check;
		public BrickButtonsCheckSource(uint buttonSet, ButtonCheckType check) : base() {
			this.buttonSet = buttonSet;
			this.check = check;
		}
		
		public override int DomainSize {
			get { return 2; }
		}

		public override bool InvolvesScheduler {
			get {
				return false;
			}
		}
		public override R Visit<R> (DiscreteSourceVisitor<R> v)
		{
			return v.BrickButtonsCheckSource(buttonSet, check);
		}
	}

	/// <summary>
	/// Has one abstract method per concrete analog source. Each source's Visit calls exactly its
	/// own method, so a visitor's result for a source is whatever that method returns for the
	/// forwarded fields.
	/// </summary>
	public abstract class AnalogSourceVisitor<R> {
		public abstract R ReflectedLightIntensitySource(InputPort port);
		public abstract R AmbientLightIntensitySource(InputPort port);
		public abstract R IRProximitySource(InputPort port);
		public abstract R IRBeaconHeadingSource(InputPort port, int channel);
		public abstract R IRBeaconProximitySource(InputPort port, int channel);
		public abstract R USDistanceSource(InputPort port, LengthUnit unit);
		public abstract R GyroAngleSource(InputPort port);
		public abstract R GyroRateSource(InputPort port);

		public abstract R MotorRotationsSource(OutputPort port);
		public abstract R MotorDegreesSource(OutputPort port);
		public abstract R MotorSpeedSource(OutputPort port);
		
	}
	
	/// <summary>
	/// Counterpart for discrete sources; the two brick-button methods take no port parameter.
	/// </summary>
	public abstract class DiscreteSourceVisitor<R> {
		public abstract R TouchSource(InputPort port);
		public abstract R ColorSource(InputPort port);
		public abstract R USPresenceSource(InputPort port);
		public abstract R IRRemoteSource(InputPort port, int channel);

		public abstract R PressedBrickButtonSource();
		public abstract R BrickButtonsCheckSource(uint buttonSet, ButtonCheckType check);
	}

}
