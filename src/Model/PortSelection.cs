/*
 * Chooses which EV3 motor ports (A–D) or sensor port (1–4) a block parameter uses. The constructor
 * starts from fixed defaults and applies the definition's default string on top of them. When an
 * instruction is given, it then queries the live brick through EV3Wrapper: the selection moves
 * onto ports holding a device of the block's type, or away from ports that hold other devices.
 * Output helpers pass candidate ports by ref and commit them to the fields only at the end,
 * logging each override.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LEGO.WelraLor.Logger;
using EV3Programs.Representation;
using Bluetooth.EV3;
using BlockDefs;
using Managers;

namespace Model
{
	public class PortSelection
	{
		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Properties
		public OutputPort OutputPort1;
		public OutputPort OutputPort2;
		public InputPort InputPort;
		#endregion

		/// <summary>
		/// Scan order for device lookups, so when several ports qualify the earliest listed one
		/// wins; each name is prefixed with "Port" to parse the enum value.
		/// </summary>
		private static readonly string[] InputPorts = { "1", "2", "3", "4" };
		private static readonly string[] OutputPorts = { "A", "B", "C", "D" };

		/// <summary>
		/// Enum values in declaration order; ComparePorts ranks ports by their index in this list.
		/// </summary>
		private static List<OutputPort> SortedOutputPortEnumValues = System.Enum.GetValues(typeof(OutputPort))
			.Cast<OutputPort>()
			.ToList();

		private static System.Comparison<OutputPort> tr = null;

		/// <summary>
		/// Construct new instance and set to "Port1" but override if portParameterDefinition (and instruction) is not null
		/// portParameterDefinition and instruction must either both be null or be != null
		/// </summary>
		public PortSelection(IPortParameterDefinition portParameterDefinition, Instruction instruction = null)
		{
			// These stay in effect when the definition is null, and OutputPort2 keeps PortB when a
			// single-output default names only one port.
			InputPort = InputPort.Port1;
			OutputPort1 = OutputPort.PortA;
			OutputPort2 = OutputPort.PortB;

			if (portParameterDefinition != null)
			{
				string defaultValue = portParameterDefinition.ParameterType().DefaultValue();
				string stringValue = null;

				// Everything after the first '.' is kept.
				int index = defaultValue.IndexOf(".");
				if (index >= 0)
				{
					// Get rid of <stuff>. in "Sound.Port1" => "Port1"
					stringValue = defaultValue.Substring(index + 1);
				}
				else
				{
					stringValue = defaultValue;
				}

				switch (portParameterDefinition.ParameterType().Cardinality())
				{
					case PortParameterCardinality.ONE_INPUT_PORT:
						// Only the first character is used, so "1" gives "Port1". A default value
						// that already starts with "Port" has that prefix skipped first, so "Port1"
						// also gives "Port1".
						string inputString = "Port" + (stringValue.StartsWith("Port") ? stringValue.Substring(4, 1) : stringValue.Substring(0,1));
						InputPort = (InputPort)System.Enum.Parse(typeof(InputPort), inputString);
						break;
						
					case PortParameterCardinality.ONE_OUTPUT_PORT:
					case PortParameterCardinality.TWO_OUTPUT_PORTS:
						// Only the first character is read, so "B+C" gives OutputPort1 = PortB,
						// and the character after '+' gives OutputPort2 = PortC.
						string outputString = "Port" + stringValue.Substring(0, 1);
						OutputPort1 = (OutputPort)System.Enum.Parse(typeof(OutputPort), outputString);

						int plusIndex = stringValue.IndexOf("+");
						if (plusIndex != -1)
						{
							outputString = "Port" + stringValue.Substring(plusIndex + 1, 1);
							OutputPort2 = (OutputPort)System.Enum.Parse(typeof(OutputPort), outputString);
						}
						break;
				}

				// Device-based overrides run only for a real instruction, never for a
				// definition-only default.
				if(instruction != null)
				{
					CheckForConnectedDevicesAndOverrideDefaults(portParameterDefinition, instruction);
				}
			}
		}

		/// <summary>
		/// Copies all three fields whatever the cardinality, so unused port fields are carried
		/// along too.
		/// </summary>
		public void CopyFrom(PortSelection org)
		{
			OutputPort1 = org.OutputPort1;
			OutputPort2 = org.OutputPort2;
			InputPort = org.InputPort;
		}

		private void CheckForConnectedDevicesAndOverrideDefaults(IPortParameterDefinition portParameterDefinition, Instruction instruction)
		{
			IBlockModeDefinition instructionMode = instruction.BlockDefinition.DefaultMode();
			string blockID = instructionMode.UniqueID();

			// The block type is the mode ID up to the first '_', and it is compared against
			// connected device type names; an ID without '_' makes Substring throw.
			blockID = blockID.Substring(0, blockID.IndexOf("_"));

			switch (portParameterDefinition.ParameterType().Cardinality())
			{
				case PortParameterCardinality.ONE_INPUT_PORT:
					CheckForConnectedInputsAndOverrideDefaults(blockID);
					break;
				case PortParameterCardinality.ONE_OUTPUT_PORT:
				case PortParameterCardinality.TWO_OUTPUT_PORTS:
					CheckForConnectedOutputsAndOverrideDefaults(portParameterDefinition.ParameterType().Cardinality(), blockID);
					break;
			}
		}

		private void CheckForConnectedOutputsAndOverrideDefaults(PortParameterCardinality paramCardinality, string blockID)
		{
			// Work on copies so the fields change only once, in the final compare-and-log step.
			OutputPort outputPort1Candidate = OutputPort1;
			OutputPort outputPort2Candidate = OutputPort2;
		
			List<OutputPort> matchingDevicesConnected = new List<OutputPort>();
			List<OutputPort> otherDevicesConnected = new List<OutputPort>();
			foreach (var port in OutputPorts)
			{
				// Move and MoveTank blocks look for devices whose type name is "Motor".
				if ("Move".Equals(blockID) || "MoveTank".Equals(blockID))
				{
					blockID = "Motor";
				}
				Bluetooth.EV3.Port evport = EV3Wrapper.Instance.GetPortByName(port);
				// Empty ports land in neither list; FindAvailableOutputPort later picks them by
				// checking for a null DeviceType.
				if(evport.DeviceType != null)
				{
					OutputPort portEnumValue = (OutputPort)System.Enum.Parse(typeof(OutputPort), "Port" + port);
					if (evport.DeviceType.TypeName.Equals(blockID))
					{
						matchingDevicesConnected.Add(portEnumValue);
					}
					else
					{
						otherDevicesConnected.Add(portEnumValue);
					}
				}
			}
		
			if (matchingDevicesConnected.Count == 0)
			{
				SetOutputPortsWhenNoMatchingDevicesConnected(paramCardinality, ref outputPort1Candidate, ref outputPort2Candidate, otherDevicesConnected);
			}
			else if(matchingDevicesConnected.Count > 0)
			{
				SetOutputPortsWhenMatchingDevicesAreConnected(paramCardinality, ref outputPort1Candidate, ref outputPort2Candidate, matchingDevicesConnected);
			}
			
			// After the matching rules run, a candidate still sitting on another device's port
			// moves to the first empty port; with no empty port, it stays where it is.
			if (otherDevicesConnected.Contains(outputPort1Candidate))
			{
				OutputPort? tempRes = FindAvailableOutputPort();
				if (tempRes.HasValue)
				{
					outputPort1Candidate = tempRes.Value;
				}
			}
			if (otherDevicesConnected.Contains(outputPort2Candidate))
			{
				// Avoiding candidate 1 keeps both candidates from landing on the same empty port.
				OutputPort? tempRes = FindAvailableOutputPort(avoidPort: outputPort1Candidate);
				if (tempRes.HasValue)
				{
					outputPort2Candidate = tempRes.Value;
				}
			}

			// Dual ports are normalised so OutputPort1 ranks before OutputPort2, e.g. (C,A)
			// becomes (A,C).
			if (paramCardinality.Equals(PortParameterCardinality.TWO_OUTPUT_PORTS))
			{
				SortPortCandidates(ref outputPort1Candidate, ref outputPort2Candidate);
			}

			if (!OutputPort1.Equals(outputPort1Candidate))
			{
				logger.Debug("Device type: " + blockID + " - Overriding default port1 " + OutputPort1 + " with port " + outputPort1Candidate);
				OutputPort1 = outputPort1Candidate;
			}
			// OutputPort2 is updated for single-output parameters as well, but the change is
			// logged only for dual ones.
			if(!OutputPort2.Equals(outputPort2Candidate))
			{
				if (paramCardinality.Equals(PortParameterCardinality.TWO_OUTPUT_PORTS))
				{
					logger.Debug("Device type: " + blockID + " - Overriding default port2 " + OutputPort2 + " with port " + outputPort2Candidate);
				}

				OutputPort2 = outputPort2Candidate;
			}
		}

		private static void SortPortCandidates(ref OutputPort outputPort1Candidate, ref OutputPort outputPort2Candidate)
		{
			if (ComparePorts(outputPort1Candidate, outputPort2Candidate) > 0)
			{
				OutputPort tmpPort = outputPort1Candidate;
				outputPort1Candidate = outputPort2Candidate;
				outputPort2Candidate = tmpPort;
			}
		}

		private void SetOutputPortsWhenMatchingDevicesAreConnected(PortParameterCardinality paramCardinality,
															ref OutputPort outputPort1Candidate,
															ref OutputPort outputPort2Candidate,
															List<OutputPort> connectedDevicesForInstructionType)
		{
			// Ascending order makes [0] the lowest-ranked matching port, and [1] the next one.
			connectedDevicesForInstructionType.Sort(delegate(OutputPort p1, OutputPort p2)
			{
				return ComparePorts(p1, p2);
			});
			if (connectedDevicesForInstructionType.Count == 1 && paramCardinality.Equals(PortParameterCardinality.ONE_OUTPUT_PORT))
			{
				outputPort1Candidate = connectedDevicesForInstructionType[0];
			}
			else if (connectedDevicesForInstructionType.Count == 1 && paramCardinality.Equals(PortParameterCardinality.TWO_OUTPUT_PORTS))
			{
				// Dual port with one matching motor: with defaults (B,C), a motor on A gives
				// (A,B), a motor on D gives (B,D), and a motor on B leaves (B,C).
				int cmpRes = ComparePorts(connectedDevicesForInstructionType[0], outputPort1Candidate);
				if (cmpRes < 0)
				{
					outputPort2Candidate = outputPort1Candidate;
					outputPort1Candidate = connectedDevicesForInstructionType[0];
				}
				else if (cmpRes > 0)
				{
					outputPort2Candidate = connectedDevicesForInstructionType[0];
				}
			}
			else if (connectedDevicesForInstructionType.Count >= 2)
			{
				// With two or more matches, a pair that already matches is kept as it is; this
				// branch also runs for single-output parameters.
				if (connectedDevicesForInstructionType.Contains(OutputPort1) &&
					connectedDevicesForInstructionType.Contains(OutputPort2))
				{
					outputPort1Candidate = OutputPort1;
					outputPort2Candidate = OutputPort2;
				}
				else if (connectedDevicesForInstructionType.Contains(OutputPort1) ||
					connectedDevicesForInstructionType.Contains(OutputPort2))
				{
					if (connectedDevicesForInstructionType.Contains(OutputPort1))
					{
						outputPort1Candidate = OutputPort1;
						// The current port that matches is paired with the lowest other matching
						// port, then the pair is ordered.
						if (!connectedDevicesForInstructionType[0].Equals(outputPort1Candidate))
						{
							outputPort2Candidate = connectedDevicesForInstructionType[0];
						}
						else
						{
							outputPort2Candidate = connectedDevicesForInstructionType[1];
						}
						SortPortCandidates(ref outputPort1Candidate, ref outputPort2Candidate);
					}
					else if (connectedDevicesForInstructionType.Contains(OutputPort2))
					{
						outputPort2Candidate = OutputPort2;
						if (!connectedDevicesForInstructionType[0].Equals(outputPort2Candidate))
						{
							outputPort1Candidate = connectedDevicesForInstructionType[0];
						}
						else
						{
							outputPort1Candidate = connectedDevicesForInstructionType[1];
						}
						SortPortCandidates(ref outputPort1Candidate, ref outputPort2Candidate);
					}
				}
				else
				{
					// both found, not the 2 from before
					outputPort1Candidate = connectedDevicesForInstructionType[0];
					outputPort2Candidate = connectedDevicesForInstructionType[1];
				}
			}
		}

		private static void SetOutputPortsWhenNoMatchingDevicesConnected(PortParameterCardinality paramCardinality, ref OutputPort outputPort1Candidate, ref OutputPort outputPort2Candidate, List<OutputPort> otherDevices)
		{
			// Single output, default (A,B): if A has another device and B is empty, the swap gives
			// (B,A); if B is also occupied, nothing changes here.
			if (otherDevices.Contains(outputPort1Candidate) &&
				!otherDevices.Contains(outputPort2Candidate) &&
				paramCardinality.Equals(PortParameterCardinality.ONE_OUTPUT_PORT))
			{
				OutputPort tmpPort = outputPort1Candidate;
				outputPort1Candidate = outputPort2Candidate;
				outputPort2Candidate = tmpPort;
			}

			// If we try to add dual output port and only one of the ports is taken, use an unused port instead
			if (paramCardinality.Equals(PortParameterCardinality.TWO_OUTPUT_PORTS))
			{
				if (otherDevices.Contains(outputPort1Candidate) &&
					!otherDevices.Contains(outputPort2Candidate))
				{
					// Dual, default (A,B) with A occupied: a free C gives (B,C), because C ranks
					// after B; a free port ranking before B would become port 1 instead.
					OutputPort? tmpOutputPort = FindAvailableOutputPort(avoidPort: outputPort2Candidate);
					if(tmpOutputPort.HasValue)
					{
						if (ComparePorts(tmpOutputPort, outputPort2Candidate) < 0)
						{
							outputPort1Candidate = tmpOutputPort.Value;
						}
						else
						{
							outputPort1Candidate = outputPort2Candidate;
							outputPort2Candidate = tmpOutputPort.Value;
						}
					}
				}
				else if (otherDevices.Contains(outputPort2Candidate) &&
					!otherDevices.Contains(outputPort1Candidate))
				{
					OutputPort? tmpOutputPort = FindAvailableOutputPort(avoidPort: outputPort1Candidate);
					if (tmpOutputPort.HasValue)
					{
						if (ComparePorts(tmpOutputPort, outputPort1Candidate) < 0)
						{
							outputPort2Candidate = outputPort1Candidate;
							outputPort1Candidate = tmpOutputPort.Value;
						}
						else
						{
							outputPort2Candidate = tmpOutputPort.Value;
						}
					}
				}
			}
		}
		
		// Returns negative value if port1 is smaller than port2 i.e.
		// compare: port1.CompareTo(port2)
		private static int ComparePorts(OutputPort? port1, OutputPort? port2)
		{
			// A missing value ranks after any present value, and two missing values compare equal.
			if(port1.HasValue && port2.HasValue)
			{
				return SortedOutputPortEnumValues.IndexOf(port1.Value).CompareTo(SortedOutputPortEnumValues.IndexOf(port2.Value));
			}
			else if(port1.HasValue && !port2.HasValue)
			{
				return -1;
			}
			else if(!port1.HasValue && port2.HasValue)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private void CheckForConnectedInputsAndOverrideDefaults(string blockID)
		{
			InputPort inputPort1Candidate = InputPort;
			bool foundMatchingPort = false;
			
			List<InputPort> otherDevices = new List<InputPort>();
			foreach (var port in InputPorts)
			{
				Bluetooth.EV3.Port evport = EV3Wrapper.Instance.GetPortByName(port);
				if (evport.DeviceType != null)
				{
					// The first port in 1–4 order with a matching device wins; the loop keeps
					// running to record every port that holds another device.
					if (evport.DeviceType.TypeName.Equals(blockID) &&
						!foundMatchingPort)
					{
						inputPort1Candidate = (InputPort)System.Enum.Parse(typeof(InputPort), "Port" + port);
						foundMatchingPort = true;
					}
					if (!evport.DeviceType.TypeName.Equals(blockID))
					{
						otherDevices.Add((InputPort)System.Enum.Parse(typeof(InputPort), "Port" + port));
					}
				}
			}

			// The fallback applies only when nothing matched and the current port is occupied; it
			// takes the first empty port, or keeps the current one if none is empty.
			if (!foundMatchingPort && otherDevices.Contains(inputPort1Candidate))
			{
				// Search for an unused port if we couldn't find one for the instruction type and the current one is used
				foreach (var port in InputPorts)
				{
					Bluetooth.EV3.Port evport = EV3Wrapper.Instance.GetPortByName(port);
					if (evport.DeviceType == null &&
						!foundMatchingPort)
					{
						foundMatchingPort = true;
						inputPort1Candidate = (InputPort)System.Enum.Parse(typeof(InputPort), "Port" + port);
					}
				}
			}

			if (!InputPort.Equals(inputPort1Candidate))
			{
				logger.Debug("Device type: " + blockID + " - Overriding default inputport " + InputPort + " with port " + inputPort1Candidate);
				InputPort = inputPort1Candidate;
			}
		}

		/// <summary>
		/// Returns the first empty port in A–D order that is not avoidPort, or null when no such
		/// port exists.
		/// </summary>
		private static OutputPort? FindAvailableOutputPort(OutputPort? avoidPort = null)
		{
			foreach (var outputPort in OutputPorts)
			{
				Bluetooth.EV3.Port evport = EV3Wrapper.Instance.GetPortByName(outputPort);
				if (evport.DeviceType == null)
				{
					OutputPort newValPort = (OutputPort)System.Enum.Parse(typeof(OutputPort), "Port" + outputPort);
					if (!avoidPort.HasValue || !avoidPort.Value.Equals(newValPort))
					{
						return newValPort;
					}
				}
			}
			return null;
		}
	}
}
