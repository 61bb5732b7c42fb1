/*
 * Exposes the shared mode menus, the hardware list and the block-type arrays through the
 * IBlockDefs accessors. Also supplies static dispatch functions for wait, loop, if-switch and
 * case-switch modes. Each dispatch function has the four-argument shape that
 * ConditionBlockModeDefinition or SelectorBlockModeDefinition wraps, so a mode built with it calls
 * the matching Visit_ method with its bound condition or selector source. Every function comes as
 * a pair, one for IBlockModeVisitor and one for IBlockModeOutVisitor, and both forward
 * identically.
 */
using UnityEngine;




namespace BlockDefs {
	public partial class BlockDefs : IBlockDefs {

		#region implemented abstract members of BlockDefs

		/// <summary>
		/// The menus are static members of BlockDefs, so every instance returns the same objects.
		/// </summary>
		public Menu<IBlockModeDefinition, IBlockModeSubMenu> WaitModes ()
		{
            return BlockDefs.waitModes;
        }

		public Menu<IBlockModeDefinition, IBlockModeSubMenu> LoopModes ()
		{
            return BlockDefs.loopModes;
		}

		public Menu<IBlockModeDefinition, IBlockModeSubMenu> SwitchModes ()
		{
            return BlockDefs.switchModes;
		}

		/// <summary>
		/// The array is returned directly rather than copied, so any write into it is seen by every
		/// other caller.
		/// </summary>
		public IHardwareDescriptor[] HardwareTypes ()
		{
            return BlockDefs.hardwareTypes;
		}

		/// <summary>
		/// These block-type arrays are also returned by reference.
		/// </summary>
		public IBlockDefinition[] ActionBlockTypes ()
		{
			return ACTION_BLOCK_TYPES;
		}

		public IBlockDefinition[] SensorBlockTypes ()
		{
			return SENSOR_BLOCK_TYPES;
		}

		public IBlockDefinition[] FlowBlockTypes ()
		{
			return FLOW_BLOCK_TYPES;
		}

		#endregion

		/// <summary>
		/// Matches CondVisitImpl: the visitor receives the mode's bound condition first, ahead of
		/// ports and parameters.
		/// </summary>
		private static void WaitVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
                visitor.Visit_Wait(Condition, ports, parameters);
            }

			private static void WaitOutVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
				visitor.Visit_Wait(Condition, ports, parameters);
			}

		/// <summary>
		/// Same forwarding as the wait pair, but to Visit_Loop, so a loop mode's condition reaches
		/// the loop handler.
		/// </summary>
		private static void LoopVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
					visitor.Visit_Loop(Condition, ports, parameters);
				}

			private static void LoopOutVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
					visitor.Visit_Loop(Condition, ports, parameters);
				}
		private static void IfSwitchVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
                    visitor.Visit_IfSwitch(Condition, ports, parameters);
                }

				private static void IfSwitchOutVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, ICondition Condition) {
                    visitor.Visit_IfSwitch(Condition, ports, parameters);
                }

		/// <summary>
		/// Matches SelectorVisitImpl; here the selector source takes the place the condition has in
		/// the other three pairs.
		/// </summary>
		private static void CaseSwitchVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, IDiscreteMeasurementSource selectorSource) {
                    visitor.Visit_CaseSwitch(selectorSource, ports, parameters);
                }

			private static void CaseSwitchOutVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, IDiscreteMeasurementSource selectorSource) {
                    visitor.Visit_CaseSwitch(selectorSource, ports, parameters);
                }

	}
}
