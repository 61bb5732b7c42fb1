/*
 * Reads a saved step back into the parameter values of a block mode. PrepareParameters wraps the
 * step in a visitor and passes it, with the ports and parameters arrays, to the mode definition's
 * VisitWith. That call picks the Visit_ method for the mode, which casts the stored step to its
 * concrete type and writes each value to an out parameter. Output ports become strings through
 * RepresentationUtil, and booleans become ints, with true as 0 and false as 1. Motor, steering and
 * tank modes share helpers for ports, speeds, durations and braking, while flow modes hand their
 * stored condition or selector to ConditionDeserializer or SelectorDeserializer.
 */
namespace Persistence
{
  using System;
  using BlockDefs;
  using EV3Programs.Representation;

  public class BlockModeDeserializer : IBlockModeOutVisitor
  {
    /// <summary>
    /// The stored step that every Visit_ method reads. It is cast to the type each mode expects, so
    /// a direct cast throws InvalidCastException when the step is of another type.
    /// </summary>
    private readonly Step step;
    
    public BlockModeDeserializer(Step step)
    {
      this.step = step;
    }


    /// <summary>
    /// Builds a new visitor for each call, so the step is bound only for this definition's visit.
    /// </summary>
    public static void PrepareParameters(Step step, IBlockModeDefinition modeDef, string[] ports, object[] parameters)
    {
      BlockModeDeserializer visitor = new BlockModeDeserializer(step);
      modeDef.VisitWith(visitor, ports, parameters);
    }

    // ==========
    // Start
    public void Visit_Start() {}
    
    
    
    // ==========
    // Motors
    public void Visit_MediumMotor_Stop(out string port, out int BrakeAtEnd)
    {
      // Reads the port and the brake flag from the step's off settings. Brake true gives
      // BrakeAtEnd 0, and false gives 1.
      MotorStep s = (MotorStep)this.step;
      port = this.ConvertOutputPort(s.port);
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }

    public void Visit_MediumMotor_Unlimited(out string port, out float Speed)
    {
      // Unlimited mode takes the on settings' power as Speed and has no duration or brake.
      MotorStep s = (MotorStep)this.step;
      port = this.ConvertOutputPort(s.port);
      Speed = s.on.Value.power;
    }

    public void Visit_MediumMotor_Time(out string port, out float Speed, out float Seconds, out int BrakeAtEnd)
    {
      // Timed mode adds the seconds and the brake flag through CommonMotorTime. The degrees and
      // rotations modes below follow the same pattern with their own helpers.
      MotorStep s = (MotorStep)this.step;
      port = this.ConvertOutputPort(s.port);
      Speed = s.on.Value.power;
      this.CommonMotorTime(s, out Seconds, out BrakeAtEnd);
    }

    public void Visit_MediumMotor_Degrees(out string port, out float Speed, out float Degrees, out int BrakeAtEnd)
    {
      MotorStep s = (MotorStep)this.step;
      port = this.ConvertOutputPort(s.port);
      Speed = s.on.Value.power;
      this.CommonMotorDegrees(s, out Degrees, out BrakeAtEnd);
    }

    public void Visit_MediumMotor_Rotations(out string port, out float Speed, out float Rotations, out int BrakeAtEnd)
    {
      MotorStep s = (MotorStep)this.step;
      port = this.ConvertOutputPort(s.port);
      Speed = s.on.Value.power;
      this.CommonMotorRotations(s, out Rotations, out BrakeAtEnd);
    }

    public void Visit_Motor_Stop(out string port, out int BrakeAtEnd)
    {
      // The plain motor modes read the same MotorStep fields as the medium motor modes, so each
      // one forwards to its MediumMotor counterpart.
      Visit_MediumMotor_Stop(out port, out BrakeAtEnd);
    }

    public void Visit_Motor_Unlimited(out string port, out float Speed)
    {
      Visit_MediumMotor_Unlimited(out port, out Speed);
    }

    public void Visit_Motor_Time(out string port, out float Speed, out float Seconds, out int BrakeAtEnd)
    {
      Visit_MediumMotor_Time(out port, out Speed, out Seconds, out BrakeAtEnd);
    }

    public void Visit_Motor_Degrees(out string port, out float Speed, out float Degrees, out int BrakeAtEnd)
    {
      Visit_MediumMotor_Degrees(out port, out Speed, out Degrees, out BrakeAtEnd);
    }

    public void Visit_Motor_Rotations(out string port, out float Speed, out float Rotations, out int BrakeAtEnd)
    {
      Visit_MediumMotor_Rotations(out port, out Speed, out Rotations, out BrakeAtEnd);
    }

    public void Visit_Move_Stop(out string port1, out string port2, out int BrakeAtEnd)
    {
      // Steering moves read two output ports, and read the brake from the off settings as the
      // single-motor stop does.
      MoveSteeringStep s = (MoveSteeringStep)this.step;
      this.DoSteeringPorts(s, out port1, out port2);
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }

    public void Visit_Move_Unlimited(out string port1, out string port2, out float Steering, out float Speed)
    {
      // Steering and Speed come from the on settings' steering and power fields.
      MoveSteeringStep s = (MoveSteeringStep)this.step;
      this.DoSteeringPorts(s, out port1, out port2);
      this.DoSteeringOn(s, out Steering, out Speed);
    }

    public void Visit_Move_Time(out string port1, out string port2, out float Steering, out float Speed, out float Seconds, out int BrakeAtEnd)
    {
      MoveSteeringStep s = (MoveSteeringStep)this.step;
      this.DoSteeringPorts(s, out port1, out port2);
      this.DoSteeringOn(s, out Steering, out Speed);
      this.CommonMotorTime(s, out Seconds, out BrakeAtEnd);
    }
    
    public void Visit_Move_Degrees(out string port1, out string port2, out float Steering, out float Speed, out float Degrees, out int BrakeAtEnd)
    {
      MoveSteeringStep s = (MoveSteeringStep)this.step;
      this.DoSteeringPorts(s, out port1, out port2);
      this.DoSteeringOn(s, out Steering, out Speed);
      this.CommonMotorDegrees(s, out Degrees, out BrakeAtEnd);
    }

    public void Visit_Move_Rotations(out string port1, out string port2, out float Steering, out float Speed, out float Rotations, out int BrakeAtEnd)
    {
      MoveSteeringStep s = (MoveSteeringStep)this.step;
      this.DoSteeringPorts(s, out port1, out port2);
      this.DoSteeringOn(s, out Steering, out Speed);
      this.CommonMotorRotations(s, out Rotations, out BrakeAtEnd);
    }

    public void Visit_MoveTank_Stop(out string port1, out string port2, out int BrakeAtEnd)
    {
      // Tank moves differ from steering moves only in reading separate left and right power values
      // instead of steering and power.
      MoveTankStep s = (MoveTankStep)this.step;
      this.DoTankPorts(s, out port1, out port2);
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }
    
    public void Visit_MoveTank_Unlimited(out string port1, out string port2, out float SpeedLeft, out float SpeedRight)
    {
      MoveTankStep s = (MoveTankStep)this.step;
      this.DoTankPorts(s, out port1, out port2);
      this.DoTankOn(s, out SpeedLeft, out SpeedRight);
    }

    public void Visit_MoveTank_Time(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Seconds, out int BrakeAtEnd)
    {
      MoveTankStep s = (MoveTankStep)this.step;
      this.DoTankPorts(s, out port1, out port2);
      this.DoTankOn(s, out SpeedLeft, out SpeedRight);
      this.CommonMotorTime(s, out Seconds, out BrakeAtEnd);
    }
    
    public void Visit_MoveTank_Degrees(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Degrees, out int BrakeAtEnd)
    {
      MoveTankStep s = (MoveTankStep)this.step;
      this.DoTankPorts(s, out port1, out port2);
      this.DoTankOn(s, out SpeedLeft, out SpeedRight);
      this.CommonMotorDegrees(s, out Degrees, out BrakeAtEnd);
    }

    public void Visit_MoveTank_Rotations(out string port1, out string port2, out float SpeedLeft, out float SpeedRight, out float Rotations, out int BrakeAtEnd)
    {
      MoveTankStep s = (MoveTankStep)this.step;
      this.DoTankPorts(s, out port1, out port2);
      this.DoTankOn(s, out SpeedLeft, out SpeedRight);
      this.CommonMotorRotations(s, out Rotations, out BrakeAtEnd);
    }


    /// <summary>
    /// Casts the step's duration to its time form, so a step saved with a degrees or rotations
    /// duration throws InvalidCastException here. The seconds value is converted to float.
    /// </summary>
    private void	CommonMotorTime(BaseMotorStep s, out float Seconds, out int BrakeAtEnd)
    {
      Seconds = (float)((TimeMotorDur)(s.duration.Value.dur)).seconds;
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }
    /// <summary>
    /// Same pattern as the time helper, using the degrees duration.
    /// </summary>
    private void	CommonMotorDegrees(BaseMotorStep s, out float Degrees, out int BrakeAtEnd)
    {
      Degrees = (float)((DegreesMotorDur)(s.duration.Value.dur)).degrees;
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }
    /// <summary>
    /// Same pattern as the time helper, using the rotations duration.
    /// </summary>
    private void	CommonMotorRotations(BaseMotorStep s, out float Rotations, out int BrakeAtEnd)
    {
      Rotations = (float)((RotationsMotorDur)(s.duration.Value.dur)).rotations;
      BrakeAtEnd = this.ConvertBoolToEnum(s.off.Value.brake);
    }
    private void DoSteeringPorts(MoveSteeringStep s, out string port1, out string port2)
    {
      port1 = this.ConvertOutputPort(s.port1);
      port2 = this.ConvertOutputPort(s.port2);
    }
    private void DoSteeringOn(MoveSteeringStep s, out float Steering, out float Speed)
    {
      Steering = s.on.Value.steering;
      Speed = s.on.Value.power;
    }
    private void DoTankPorts(MoveTankStep s, out string port1, out string port2)
    {
      port1 = this.ConvertOutputPort(s.port1);
      port2 = this.ConvertOutputPort(s.port2);
    }
    private void DoTankOn(MoveTankStep s, out float SpeedLeft, out float SpeedRight)
    {
      SpeedLeft = s.on.Value.power_left;
      SpeedRight = s.on.Value.power_right;
    }
    
    
    // ==========
    // Display
    public void Visit_Display_File(out string Filename, out int ClearScreen, out float X, out float Y)
    {
      // The image step supplies the file name, the clear flag and the position. Clear true gives
      // ClearScreen 0.
      DrawImageStep s = this.step as DrawImageStep;
      Filename = s.fileName;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X = s.x;
      Y = s.y;
    }

    public void Visit_Display_String(out string Text, out int ClearScreen, out float X, out float Y, out int InvertColor, out int Size)
    {
      DrawTextStep s = this.step as DrawTextStep;
      Text = s.text;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X = s.x;
      Y = s.y;
      InvertColor = this.ConvertBoolToEnum(s.reverse);
      // Size is the integer value of the stored font field.
      Size = (int)s.font;
    }

    public void Visit_Display_StringGrid(out string Text, out int ClearScreen, out float Column, out float Row, out int InvertColor, out int Size)
    {
      // Uses the same text step type as the plain string mode, but x and y become the grid's
      // column and row.
      DrawTextStep s = this.step as DrawTextStep;
      Text = s.text;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      Column = s.x;
      Row = s.y;
      InvertColor = this.ConvertBoolToEnum(s.reverse);
      Size = (int)s.font;
    }

    public void Visit_Display_Line(out int ClearScreen, out float X1, out float Y1, out float X2, out float Y2, out int InvertColor)
    {
      // The line's ends come from x,y and x2,y2, and reverse becomes InvertColor.
      DrawLineStep s = this.step as DrawLineStep;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X1 = s.x;
      Y1 = s.y;
      X2 = s.x2;
      Y2 = s.y2;
      InvertColor = this.ConvertBoolToEnum(s.reverse);
    }

    public void Visit_Display_Circle(out int ClearScreen, out float X, out float Y, out float Radius, out int Fill, out int InvertColor)
    {
      // Fill and reverse use the 0/1 convention. For example, fill true with reverse false gives
      // Fill 0 and InvertColor 1.
      DrawCircleStep s = this.step as DrawCircleStep;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X = s.x;
      Y = s.y;
      Radius = s.r;
      Fill = this.ConvertBoolToEnum(s.fill);
      InvertColor = this.ConvertBoolToEnum(s.reverse);
    }

    public void Visit_Display_Rectangle(out int ClearScreen, out float X, out float Y, out float Width, out float Height, out int Fill, out int InvertColor)
    {
      // Width and Height come from the step's w and h.
      DrawRectangleStep s = this.step as DrawRectangleStep;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X = s.x;
      Y = s.y;
      Width = s.w;
      Height = s.h;
      Fill = this.ConvertBoolToEnum(s.fill);
      InvertColor = this.ConvertBoolToEnum(s.reverse);
    }

    public void Visit_Display_Point(out int ClearScreen, out float X, out float Y, out int InvertColor)
    {
      DrawPointStep s = this.step as DrawPointStep;
      ClearScreen = this.ConvertBoolToEnum(s.clear);
      X = s.x;
      Y = s.y;
      InvertColor = this.ConvertBoolToEnum(s.reverse);
    }

    /// <summary>
    /// Clearing the display carries no parameters, so nothing is read from the step.
    /// </summary>
    public void Visit_Display_Clear() {}
    
    
    // ==========
    // Sound
    public void Visit_Sound_Stop() { }

    public void Visit_Sound_File(out string Name, out float Volume, out int PlayType)
    {
      // PlayType is the integer value of the stored play mode.
      PlaySoundFileStep s = this.step as PlaySoundFileStep;
      Name = s.fileName;
      PlayType = (int)s.playMode;
      Volume = s.volume;
    }

    public void Visit_Sound_Tone(out float Frequency, out float Duration, out float Volume, out int PlayType)
    {
      // A tone reads its frequency, duration and volume directly, and its play mode as an int.
      PlayToneStep s = this.step as PlayToneStep;
      Frequency = s.frequency;
      Duration = s.duration;
      Volume = s.volume;
      PlayType = (int)s.playMode;
    }

    public void Visit_Sound_Note(out string Note, out float Duration, out float Volume, out int PlayType)
    {
      PlayNoteStep s = this.step as PlayNoteStep;
      Note = s.noteName;
      Duration = s.duration;
      Volume = s.volume;
      PlayType = (int)s.playMode;
    }

    public void Visit_Sound_Record(out SoundRecordValue RecordedSound, out float Volume, out int PlayType)
    {
      // A recorded sound is stored as a sound-file step whose soundType is a CustomSound. The file
      // name and that sound's data together make the SoundRecordValue.
      PlaySoundFileStep s = this.step as PlaySoundFileStep;
      RecordedSound = new SoundRecordValue(s.fileName, (s.soundType as CustomSound).SoundData);
      PlayType = (int)s.playMode;
      Volume = s.volume;
    }
    
    
    // ==========
    // LED
    public void Visit_LED_Off() {}

    public void Visit_LED_On(out int Color, out int Pulse)
    {
      // Colours map to 0, 1 and 2 for green, orange and red, and any other colour throws
      // ArgumentException. Pulse uses the 0/1 convention, so any pattern other than CONSTANT gives
      // 0 and CONSTANT gives 1.
      BrickLightStep s = (BrickLightStep)this.step;
      switch(s.color) {
      case BrickLEDColor.GREEN : Color = 0; break;
      case BrickLEDColor.ORANGE : Color = 1; break;
      case BrickLEDColor.RED : Color = 2; break;
      default: throw new ArgumentException("color:"+s.color);      
      }
      Pulse = this.ConvertBoolToEnum(s.pattern != BrickLEDPattern.CONSTANT);
    }
    
    public void Visit_LED_Reset() {}


    // ==========
    // Flows
    /* There is Deserializer that takes the T object, and create the
     * T object that B-Blocks understands.
     * There are 2 level of Deserializing: Step and Condition.
     * 
     * The Deserializer for Step deciphers steps, and pass the Condition
     * object over to Condition Deserializer to be deciphered.
     */
    public void Visit_Wait(ICondition condition, string[] ports, object[] parameters)
    {
      // Builds a ConditionDeserializer over the same ports and parameters, then lets the mode's
      // condition visit the stored condition. Wait and loop steps store it in untilCond; the
      // if-switch stores it in cond.
      ConditionDeserializer visitor = new ConditionDeserializer(ports, parameters);
      WaitStep s = (WaitStep)this.step;
      condition.VisitWith<Condition>(visitor, s.untilCond);
    }
    
    public void Visit_Loop(ICondition condition, string[] ports, object[] parameters)
    {
      ConditionDeserializer visitor = new ConditionDeserializer(ports, parameters);
      LoopStep s = (LoopStep)this.step;
      condition.VisitWith<Condition>(visitor, s.untilCond);
    }
    
    public void Visit_IfSwitch(ICondition condition, string[] ports, object[] parameters)
    {
      ConditionDeserializer visitor = new ConditionDeserializer(ports, parameters);
      IfThenSwitchStep s = (IfThenSwitchStep) this.step;
      condition.VisitWith<Condition>(visitor, s.cond);
    }
    
    public void Visit_CaseSwitch(IDiscreteMeasurementSource selectorSource, string[] ports, object[] parameters)
    {
      // The case switch's stored selector is deserialized with the ports and parameters by
      // SelectorDeserializer.
      CaseSwitchStep s = (CaseSwitchStep)this.step;
      SelectorDeserializer.Deserialize(s.selector, ports, parameters);
    }

    
    
    
    // Helper functions

    private string ConvertOutputPort(OutputPort port)
    {
      // Every port conversion in this class goes through RepresentationUtil, so all modes share
      // one string form.
      return RepresentationUtil.OutputPortToString(port);
    }

    /// <summary>
    /// Inverted mapping: true gives 0 and false gives 1, so clear = true yields ClearScreen 0.
    /// Every boolean out parameter in this class passes through this method.
    /// </summary>
    private int ConvertBoolToEnum(bool v)
    {
      return v ? 0 : 1;
    }
  }
}
