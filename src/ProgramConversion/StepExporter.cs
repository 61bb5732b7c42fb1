/*
 * Turns program steps into XML block elements with laid-out parameter, port and sequence
 * terminals. The factory methods wrap a step in an ExporterRegularStep or
 * ExporterPlaySoundFileStep, and their Build calls ExportStep. ExportStep gets the element from
 * the subclass's CreateStepElement, gets its ID from program.AssignID, lays out mode and
 * parameters, records the bounds in the wiring scope and adds terminals through the shared
 * TerminalExporter. The parameter layout decides the block width, which in turn places the
 * sequence-out terminal and sets the bounds. The sound variant then attaches encoded audio and its
 * hash to the element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using BlockDefs;
using Persistence;
using Utils;

namespace ProgramConversion {
  public abstract class StepExporter {
    /// <summary>
    /// Shared by ExportStep and ExportStepModeAndParameters to add every terminal to a step
    /// element.
    /// </summary>
    private readonly TerminalExporter terminalExporter;

    public StepExporter(TerminalExporter terminalExporter) {
      this.terminalExporter = terminalExporter;
    }

    public ExporterInternalStep ExportRegularStep(Step step) {
      return new ExporterRegularStep(step, this);
    }

    public ExporterPlaySoundFileStep ExportPlaySoundFileStep(Step step, string soundFileName, byte[] soundData) {
      return new ExporterPlaySoundFileStep(step, soundFileName, soundData, this);
    }

    /// <summary>
    /// Start steps get a fixed width of 90 and all others take the width from the parameter layout.
    /// The bounds get x0, y0, that width and 138. Sequence terminals sit at y 91, with the out
    /// terminal at the right edge, and start steps get no sequence-in terminal.
    /// </summary>
    private XmlElement ExportStep(Step step, EV3PProgram program, IWiringScope wiringScope, float x0, float y0, out float
width, out string stepID, int xOffset = 0) {
      XmlElement stepTag = CreateStepElement(step, program);
      stepID = program.AssignID(stepTag);

      float widthByParams;
      ExportStepModeAndParameters(step, stepTag, out widthByParams, xOffset);
      width = step is StartStep ? 90f : widthByParams;

      Console.WriteLine("DB| step position: (" + x0 + "," + y0 + ")");
      wiringScope.AddBlock(ExporterUtil.SetBounds(stepTag, x0, y0, width, 138f, ExporterUtil.NI_NORMAL_BLOCK_HEIGHT - ExporterUtil.NI_SEQUENCE_IN_HOTSPOT_Y));
      if(!(step is StartStep)) {
        terminalExporter.CreateSequenceInTerminal(stepTag, "0 91");
      }
      terminalExporter.CreateSequenceOutTerminal(stepTag, f2s(width) + " 91");
      terminalExporter.CreateX3InterruptTerminal(stepTag);

      if(step is WaitStep) {
        // the Wait block has an extra output.
        terminalExporter.CreateX3OutputTerminal(stepTag, "Value", "Single", null);
      }

      return stepTag;
    }

    /// <summary>
    /// Subclasses supply the element itself, the Target name for a mode and tests on that name.
    /// </summary>
    protected abstract XmlElement CreateStepElement(Step step, EV3PProgram program);
    protected abstract bool IsIRProximityCompare(string gviName);
    protected abstract bool IsTimeCompare(string gviName);
    protected abstract bool IsStopAfterNumberIterations(string gviName);
    protected abstract bool IsStartBlock(string gviName);
    protected abstract string TargetValueForMode(IBlockModeDefinition modeDef);

    /// <summary>
    /// Parameter values are written in the order of paramDefs, and NORMAL parameters also get a
    /// position on the block.
    /// </summary>
    public void ExportStepModeAndParameters(Step step, XmlElement destNode, out float widthByParams, int xOffset = 0) {
      IBlockModeDefinition modeDef = step.GetBlockModeDefinition();
      var paramDefs = modeDef.Parameters();
      IPortParameterDefinition portParam = modeDef.PortParameter();

      widthByParams = BlockWidthByParams(paramDefs, portParam);

      int portCount;
      string portParamName;
      CalculatePortMetadata(portParam, out portCount, out portParamName);
      // The port array is sized from the cardinality and handed to PrepareParameters together with
      // paramValues; its entries are later joined into the port terminal value.
      var ports = new string[portCount];

      var paramValues = new object[paramDefs.Length];
      BlockModeDeserializer.PrepareParameters(step, modeDef, ports, paramValues);

      string gviName = TargetValueForMode(modeDef);
      destNode.SetAttribute("Target", VIEscape(TargetValueForMode(modeDef)));

      if(portParam != null) {
        string ev3PortNames = "1." + string.Join("+", ports);
        // The VI for port selection expects [1.A+B] instead of just [A+B].
        terminalExporter.CreateX3InputTerminal(destNode, portParamName, "Single", ev3PortNames);
      }

      // The count starts at the total and drops for each non-NORMAL entry, so it ends as the number
      // of NORMAL parameters.
      int nonConstParamCount = paramValues.Length;
      foreach(IParameterDefinition paramDef in paramDefs) {
        if(paramDef.Visibility() != ParameterVisibility.NORMAL) {
          --nonConstParamCount;
        }
      }

      // This centres the NORMAL parameters, each about 41 wide: width 203 with 3 of them gives
      // (int)(101.5 - 61.5) = 40.
      int paramX = (int)(0.5f * widthByParams - 20.5f * nonConstParamCount);
      // With three NORMAL parameters and nothing else, BlockWidthByParams gives 161, so paramX =
      // (int)(80.5 - 61.5) = 19, and this step moves it to 18.
      if(widthByParams == 161) {
        // Need to adjust the size of params to match block size.
        --paramX;
      }
      int terminalX = 18 + xOffset;  // Param terminals are in diagram
      int terminalWidth = 42;  // Width of param terminal
      int terminalHeight = 32;
      // Every parameter gets an input terminal in paramDefs order, matched to paramValues by
      // index. For NORMAL ones, paramLie is the centre of a 41-wide slot at y 138, and paramCoord
      // is a 42x32 rectangle starting at 18 + xOffset. Each next rectangle is 41 further right, so
      // neighbours overlap by one column; xOffset 0 gives x 18, 59 and 100.
      for(int i = 0; i < paramDefs.Length; ++i) {
        IParameterDefinition paramDef = paramDefs[i];
        ParameterType paramType = paramDef.ParameterType();
        object paramValue = paramValues[i];
        string strValue = ParameterValueToString(paramValue, paramType);
        String niPName = paramDef.XmlID();
        string niPType = paramDef.ParameterType().VITypeName();
        string paramLie, paramCoord;
        if(paramDef.Visibility() == ParameterVisibility.NORMAL) {
          paramLie = "" + (paramX + 21) + " 138";
          paramX += 41;
          paramCoord = terminalX + " " + (ExporterUtil.NI_NORMAL_BLOCK_HEIGHT - 32) + " " + terminalWidth + " " + terminalHeight;
          terminalX += terminalWidth - 1;
        } else {
          paramLie = null;
          paramCoord = null;
        }
        terminalExporter.CreateX3InputTerminal(destNode, niPName, niPType, strValue, paramLie, paramCoord);
      }
      // Stop-after-count loop modes get an extra LoopIterationCount input that starts at 0.
      if(IsStopAfterNumberIterations(gviName)) {
        terminalExporter.CreateX3InputTerminal(destNode, "LoopIterationCount", "Int32", "0");
      }

      // Output parameters get output terminals carrying only their name and type.
      foreach(IParameterDefinition paramDef in modeDef.OutputParameters()) {
        terminalExporter.CreateX3OutputTerminal(destNode, paramDef.XmlID(), paramDef.ParameterType().VITypeName());
      }
    }

    /// <summary>
    /// Enum values, apart from sound and image file types, are written as allowed-value strings.
    /// All other values use invariant-culture Convert.ToString, so decimals use a dot.
    /// </summary>
    private static string ParameterValueToString(object paramValue, ParameterType paramType) {
      if(paramType is EnumParameterType && !(paramType is SoundFileParameterType) && !(paramType is ImageFileParameterType)) {
        EnumParameterType enumDef = (EnumParameterType)paramType;
        if(enumDef.IsMultiSelect()) {
          var bits = (uint) paramValue;
          StringBuilder strList = new StringBuilder();
          strList.Append("[");
          // Each set bit k selects allowed value k, lowest first, and a comma follows while higher
          // bits remain. Bits 5 (binary 101) give "[v0,v2]", where vN is the value at index N. The
          // loop stops after 32 bits or once no bits remain, so 0 gives "[]".
          for (int k = 0; (k < 32) && bits != 0; bits >>= 1, ++k) {
            if ((bits & 1) != 0) {
              String strVal = EnumValueToString(enumDef, k);
              strList.Append(strVal);
              if (bits > 1) {
                strList.Append(",");
              }
            }
          }
          strList.Append("]");
          return strList.ToString();
        } else {
          int valueNr;
          // A single-choice value stored as a uint bit mask is turned into the index of its bit;
          // otherwise the value already is the index.
          if (paramValue is uint) {
            ContainsExactlyOneBit((uint)paramValue, out valueNr);
          } else {
            valueNr = (int) paramValue;
          }
          return EnumValueToString(enumDef, valueNr);
        }
      } else {
        return Convert.ToString(paramValue, NumberFormatInfo.InvariantInfo);
      }
    }

    private static String EnumValueToString(EnumParameterType enumDef, int valueNr) {
      return enumDef.AllowedValues()[valueNr].value;
    }

    /// <summary>
    /// NORMAL parameters count as visible; other parameters are counted as needing a text field.
    /// </summary>
    private static float BlockWidthByParams(IParameterDefinition[] paramDefs, IPortParameterDefinition portDef) {
      int count = 0;
      int invisibleCount = 0;
      foreach (IParameterDefinition param in paramDefs) {
        if (param.Visibility() == ParameterVisibility.NORMAL) {
          count++;
        } else {
          invisibleCount++;
        }
      }
      bool moreThanTwoParams = count > 2;
      float width2Params = moreThanTwoParams ? 38f + 41f * count : 110f;
      bool moreParamsThanPorts = paramDefs.Length > 2 || portDef != null;
      bool hasTextField = invisibleCount > 0 || (paramDefs.Length > 2 && portDef != null && portDef.ParameterType().Cardinality() == PortParameterCardinality.TWO_OUTPUT_PORTS);
      float widthRequired = hasTextField ? 203f : moreParamsThanPorts ? 158f : 110f;
      return Math.Max(widthRequired, width2Params);
    }

    /// <summary>
    /// Maps the port cardinality to the terminal name and the number of port slots. No port gives 0
    /// and null, and any other cardinality throws ArgumentException.
    /// </summary>
    private static void CalculatePortMetadata(IPortParameterDefinition portParam, out int portCount, out string portParamName) {
        if(portParam == null) {
            portCount = 0;
            portParamName = null;
        } else {
            PortParameterCardinality cardinality = portParam.ParameterType().Cardinality();
            switch(cardinality) {
            case PortParameterCardinality.ONE_OUTPUT_PORT:
                portParamName = "MotorPort";
                portCount = 1;
                break;
            case PortParameterCardinality.ONE_INPUT_PORT:
                portParamName = "Port";
                portCount = 1;
                break;
            case PortParameterCardinality.TWO_OUTPUT_PORTS:
                portParamName = "Ports";
                portCount = 2;
                break;
            default:
                throw new ArgumentException("cardinality=" + cardinality);
            }
        }
    }

    /// <summary>
    /// bitmask &amp; (bitmask - 1) clears the lowest set bit, so it is zero only for powers of two,
    /// with zero itself excluded by the first test. The bit position is counted by shifting right:
    /// 8 shifts three times to reach 1, giving 3. Any other input gives -1 and false.
    /// </summary>
    public static Boolean ContainsExactlyOneBit(uint bitmask, out int value) {
        uint withoutFirstBit = bitmask & (bitmask - 1);
        if(bitmask != 0 && withoutFirstBit == 0) {
            value = 0;
            while((bitmask >>= 1) != 0) {
                ++value;
            }
            return true;
        } else {
            value = -1;
            return false;
        }
    }

    /// <summary>
    /// Puts a backslash before each '.' and '-', so "a.b-c" becomes "a\.b\-c".
    /// </summary>
    private string VIEscape(string s) {
        return s.Replace(".", "\\.").Replace("-", "\\-");
    }

    /// <summary>
    /// Invariant culture keeps the decimal point a dot whatever the system locale, as the "width
    /// 91" position text needs.
    /// </summary>
    private string f2s(float v) {
        return Convert.ToString(v, NumberFormatInfo.InvariantInfo);
    }

    public class ExporterRegularStep : ExporterInternalStep {
        protected readonly Step step;
        private readonly StepExporter stepExporter;

        public ExporterRegularStep(Step step, StepExporter stepExporter) {
            this.step = step;
            this.stepExporter = stepExporter;
        }

        /// <summary>
        /// Returns the single step element. The connectors name the SequenceIn and SequenceOut
        /// terminals on the ID assigned during ExportStep.
        /// </summary>
        public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 0) {
			String id;
            XmlElement stepNode = stepExporter.ExportStep(step, program, wiringScope, x0, y_seq, out width, out id, xOffset);

            inConn = new SimpleConnector(id, "SequenceIn");
            outConn = new SimpleConnector(id, "SequenceOut");

            return new XmlElement[] { stepNode };
        }
    }

    public class ExporterPlaySoundFileStep : ExporterRegularStep {
        private readonly string soundFileName;
        private readonly byte[] soundData;

        public ExporterPlaySoundFileStep(Step step, string soundFileName, byte[] soundData, StepExporter stepExporter) : base(step, stepExporter) {
            this.soundFileName = soundFileName;
            this.soundData = soundData;
        }

        public override XmlElement[] Build(EV3PProgram program, IWiringScope wiringScope, float x0, float y_seq, out float width, out Connector inConn, out Connector outConn, int xOffset = 0) {
            // The xOffset argument is passed on to the regular step layout.
            var stepNode = base.Build(program, wiringScope, x0, y_seq, out width, out inConn, out outConn, xOffset);
            // An empty recording is written too, as the header alone.
            if (soundData != null) {
                // Add attributes SoundData and SoundDataHash.
                var headerBytes = soundData;
                MediaUtil.AddRSFHeader(ref headerBytes);
                string sound = Convert.ToBase64String(headerBytes);
                var soundBytes = Encoding.UTF8.GetBytes(sound);
                // The SHA-1 hash is taken over the UTF-8 bytes of the Base64 text rather than the
                // raw audio, and is itself stored Base64-encoded.
                var shaBytes = SHA1.Create().ComputeHash(soundBytes);
                string sha = Convert.ToBase64String(shaBytes);

                // The base Build returns a one-element array, so index 0 is the step element.
                stepNode[0].SetAttribute("SoundData", sound);
                stepNode[0].SetAttribute("SoundDataHash", sha);
            }
            return stepNode;
        }
    }
  }
}
