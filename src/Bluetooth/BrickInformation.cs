/*
 * Holds the brick details shown to the user: name, firmware, battery percentage and memory in
 * kilobytes, with a readable ToString for logs; the device poller sets BrickName.
 */
namespace Bluetooth
{
	public class BrickInformation
	{
		public BrickInformation()
		{
		}

		public string BrickName { get; set; }
		public string FirmwareVersion { get; set; }
		public int BatteryLevel { get; set; }
		public int MemoryTotal { get; set; }
		public int MemoryFree { get; set; }

		public override string ToString()
		{
			return string.Format("BrickInformation [ BrickName: " + BrickName + ", Firmware: " + FirmwareVersion + 
				", Battery: " + BatteryLevel + "%, Total Memory: " + MemoryTotal + "kB, Free Memory: " + MemoryFree + "kB ]");
		}
	}
}
