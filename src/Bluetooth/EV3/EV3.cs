/*
 * Keeps one shared view of an EV3 brick. A single instance forwards name, type and address to
 * whichever PBrick is currently assigned. It owns eight Port objects that are created once and
 * reused for the program's life. Being connected means only that PBrick is non-null, and every
 * query below checks this first, so clearing PBrick makes all motor and gyro checks return false
 * without touching any port state.
 */
using Bluetooth.EV3;
using LEGO.WelraLor.Logger;
using DeviceTypes;

namespace Bluetooth.EV3
{
    public class EV3Wrapper : PBrick
    {
        //Shared access to me.
        public static readonly EV3Wrapper Instance = new EV3Wrapper();

        /// <summary>
        /// Assigning null here is what marks the wrapper as disconnected; the wrapper holds no
        /// other connection flag.
        /// </summary>
        public PBrick PBrick { get; set; }
        private BrickInformation brickInformation = new BrickInformation();

        public BrickInformation BrickInformation
        {
            get
            {
                return brickInformation;
            }
        }

        public Port PortA { get; private set; }

        public Port PortB { get; private set; }

        public Port PortC { get; private set; }

        public Port PortD { get; private set; }

        public Port Port1 { get; private set; }

        public Port Port2 { get; private set; }

        public Port Port3 { get; private set; }

        public Port Port4 { get; private set; }

        public bool IsConnected
        {
            get
            {
                return PBrick != null;
            }
        }

        public override string Name
        {
            get
            {
                return IsConnected ? PBrick.Name : null;
            }
            set
            {
                // While disconnected, the new name is dropped rather than stored, so Name still
                // reads back null.
                if (IsConnected) PBrick.Name = value;
            }
        }

        public override string Type
        {
            get
            {
                return IsConnected ? PBrick.Type : null;
            }
        }

        public override string Address
        {
            get
            {
                return IsConnected ? PBrick.Address : null;
            }
        }

        private EV3Wrapper()
        {
            PortA = new Port("A");
            PortB = new Port("B");
            PortC = new Port("C");
            PortD = new Port("D");

            Port1 = new Port("1");
            Port2 = new Port("2");
            Port3 = new Port("3");
            Port4 = new Port("4");
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "a", "A " or "5" fall through the switch and
        /// return null.
        /// </summary>
        public Port GetPortByName(string name)
        {
            Port port = null;
            switch (name)
            {
                case "A":
                    port = PortA;
                    break;
                case "B":
                    port = PortB;
                    break;
                case "C":
                    port = PortC;
                    break;
                case "D":
                    port = PortD;
                    break;
                case "1":
                    port = Port1;
                    break;
                case "2":
                    port = Port2;
                    break;
                case "3":
                    port = Port3;
                    break;
                case "4":
                    port = Port4;
                    break;
            }
            return port;
        }

        public bool HasMotorConnected
        {
            get
            {
                if (IsConnected)
                {
                    // Only the lettered ports are scanned for motors; a motor reported on ports 1
                    // to 4 is not counted.
                    Port[] ports = { PortA, PortB, PortC, PortD };
                    foreach(Port p in ports)
                    {
                        if (PortHasMotorConnected(p)) return true;
                    }
                }
                return false;
            }
        }

        public bool HasGyroConnectedInAngleMode
        {
            get
            {
                if (IsConnected)
                {
                    // Only the numbered ports are scanned. For example, a gyro on port 3 in mode 1
                    // fails the angle check, so the result stays false unless another numbered
                    // port holds a gyro in mode 0.
                    Port[] ports = { Port1, Port2, Port3, Port4 };
                    foreach(Port p in ports)
                    {
                        if (PortHasGyroConnected(p, DeviceType_Gyro.MODE_MEASURE_ANGLE))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        private bool IsMotor(IDeviceType type)
        {
            // Compares exact runtime types, so only these two classes count and a subclass of
            // either would not. The type must be non-null; the && chains below ensure this by
            // testing HasAnythingConnected first.
            if (type.GetType().Equals(typeof (DeviceType_MediumMotor)) || type.GetType().Equals(typeof (DeviceType_Motor)))
            {
                return true;
            }
            return false;
        }

        public bool IsGyro(IDeviceType type)
        {
            if (type.GetType().Equals(typeof (DeviceType_Gyro)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When a mode is given, the port's ModeID must equal it, so a port whose ModeID is still
        /// null never matches. Without a mode, any detected gyro counts. Manually added devices are
        /// excluded in both cases.
        /// </summary>
        public bool PortHasGyroConnected(Port p, byte? mode = null)
        {
            if (IsConnected && p.HasAnythingConnected && !p.IsDeviceManuallyAdded && IsGyro(p.DeviceType))
            {
                if (mode != null)
                {
                    return mode == p.ModeID;
                }
                return true;
            }
            return false;
        }

        private bool PortHasMotorConnected(Port p)
        {
            if (IsConnected && p.HasAnythingConnected && !p.IsDeviceManuallyAdded && IsMotor(p.DeviceType))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Mutable state for one brick socket: the name is fixed at construction, while device type,
    /// mode and value are overwritten as new state arrives.
    /// </summary>
    public class Port
    {
        public Port(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
        public IDeviceType DeviceType { get; set; }
        public byte? ModeID { get; set; }
        public byte? ManuallyConfiguredModeID { get; set; }
        public float? Value { get; set; }

        /// <summary>
        /// A port counts as occupied just by having a DeviceType, whether that device was detected
        /// or added manually.
        /// </summary>
        public bool HasAnythingConnected
        {
            get
            {
                return DeviceType != null;
            }
        }

        /// <summary>
        /// True once a manual mode has been stored, independent of the detected ModeID.
        /// </summary>
        public bool IsModeManuallyConfigured
        {
            get
            {
                return ManuallyConfiguredModeID != null;
            }
        }

        /// <summary> Indicates whether a device was manually added by the user instead of detected by the hardware </summary>
        public bool IsDeviceManuallyAdded { get; set; }

        public override string ToString()
        {
            return string.Format("[Port: Name={0}, DeviceType={1}, Value={2}, IsModeManuallyConfigured={3}, IsDeviceManuallyAdded={4}]", Name, DeviceType, Value, IsModeManuallyConfigured, IsDeviceManuallyAdded);
        }
    }
}
