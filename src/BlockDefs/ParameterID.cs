namespace BlockDefs
{
	/**
	 * This is the enum for all of the parameters available for use in the EngineerBlockDefs.
	 */
	public enum ParameterID
	{
		/// <summary>
		/// Values are implicit and run from 0, so inserting or reordering members renumbers
		/// everything after them; append new IDs at the end.
		/// </summary>
		COUNT,              // For Count blocks
		MOTOR_PORT,
		BRAKE_AT_END,
		
		/// <summary>
		/// With implicit numbering COUNT is 0, MOTOR_PORT 1 and BRAKE_AT_END 2, so SPEED is 3.
		/// </summary>
		SPEED,
		SECONDS,
		DEGREES,
		ROTATIONS,
		
		/// <summary>
		/// PORTS is a different ID from PORT further down; keep the two distinct.
		/// </summary>
		PORTS,              // For Move blocks
		
		STEERING,
		SPEED_LEFT,
		SPEED_RIGHT,        // End parameters for Move blocks
		
		FILENAME,           // For Display blocks
		CLEAR_SCREEN,
		X,
		Y,
		TEXT,
		INVERT_COLOR,
		SIZE,
		COLUMN,
		ROW,
		X1,
		Y1,
		X2,
		Y2,
		RADIUS,
		FILL,
		WIDTH,
		HEIGHT,             // End parameters for Display blocks
		
		NAME,               // For Sound blocks
		VOLUME,
		PLAY_TYPE,
		FREQUENCY,
		DURATION,
		NOTE,
		RECORDED_SOUND,     // End parameters for Sound blocks
		
		COLOR,              // For LED blocks
		PULSE,              // End LED parameters
		
		BUTTONS,            // For EV3 Brick Button block
		ACTION,
		
		RESULT,             // Normally used for SwitchCaseBlock, WaitForBlock, LoopBlock,
		                    // BrickButtonSensorBlock, BumpSensorBlock, ColorSensorBlock.
		VALUE,              // Normally used for ColorSensorBlock, IRSensorBlock,
		PORT,               // Normally used for BrickButtonSensorBlock, BumpSensorBlock, IRSensorBlock,
		                    // TimerSensorBlock, ColorSensorBlock
		// MainRobotSelector.cs (and MainRobotSelector.prefab/stage-builder.unity) have hard-coded
		// String.IndexOfs for the Switch parameters.
		SET_OF_COLORS,      // Normally used for ColorSensorBlock
		COMPARISON,         // Normally used for IRSensorBlock, GyroSensorBlock, UltrasonicSensorBlock.
		THRESHOLD,          // Normally used for IRSensorBlock, GyroSensorBlock, UltrasonicSensorBlock
		DIRECTION,          // Normally used for TouchSensorBlock
		AMOUNT,             // Normally used for GyroSensorBlock, TimerSensorBlock, UltrasonicSensorBlock
		ANGLE,
		RATE,               // Normally used for GyroSensor blocks (at the moment).
		CHANGE,             // Normally used for GyroSensor, UltrasonicSensorBlock
		
		// End IfBlock Parameters
		PROXIMITY,
		
		CHANNEL,
		HEADING_THRESHOLD,
		HEADING,
		
		SET_OF_REMOTE_BUTTON_IDS,
		
		BUTTON,
		
		HEADING_AMOUNT,
		THRESHOLD_DEGREES_COMPARE_DEGREES,
		THRESHOLD_ROTATIONS_COMPARE_ROTATION,
		THRESHOLD_SPEED_COMPARE_CURRENT_SPEED,
		
		AMOUNT_ROTATIONS,     // A count parameter for counting motor rotations
		
		PRESSED_RELEASED_OR_BUMPED,
		
		// End IfBlock parameters
		STATE,
		/// <summary>
		/// Centimeter and inch comparisons are separate IDs rather than one ID with a unit.
		/// </summary>
		THRESHOLD_COMPARE_CENTIMETERS,
		
		DISTANCE,         // Used with UltrasonicSensorBlock
		
		THRESHOLD_COMPARE_INCHES,
		DISTANCE_INCHES,  // Used with Count Blocks
		
		HEARD,
		HOW_LONG,
		
		ITERATIONS_TO_RUN,
	}
}
