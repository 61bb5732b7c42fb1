/*
 * Receives a block mode's settings as typed arguments, with one method per control block and per
 * action block mode; IBlockModeDefinition.VisitWith takes this visitor together with the block's
 * ports and raw parameter objects. Control blocks get a condition or selector along with those raw
 * arrays, while action methods get named, typed values. Each action signature matches its
 * out-parameter twin in IBlockModeOutVisitor, so keep the two in step when changing arguments.
 */
namespace BlockDefs
{
	public interface IBlockModeVisitor
	{
		/// <summary>
		/// The start block carries no condition, ports or parameters.
		/// </summary>
		void Visit_Start();

		// Control Wait blocks
		void Visit_Wait(ICondition condition, string[] ports, object[] parameters);

		// Control Loop blocks
		void Visit_Loop(ICondition condition, string[] ports, object[] parameters);

		// Control Switch blocks
		void Visit_IfSwitch(    ICondition condition, string[] ports, object[] parameters);
		/// <summary>
		/// Case switches take a discrete source, the same type that
		/// ISelectorBlockModeDefinition.SelectorSource() returns, rather than a condition.
		/// </summary>
		void Visit_CaseSwitch(  IDiscreteMeasurementSource selectorSource, string[] ports, object[] parameters);
		
		// Action blocks	
		// Medium Motors
		void Visit_MediumMotor_Stop(string port, int BrakeAtEnd);
		/// <summary>
		/// Unlimited modes take no amount and no BrakeAtEnd; Time, Degrees and Rotations each add
		/// one amount plus BrakeAtEnd.
		/// </summary>
		void Visit_MediumMotor_Unlimited(string port, float Speed);
		void Visit_MediumMotor_Time(string port, float Speed, float Seconds, int BrakeAtEnd);
		void Visit_MediumMotor_Degrees(string port, float Speed, float Degrees, int BrakeAtEnd);
		void Visit_MediumMotor_Rotations(string port, float Speed, float Rotations, int BrakeAtEnd);
		
		// Motors
		void Visit_Motor_Stop(string port, int BrakeAtEnd);
		void Visit_Motor_Unlimited(string port, float Speed);
		void Visit_Motor_Time(string port, float Speed, float Seconds, int BrakeAtEnd);
		void Visit_Motor_Degrees(string port, float Speed, float Degrees, int BrakeAtEnd);
		void Visit_Motor_Rotations(string port, float Speed, float Rotations, int BrakeAtEnd);
		
		// Move(ments)
		void Visit_Move_Stop(      string port1, string port2, int BrakeAtEnd);
		/// <summary>
		/// Move takes a Steering value and a single Speed for both ports.
		/// </summary>
		void Visit_Move_Unlimited( string port1, string port2, float Steering, float Speed);
		void Visit_Move_Time(      string port1, string port2, float Steering, float Speed, float Seconds, int BrakeAtEnd);
		void Visit_Move_Degrees(   string port1, string port2, float Steering, float Speed, float Degrees, int BrakeAtEnd);
		void Visit_Move_Rotations( string port1, string port2, float Steering, float Speed, float Rotations, int BrakeAtEnd);
		
		// Move Tank(ments)
		void Visit_MoveTank_Stop(      string port1, string port2, int BrakeAtEnd);
		/// <summary>
		/// Tank modes replace Steering and Speed with separate SpeedLeft and SpeedRight values.
		/// </summary>
		void Visit_MoveTank_Unlimited( string port1, string port2, float SpeedLeft, float SpeedRight);
		void Visit_MoveTank_Time(      string port1, string port2, float SpeedLeft, float SpeedRight, float Seconds, int BrakeAtEnd);
		void Visit_MoveTank_Degrees(   string port1, string port2, float SpeedLeft, float SpeedRight, float Degrees, int BrakeAtEnd);
		void Visit_MoveTank_Rotations( string port1, string port2, float SpeedLeft, float SpeedRight, float Rotations, int BrakeAtEnd);

		// Display
		void Visit_Display_File(string Filename, int ClearScreen, float X, float Y);
		/// <summary>
		/// Display flags such as ClearScreen, InvertColor and Fill are passed as ints, while
		/// coordinates are floats.
		/// </summary>
		void Visit_Display_String(string Text, int ClearScreen, float X, float Y, int InvertColor, int Size);
		void Visit_Display_StringGrid(string Text, int ClearScreen, float Column, float Row, int InvertColor, int Size);
		void Visit_Display_Line(int ClearScreen, float X1, float Y1, float X2, float Y2, int InvertColor);
		void Visit_Display_Circle(int ClearScreen, float X, float Y, float Radius, int Fill, int InvertColor);
		void Visit_Display_Rectangle(int ClearScreen, float X, float Y, float Width, float Height, int Fill, int InvertColor);
		void Visit_Display_Point(int ClearScreen, float X, float Y, int InvertColor);
		void Visit_Display_Clear(); // No parameters to pass...just stating it so we're consistent.

		// Sound
		void Visit_Sound_Stop();
		void Visit_Sound_File(string Name, float Volume, int PlayType);
		void Visit_Sound_Tone(float Frequency, float Duration, float Volume, int PlayType);
		void Visit_Sound_Note(string Note, float Duration, float Volume, int PlayType);
		/// <summary>
		/// Recorded sounds arrive as a SoundRecordValue instead of a file name.
		/// </summary>
		void Visit_Sound_Record(SoundRecordValue RecordedSound, float Volume, int PlayType);
		
		// LED
		void Visit_LED_Off();
		/// <summary>
		/// Only LED_On carries values.
		/// </summary>
		void Visit_LED_On(int Color, int Pulse);
		void Visit_LED_Reset();
	}
}
