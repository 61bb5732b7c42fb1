/*
 * One method per condition kind, each receiving an argument of the caller's type A; analog and
 * discrete conditions also receive their measurement source.
 */
namespace BlockDefs
{
	public interface IConditionVisitor<A>
	{
		void Visit_TimeRelativeCondition(A arg);
		
		// Analog Conditions
		void Visit_AbsoluteCondition(A arg, IAnalogMeasurementSource src);
		void Visit_RelativeCondition(A arg, IAnalogMeasurementSource src);
		
		// Discrete Measurement Conditions
		void Visit_DiscreteMembershipCondition(A arg, IDiscreteMeasurementSource src);
		void Visit_DiscreteChangeCondition(A arg, IDiscreteMeasurementSource src);

		// Other Measurement Conditions
		void Visit_Never(A arg);
		void Visit_Count(A arg);
	}
}
