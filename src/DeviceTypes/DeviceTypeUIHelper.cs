/*
 * Resolves sprites for device types and modes through the app's sprite manager. A type image is
 * loaded directly from the type's image name. A mode image tries each given suffix in turn on the
 * mode's sprite name and takes the first name the sprite manager has. GetModeImage prefers the
 * hardware picture and falls back to the diagram. A null type or an unsupported mode gives null.
 */
using System.Reflection;
using LEGO.WelraLor.Logger;
using Managers;
using UnityEngine;

namespace DeviceTypes
{
    public static class DeviceTypeUIHelper
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        
        public static Sprite GetTypeImage(IDeviceType deviceType) {
            if(deviceType == null) {
                return null;
            }
            string name = deviceType.TypeImageName;
            if(name == null || name.Equals(string.Empty)) {
                return null;
            }
            return AppManager.Instance.SpriteManager.Load(name);
        }
        
        public static string GetModeImageNameForSuffix(IDeviceType deviceType, byte mode, params string[] suffixes) {
            if(deviceType == null || !deviceType.SupportsMode(mode)) {
                return null;
            }
            // The order of the suffixes sets precedence; with _Hardware before _Diagram, the
            // hardware picture wins when both exist. Since the mode was checked as supported,
            // ModeImageName is not null here.
            foreach(string suffix in suffixes) {
                string name = deviceType.ModeImageName(mode) + suffix;
                if(name != null && !name.Equals(string.Empty) && AppManager.Instance.SpriteManager.Exists(name)) {
                    return name;
                }
            }
            return null;
        }
        
        public static Sprite GetModeImageForSuffix(IDeviceType deviceType, byte mode, params string[] suffixes) {
            string name = GetModeImageNameForSuffix(deviceType, mode, suffixes);
            // The name is checked for existence again before loading. When nothing matched, the
            // log shows an empty name, because a null string concatenates as empty.
            if(name != null && AppManager.Instance.SpriteManager.Exists(name)) {
                return AppManager.Instance.SpriteManager.Load(name);
            }
            logger.Debug("No image found for '" + name + "' - device: " + deviceType);
            return null;
        }

        public static Sprite GetModeImage(IDeviceType deviceType, byte mode) {
            return GetModeImageForSuffix(deviceType, mode, new string[]{ "_Hardware", "_Diagram" });
        }
        
        public static Sprite GetModeImageHardwareSuffix(IDeviceType deviceType, byte mode) {
            return GetModeImageForSuffix(deviceType, mode, new string[]{ "_Hardware" });
        }
        
        public static Sprite GetModeImageDiagramSuffix(IDeviceType deviceType, byte mode) {
            return GetModeImageForSuffix(deviceType, mode, new string[]{ "_Diagram" });
        }
    }
}
