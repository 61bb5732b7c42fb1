/*
 * Builds a registry that maps device type ID bytes to descriptor objects. Each descriptor covers
 * one kind of motor or sensor: its direction and the sprite name for each of its measurement
 * modes. The shared instance is created on first use. It registers every descriptor under its own
 * TypeID first and only afterwards under its alternative IDs. For any ID the first registration
 * wins, and later ones are logged and skipped. Several IDs can resolve to the same descriptor
 * instance, and unknown IDs return null with a log entry whose level depends on the ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;

namespace DeviceTypes
{
    public class DeviceTypeModes
    {
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// In GetDeviceType, a miss on this ID is the only miss that produces no log entry.
        /// </summary>
        public const byte DEVICE_TYPE_NOT_FOUND = 0x7E;

        //Shared access to me.
        private static DeviceTypeModes _instance = null;

        //Descriptors for the device types
        private Dictionary<byte, IDeviceType> deviceTypes = new Dictionary<byte, IDeviceType>();

        //Constructor.
        private DeviceTypeModes()
        {
            // Registration order decides who owns a contested ID. MediumMotor claims 0x8 here, so
            // RotationSensor's alias 0x8 is refused later and 0x8 resolves to MediumMotor.
            AddDeviceType(new DeviceType_MediumMotor());
            AddDeviceType(new DeviceType_Motor());
            AddDeviceType(new DeviceType_ColorSensor());
            AddDeviceType(new DeviceType_Gyro());
            AddDeviceType(new DeviceType_InfraredSensor());
            AddDeviceType(new DeviceType_RotationSensor());
            AddDeviceType(new DeviceType_TemperatureSensor());
            AddDeviceType(new DeviceType_TouchSensor());
            AddDeviceType(new DeviceType_UltrasonicSensor());
            AddDeviceType(new DeviceType_EnergyMeter());
            AddDeviceType(new DeviceType_SoundSensor());

            // Must run after all primary registrations so that an alias can never take another
            // type's own TypeID. If it ran first, an alias could claim a primary slot and push the
            // real owner out with only an Info log.
            RegisterOtherDeviceTypeIDs();

        }

        //Return shared instance.
        public static DeviceTypeModes Instance
        {
            get
            {
                // Built on first access; every later access returns the same registry object.
                if (_instance == null)
                {
                    _instance = new DeviceTypeModes();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the live dictionary itself, alias keys included. ColorSensor appears under 0x1D,
        /// 4 and 2, and any change a caller makes alters every later lookup.
        /// </summary>
        public Dictionary<byte, IDeviceType> GetDeviceTypes
        {
            get { return deviceTypes; }
        }

        //Helper method to add a new device type.
        private void AddDeviceType(IDeviceType sensorType)
        {
            TryAddDeviceTypeForID(sensorType, sensorType.TypeID);
        }

        //Helper method to add a new device type for a certain ID.
        private void TryAddDeviceTypeForID(IDeviceType sensorType, byte deviceTypeID)
        {
            // The first registration wins. For a duplicate ID the existing descriptor is kept and
            // only an Info message records the skipped one, so nothing throws.
            if (!deviceTypes.ContainsKey(deviceTypeID))
                deviceTypes.Add(deviceTypeID, sensorType);
            else
            {
                IDeviceType containedDeviceType;
                deviceTypes.TryGetValue(deviceTypeID, out containedDeviceType);                
                logger.Info("Already contain a definition for Device Type ID: " + deviceTypeID + " (registered by " + containedDeviceType + ") - skipping " + sensorType + " for ID " + deviceTypeID);
            }
        }

        private void RegisterOtherDeviceTypeIDs()
        {
            // The values are copied to a list first because TryAddDeviceTypeForID adds keys to
            // deviceTypes, and changing a Dictionary while enumerating its Values throws
            // InvalidOperationException. Because the copy is taken before any alias is added, each
            // descriptor is visited once even after it gains several keys.
            List<IDeviceType> allDeviceTypes = new List<IDeviceType>(deviceTypes.Values);
            foreach (IDeviceType deviceType in allDeviceTypes)
            {
                // Each alias goes through the same first-wins check. For example, TouchSensor's
                // 0x1 is added because no type owns 1, while RotationSensor's 0x8 is skipped.
                foreach (byte otherId in deviceType.OtherTypeIDs)
                {
                    TryAddDeviceTypeForID(deviceType, otherId);
                }
            }
        }

        //Return a device type with a certain type number.
        public IDeviceType GetDeviceType(byte deviceTypeID)
        {
            IDeviceType deviceType;
            // On a miss, deviceType stays null, and that null is returned to the caller after
            // logging.
            deviceTypes.TryGetValue(deviceTypeID, out deviceType);
            // A missing ID at or below 101 is logged as an error and a higher one as debug, while
            // DEVICE_TYPE_NOT_FOUND is not logged. For example, 50 gives an Error, 120 gives a
            // Debug entry and 0x7E gives nothing.
            if (deviceType == null && deviceTypeID <= 101)
            {
                logger.Error("No DeviceType found for deviceTypeNumber: " + deviceTypeID);
            }
            else if (deviceType == null && deviceTypeID != DEVICE_TYPE_NOT_FOUND)
            {
                logger.Debug("No DeviceType found for deviceTypeNumber: " + deviceTypeID);
            }
            return deviceType;
        }
    }

    /// <summary>
    /// Output-direction descriptor registered under 0x8. Its three mode numbers match
    /// DeviceType_Motor's, and these two classes are the only ones EV3Wrapper treats as motors.
    /// </summary>
    public class DeviceType_MediumMotor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x8;

        public static readonly byte MODE_MEASURE_DEGREES = 0;
        public static readonly byte MODE_MEASURE_ROTATION = 1;
        public static readonly byte MODE_MEASURE_CURRENT_SPEED = 2;

        /// <summary>
        /// Each mode byte becomes a key mapped to a sprite name built from the base class's PREFIX
        /// and DEVICE_TYPE_NAME plus a mode suffix. Each mode number needs its own key.
        /// </summary>
        public DeviceType_MediumMotor() : base("MediumMotor", DeviceTypes.Direction.OUTPUT)
        {
            modeSprite.Add(MODE_MEASURE_DEGREES, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureDegrees");
            modeSprite.Add(MODE_MEASURE_ROTATION, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureRotation");
            modeSprite.Add(MODE_MEASURE_CURRENT_SPEED, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureCurrentSpeed");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_Motor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x7;

        public static readonly byte MODE_MEASURE_DEGREES = 0;
        public static readonly byte MODE_MEASURE_ROTATION = 1;
        public static readonly byte MODE_MEASURE_CURRENT_SPEED = 2;

        public DeviceType_Motor() : base("Motor", DeviceTypes.Direction.OUTPUT)
        {
            modeSprite.Add(MODE_MEASURE_DEGREES, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureDegrees");
            modeSprite.Add(MODE_MEASURE_ROTATION, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureRotation");
            modeSprite.Add(MODE_MEASURE_CURRENT_SPEED, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureCurrentSpeed");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    /// <summary>
    /// The mode numbers are not in declaration order: color is 2, while reflected and ambient light
    /// are 0 and 1. Sprites are found by mode number, not by position.
    /// </summary>
    public class DeviceType_ColorSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x1D;

        public static readonly byte MODE_MEASURE_COLOR = 2;
        public static readonly byte MODE_MEASURE_REFLECTED_LIGHT = 0;
        public static readonly byte MODE_MEASURE_AMBIENT_LIGHT = 1;

        public DeviceType_ColorSensor() : base("ColorSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_COLOR, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureColor");
            modeSprite.Add(MODE_MEASURE_REFLECTED_LIGHT, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureReflectedLight");
            modeSprite.Add(MODE_MEASURE_AMBIENT_LIGHT, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureAmbientLight");

            // Aliases 4 and 2 are registered after all primary IDs. No type claims either as its
            // TypeID, so both resolve to this descriptor.
            otherDeviceTypeIDs.Add(4);
            otherDeviceTypeIDs.Add(2);
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_Gyro : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x20;

        /// <summary>
        /// Angle mode 0 is the mode that EV3Wrapper.HasGyroConnectedInAngleMode tests for.
        /// </summary>
        public static readonly byte MODE_MEASURE_ANGLE = 0;
        public static readonly byte MODE_MEASURE_RATE = 1;

        public DeviceType_Gyro() : base("Gyro", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_ANGLE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureAngle");
            modeSprite.Add(MODE_MEASURE_RATE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureRate");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_InfraredSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x21;

        public static readonly byte MODE_MEASURE_PROXIMITY = 0;
        public static readonly byte MODE_MEASURE_BEACON_SEEKER = 1;
        public static readonly byte MODE_MEASURE_BEACON_REMOTE = 2;

        public DeviceType_InfraredSensor() : base("InfraredSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_PROXIMITY, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureProximity");
            modeSprite.Add(MODE_MEASURE_BEACON_SEEKER, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureBeaconSeeker");
            // The net effect of adding, removing and re-adding key 1 is that beacon-seeker mode
            // ends up with the DataloggingHeading sprite name, and the first name is discarded.
            modeSprite.Remove(1);
            modeSprite.Add(1, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureBeaconSeekerDataloggingHeading");

            modeSprite.Add(MODE_MEASURE_BEACON_REMOTE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureBeaconRemote");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_RotationSensor : BaseDeviceType
    {
        /// <summary>
        /// TypeID 0 is a real registry key, so a port reporting 0 resolves to this descriptor
        /// rather than to null.
        /// </summary>
        public static readonly byte DEVICE_ID = 0;

        public static readonly byte MODE_MEASURE_DEGREES = 0;
        public static readonly byte MODE_MEASURE_ROTATION = 1;
        public static readonly byte MODE_MEASURE_CURRENT_SPEED = 2;

        public DeviceType_RotationSensor() : base("RotationSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_DEGREES, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureDegrees");
            modeSprite.Add(MODE_MEASURE_ROTATION, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureRotation");
            modeSprite.Add(MODE_MEASURE_CURRENT_SPEED, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureCurrentSpeed");
            // This alias clashes with DeviceType_MediumMotor's own TypeID, so it is skipped with
            // an Info log and 0x8 never resolves here.
            otherDeviceTypeIDs.Add(0x8);
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_TemperatureSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x6;

        public static readonly byte MODE_MEASURE_CELSIUS = 0;
        public static readonly byte MODE_MEASURE_FAHRENHEIT = 1;

        public DeviceType_TemperatureSensor() : base("TemperatureSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_CELSIUS, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureCelsius");
            modeSprite.Add(MODE_MEASURE_FAHRENHEIT, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureFahrenheit");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_TouchSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x10;

        public static readonly byte MODE_MEASURE = 0;

        public DeviceType_TouchSensor() : base("TouchSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE, PREFIX + DEVICE_TYPE_NAME + "_Mode_Measure");
            // Alias 0x1 is unclaimed, so ID 1 also resolves to this touch descriptor.
            otherDeviceTypeIDs.Add(0x1);
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_UltrasonicSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x1E;

        public static readonly byte MODE_MEASURE_CENTIMETERS = 0;
        public static readonly byte MODE_MEASURE_INCHES = 1;
        public static readonly byte MODE_MEASURE_PRESENCE = 2;

        public DeviceType_UltrasonicSensor() : base("UltrasonicSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_CENTIMETERS, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureCentimeters");
            modeSprite.Add(MODE_MEASURE_INCHES, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureInches");
            modeSprite.Add(MODE_MEASURE_PRESENCE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasurePresence");
            // Alias 0x5 is also unclaimed and maps to this descriptor.
            otherDeviceTypeIDs.Add(0x5);
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_EnergyMeter : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x63;

        public static readonly byte MODE_MEASURE_IN_VOLTAGE = 0;
        public static readonly byte MODE_MEASURE_IN_CURRENT = 1;
        /// <summary>
        /// The mode numbers run from 0 to 6 but are declared out of order, with the watts modes at
        /// 5 and 6 and joule at 4. Sprite keys follow the numbers.
        /// </summary>
        public static readonly byte MODE_MEASURE_IN_WATTS = 5;
        public static readonly byte MODE_MEASURE_OUT_VOLTAGE = 2;
        public static readonly byte MODE_MEASURE_OUT_CURRENT = 3;
        public static readonly byte MODE_MEASURE_OUT_WATTS = 6;
        public static readonly byte MODE_MEASURE_JOULE = 4;

        public DeviceType_EnergyMeter() : base("EnergyMeter", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURE_IN_VOLTAGE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureInVoltage");
            modeSprite.Add(MODE_MEASURE_IN_CURRENT, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureInCurrent");
            modeSprite.Add(MODE_MEASURE_IN_WATTS, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureInWatts");
            modeSprite.Add(MODE_MEASURE_OUT_VOLTAGE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureOutVoltage");
            modeSprite.Add(MODE_MEASURE_OUT_CURRENT, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureOutCurrent");
            modeSprite.Add(MODE_MEASURE_OUT_WATTS, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureOutWatts");
            modeSprite.Add(MODE_MEASURE_JOULE, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasureJoule");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
    public class DeviceType_SoundSensor : BaseDeviceType
    {
        public static readonly byte DEVICE_ID = 0x3;

        public static readonly byte MODE_MEASURED_B = 0;
        public static readonly byte MODE_MEASURED_BA = 1;
        public DeviceType_SoundSensor() : base("SoundSensor", DeviceTypes.Direction.INPUT)
        {
            modeSprite.Add(MODE_MEASURED_B, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasuredB");
            modeSprite.Add(MODE_MEASURED_BA, PREFIX + DEVICE_TYPE_NAME + "_Mode_MeasuredBa");
        }

        public override byte TypeID
        {
            get { return DEVICE_ID; }
        }
    }
}
