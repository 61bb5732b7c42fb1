/*
 * Mirrors IBlockModeVisitor, which IBlockModeDefinition also accepts in a VisitWith overload, but
 * reverses the direction of data for action blocks. Instead of receiving port and parameter
 * values, each action method hands them back through out parameters, so the implementer supplies
 * the values. The control-block methods keep the same inputs as in IBlockModeVisitor. Because C#
 * requires every out argument to be assigned before a normal return, an implementation must set
 * all of them, even one that does not matter to it.
 */
namespace BlockDefs
{
	public interface IBlockModeOutVisitor
	{
		void Visit_Start();

		/// <summary>
		/// Control blocks still take the condition, ports and parameters as inputs; only the action
		/// blocks use out values.
		/// </summary>
		void Visit_Wait(ICondition condition, string[] ports, object[] parameters);

		void Visit_Loop(ICondition condition, string[] ports, object[] parameters);

		void Visit_IfSwitch(    ICondition condition, string[] ports, object[] parameters);
		/// <summary>
		/// A case switch is driven by a discrete measurement source instead of a condition.
		/// </summary>
		void Visit_CaseSwitch(  IDiscreteMeasurementSource selectorSource, string[] ports, object[] parameters);

		/// <summary>
		/// Each motor method returns the port and every listed value; BrakeAtEnd is an int, not a
		/// bool.
		/// </summary>
		void Visit_MediumMotor_Stop(out string port, out int BrakeAtEnd);
		void Visit_MediumMotor_Unlimited(out string port, out float Speed);
		void Visit_MediumMotor_Time(out string port, out float Speed, out float Seconds, out int BrakeAtEnd);
		void Visit_MediumMotor_Degrees(out string port, out float Speed, out float Degrees, out int BrakeAtEnd);
		void Visit_MediumMotor_Rotations(out string port, out float Speed, out float Rotations, out int BrakeAtEnd);
		
		void Visit_Motor_Stop(out string port, out int BrakeAtEnd);
		void Visit_Motor_Unlimited(out string port, out float Speed);
		void Visit_Motor_Time(out string port, out float Speed, out float Seconds, out int BrakeAtEnd);
		void Visit_Motor_Degrees(out string port, out float Speed, out float Degrees, out int BrakeAtEnd);
		void Visit_Motor_Rotations(out string port, out float Speed, out float Rotations, out int BrakeAtEnd);
		
		/// <summary>
		/// Move and tank methods return two ports; the tank variants return separate left and right
		/// speeds instead of steering plus speed.
		/// </summary>
		void Visit_Move_Stop(out string port1, out string port2, out int BrakeAtEnd);
		void Visit_Move_Unlimited(out string port1, out string port2, out float Steering, out float Speed);
		void Visit_Move_Time(out string port1, out string port2, out float Steering, out float Speed, out float Seconds, out int BrakeAtEnd);
		void Visit_Move_Degrees(out string port1, out string port2, out float Steering, out float Speed, out float Degrees, out int BrakeAtEnd);
		void Visit_Move_Rotations(out string port1, out string port2, out float Steering, out float Speed, out float Rotations, out int BrakeAtEnd);
		
		void Visit_MoveTank_Stop(out string port1, out string port2, out int BrakeAtEnd);
		void Visit_MoveTank_Unlimited(out string port1, out string port2, out float SpeedLeft, out float SpeedRight);
		void Visit_MoveTank_Time(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Seconds, out int BrakeAtEnd);
		void Visit_MoveTank_Degrees(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Degrees, out int BrakeAtEnd);
		void Visit_MoveTank_Rotations(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Rotations, out int BrakeAtEnd);

		void Visit_Display_File(out string Filename, out int ClearScreen, out float X, out float Y);
		void Visit_Display_String(out string Text, out int ClearScreen, out float X, out float Y, out int InvertColor, out int Size);
		void Visit_Display_StringGrid(out string Text, out int ClearScreen, out float Column, out float Row, out int InvertColor, out int Size);
		void Visit_Display_Line(out int ClearScreen, out float X1, out float Y1, out float X2, out float Y2, out int InvertColor);
		void Visit_Display_Circle(out int ClearScreen, out float X, out float Y, out float Radius, out int Fill, out int InvertColor);
		void Visit_Display_Rectangle(out int ClearScreen, out float X, out float Y, out float Width, out float Height, out int Fill, out int InvertColor);
		void Visit_Display_Point(out int ClearScreen, out float X, out float Y, out int InvertColor);
		/// <summary>
		/// Display_Clear has nothing to return, matching its counterpart in IBlockModeVisitor.
		/// </summary>
		void Visit_Display_Clear();
		
		void Visit_Sound_Stop();
		void Visit_Sound_File(out string Name, out float Volume, out int PlayType);
		void Visit_Sound_Tone(out float Frequency, out float Duration, out float Volume, out int PlayType);
		void Visit_Sound_Note(out string Note, out float Duration, out float Volume, out int PlayType);
		/// <summary>
		/// A recorded sound is returned as a SoundRecordValue rather than as a file name.
		/// </summary>
		void Visit_Sound_Record(out SoundRecordValue RecordedSound, out float Volume, out int PlayType);
		
		/// <summary>
		/// Only LED_On returns values; LED_Off and LED_Reset have no parameters.
		/// </summary>
		void Visit_LED_Off();
		void Visit_LED_On(out int Color, out int Pulse);
		void Visit_LED_Reset();
	}
}
