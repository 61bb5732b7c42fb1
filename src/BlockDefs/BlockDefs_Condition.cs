/*
 * Defines the condition kinds that a mode can carry. Each is an ICondition that identifies its
 * kind by calling one specific method on an IConditionVisitor. The caller's argument of type A is
 * passed through unchanged. The measured kinds also pass the source they were built with, so a
 * visitor learns both the kind and its measurement source without any type test.
 */
namespace BlockDefs {
	/// <summary>
	/// Carries no data; visiting it reports only the kind.
	/// </summary>
	internal class NeverCondition : ICondition {
			public NeverCondition () {
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_Never (arg);
			}
	}

	internal class CountCondition : ICondition {
			public CountCondition () {
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_Count (arg);
			}
	}

	internal class TimeRelativeCondition : ICondition {
			public TimeRelativeCondition () {
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_TimeRelativeCondition (arg);
			}
	}

	internal class AbsoluteCondition : ICondition {
			/// <summary>
			/// Analog source for the measured value; it is set once and passed to the visitor on
			/// every visit.
			/// </summary>
			private readonly IAnalogMeasurementSource src;
			
			public AbsoluteCondition (IAnalogMeasurementSource src) {
				this.src = src;
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_AbsoluteCondition (arg, this.src);
			}
	}

	internal class DiscreteMembershipCondition : ICondition {
			/// <summary>
			/// Discrete source. DiscreteChangeCondition holds the same kind of source but reaches a
			/// different visitor method.
			/// </summary>
			private readonly IDiscreteMeasurementSource src;

			public DiscreteMembershipCondition (IDiscreteMeasurementSource src) {
				this.src = src;
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_DiscreteMembershipCondition (arg, this.src);
			}
	}

	internal class RelativeCondition : ICondition {
			/// <summary>
			/// RelativeCondition differs from AbsoluteCondition only in the visitor method it
			/// calls.
			/// </summary>
			private readonly IAnalogMeasurementSource src;

			public RelativeCondition (IAnalogMeasurementSource src) {
				this.src = src;
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_RelativeCondition (arg, this.src);
			}
	}

	internal class DiscreteChangeCondition : ICondition {
			private readonly IDiscreteMeasurementSource src;

			public DiscreteChangeCondition (IDiscreteMeasurementSource src) {
				this.src = src;
			}
				
			public void VisitWith<A> (IConditionVisitor<A> visitor, A arg)
			{
				visitor.Visit_DiscreteChangeCondition (arg, this.src);
			}
	}
}
