/*
 * Shared base for device-type descriptions. Subclasses supply a type ID and fill modeSprite with
 * each supported mode number and its sprite name. That map decides mode support, mode names and
 * mode image names. Images for the type itself are named from the PolyGroup_ prefix, the type name
 * and a suffix.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;

namespace DeviceTypes
{
    public abstract class BaseDeviceType : IDeviceType
    {
        protected static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        
        /// <summary>
        /// Returns null for an unknown mode after logging it, so callers must handle null.
        /// </summary>
        public string ModeImageName(byte mode) {
            string spriteName;
            modeSprite.TryGetValue(mode, out spriteName);
            if(spriteName == null) {
                logger.Debug(DEVICE_TYPE_NAME + " - unknown mode '" + mode + "'");
            }
            return spriteName;
        }

        /// <summary>
        /// Takes the text after the first _Mode_ in the sprite name, or the whole sprite name when
        /// the marker is absent; for example, Abc_Mode_Light gives Light. An unknown mode gives
        /// null.
        /// </summary>
        public string ModeName(byte mode) {
            string spriteName = ModeImageName(mode);
            if(spriteName != null) {
                /* ModeManager uses some extra strings after the `_Mode_` */
                string modeString = "_Mode_";
                int index = spriteName.IndexOf(modeString);
                if(index != -1) {
                    return spriteName.Substring(index + modeString.Length);
                }
                return spriteName;
            }
            return null;
        }
        
        /// <summary>
        /// A mode counts as supported only if it has a sprite name registered.
        /// </summary>
        public bool SupportsMode(byte mode) {
            return modeSprite.ContainsKey(mode);
        }

        public Dictionary<byte, string> ModeSprites { 
            get { return modeSprite; }
        }

        public List<byte> OtherTypeIDs { 
            get { return otherDeviceTypeIDs; }
        }

        public string TypeName { 
            get { return DEVICE_TYPE_NAME; } 
        }

        public string TypeImageName {
            get { return PREFIX + DEVICE_TYPE_NAME + "_Diagram"; }
        }
        
        /// <summary>
        /// The default suffix yields the same name as TypeImageName: PolyGroup_ plus the type name
        /// plus _Diagram.
        /// </summary>
        public string TypeImageNameForSuffix(string suffix = "_Diagram") {
            return PREFIX + DEVICE_TYPE_NAME + suffix;
        }

        public Direction Direction {
            get { return DEVICE_TYPE_DIRECTION; }
        }

        public readonly string PREFIX = "PolyGroup_";
        public abstract byte TypeID { get; }


        protected readonly Dictionary<byte, string> modeSprite = new Dictionary<byte, string>();
        /// <summary>
        /// Additional type IDs, filled by subclasses and exposed through OtherTypeIDs.
        /// </summary>
        protected readonly List<byte> otherDeviceTypeIDs = new List<byte>();
        protected readonly Direction DEVICE_TYPE_DIRECTION;
        protected readonly string DEVICE_TYPE_NAME;
        
        protected BaseDeviceType(string deviceTypeName, Direction direction) {
            DEVICE_TYPE_NAME = deviceTypeName;
            DEVICE_TYPE_DIRECTION = direction;
        }
            
        public override string ToString() {
    return "DeviceType[ Type: " + TypeID + " ==> " + DEVICE_TYPE_NAME + " (Direction: " + DEVICE_TYPE_DIRECTION + ")]";
        }        
    }
}
